// Stand-in for the VK plug-in's TokenInfo: an access token and its user.
using System;

namespace com.calroRix.VkUnityPlugin
{
	public class TokenInfo
	{
		public string access_token;
		public string user_id;
		public DateTime expires;
	}
}
