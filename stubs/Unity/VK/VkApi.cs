// Stand-in for the VK plug-in's VkApi: logs in the test user named by LG_VK_USER, else the login is cancelled.
using System;
using UnityEngine;

namespace com.calroRix.VkUnityPlugin
{
	public class VkApi
	{
		public static VkApi VkApiInstance { get; } = new VkApi();
		public static TokenInfo currentToken;

		public VkSettings vsetts = new VkSettings();
		public event Action LoggedIn;

		bool m_raising;

		public bool isUserLoggedIn
		{
			get { return isValidToken(currentToken); }
		}

		public bool isValidToken(TokenInfo token)
		{
			return token != null && token.expires > DateTime.Now;
		}

		public int TokenValidFor()
		{
			return isUserLoggedIn ? (int)(currentToken.expires - DateTime.Now).TotalSeconds : 0;
		}

		// A cancel still raises LoggedIn (not logged in); a retry made from that handler stays pending.
		public void Login()
		{
			if (m_raising)
				return;
			string user = Engine.setting("LG_VK_USER");
			if (user != null)
				currentToken = new TokenInfo { access_token = "vk-token-" + user, user_id = user, expires = DateTime.Now.AddDays(1) };
			Engine.post(() =>
			{
				m_raising = true;
				LoggedIn?.Invoke();
				m_raising = false;
			});
		}

		public void Logout()
		{
			currentToken = null;
		}
	}
}
