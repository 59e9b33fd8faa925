// Stand-in for UnityEngine.Camera: nothing renders, so there is no current camera.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public static Camera current => null;
	}
}
