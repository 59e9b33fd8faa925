// Stand-in for UnityEngine.SystemLanguage (the values the stand-in reports).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10,
		Russian = 30,
		Unknown = 42,
	}
}
