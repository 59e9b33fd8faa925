// Stand-in for UnityEngine.RuntimePlatform, with the Unity 4/5 values (OSXEditor is 0).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		WP8Player = 21,
		BB10Player = 22,
	}
}
