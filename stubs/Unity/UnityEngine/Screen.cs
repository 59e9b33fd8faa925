// Stand-in for UnityEngine.Screen and SleepTimeout: a phone screen, LG_SCREEN ("480x800") or set.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int[] size()
		{
			string[] s = (Engine.setting("LG_SCREEN") ?? "480x800").Split('x');
			return new[] { int.Parse(s[0]), int.Parse(s[1]) };
		}

		public static int width => size()[0];
		public static int height => size()[1];
		public static float dpi => 0;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
