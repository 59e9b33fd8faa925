// Stand-in for UnityEngine.TouchScreenKeyboard: never shown.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public static bool visible => false;
		public static Rect area => new Rect(0, 0, 0, 0);
	}
}
