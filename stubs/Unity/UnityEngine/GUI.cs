// Stand-in for UnityEngine.GUI: nothing is drawn.
namespace UnityEngine
{
	public class GUI
	{
		public static void Label(Rect position, string text) { }
	}
}
