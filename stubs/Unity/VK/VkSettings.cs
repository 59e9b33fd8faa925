// Stand-in for the VK plug-in's VkSettings.
namespace com.calroRix.VkUnityPlugin
{
	public class VkSettings
	{
		public bool revoke;
	}
}
