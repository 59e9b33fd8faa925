// Stand-in for UnityEngine.Time: advanced by Engine.frame.
namespace UnityEngine
{
	/// <summary>
	/// Time advances only by the steps Engine passes, not by real time.
	/// </summary>
	public class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale { get; set; } = 1;

		internal static void advance(float dt)
		{
			deltaTime = dt * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void reset()
		{
			deltaTime = time = timeSinceLevelLoad = 0;
			timeScale = 1;
		}
	}
}
