// Stand-in for UnityEngine.Behaviour: a component that can be enabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled => !m_destroyed && enabled && gameObject.live;
	}
}
