// Stand-in for UnityEngine.Collider and BoxCollider: only enabled.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
	}
}
