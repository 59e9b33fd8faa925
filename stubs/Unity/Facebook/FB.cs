// Stand-in for the Facebook SDK's FB: logs in the test user named by LG_FB_USER, else the login is cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result);

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Engine.post(() =>
			{
				IsInitialized = true;
				onInitComplete?.Invoke();
			});
		}

		/// <summary>
		/// Records no app activation, unlike the SDK.
		/// </summary>
		public static void ActivateApp()
		{
		}

		/// <summary>
		/// Permissions are ignored and no login dialog shows; the callback runs on a later
		/// Engine.frame.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string user = Engine.setting("LG_FB_USER");
			Engine.post(() =>
			{
				if (user != null)
					AccessToken.CurrentAccessToken = new AccessToken("fb-token-" + user, user, DateTime.Now.AddDays(1));
				callback?.Invoke(new LoginResult(user == null ? null : AccessToken.CurrentAccessToken));
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}
	}
}
