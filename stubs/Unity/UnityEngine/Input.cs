// Stand-in for UnityEngine.Input and KeyCode: keys pressed through Engine.keyDown.
namespace UnityEngine
{
	public sealed class Input
	{
		public static bool GetKeyDown(KeyCode key) => Engine.s_keysNow.Contains(key);
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}
}
