/*
 * Wraps Facebook and VK sign-in for the app. start() picks app IDs by matching substrings of the
 * running app's name, hooks the VK plugin's login event and picks up still-valid tokens from both
 * SDKs. authFB() and authVK() either report success at once from a cached token or start an SDK
 * login. The results come back through FBAuthCallback and vkSdkLoggedIn, which store the token and
 * send a general auth event and a network-specific one, with 0 for success and 1 for failure.
 * Tokens sit in static fields shared by all instances.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Facebook;
using Facebook.Unity;
using com.calroRix.VkUnityPlugin;

namespace SELSALIO.Common
{
    public class LGSocial : LGObject
    {
        /// <summary>
        /// Network codes stored in m_currentSocial; resetSocial sets it back to 0.
        /// </summary>
        public static int LG_SOCIAL_FB = 1;
        public static int LG_SOCIAL_VK = 2;
        public static int LG_SOCIAL_OK = 3;
        public static int LG_SOCIAL_TW = 4;

        /// <summary>
        /// Sent with eventSend, carrying 0 on success and 1 on failure. The general event always
        /// goes out together with the network-specific one.
        /// </summary>
        public static string LG_EVENT_SOCIAL_AUTH = "/e/social/auth";
        public static string LG_EVENT_SOCIAL_AUTH_FB = "/e/social/auth/fb";
        public static string LG_EVENT_SOCIAL_AUTH_OK = "/e/social/auth/ok";
        public static string LG_EVENT_SOCIAL_AUTH_VK = "/e/social/auth/vk";

        public static string LG_EVENT_SOCIAL_POST = "/e/social/post";
        public static string LG_EVENT_SOCIAL_POST_FB = "/e/social/post/fb";
        public static string LG_EVENT_SOCIAL_POST_OK = "/e/social/post/ok";
        public static string LG_EVENT_SOCIAL_POST_VK = "/e/social/post/vk";

        /// <summary>
        /// Set by authFB, authVK and shareVK, and cleared by resetSocial. Nothing in this class
        /// branches on it.
        /// </summary>
        private int m_currentSocial;

        public static string FBAppId;
        public static List<string> FBScope;
        /// <summary>
        /// Only filled with a token that was unexpired at start() or that came from a successful
        /// login, so a non-null value lets authFB skip the SDK.
        /// </summary>
        public static AccessToken FBToken;

        public static string VKAppId;
        public static string VKScope;
        public static TokenInfo VKToken;

        public static string OKAppId;
        public static string OKScope;
        public static string OKToken;
        public static string OKRefresh;
        public static string OKAppKey;

        public static string TWAppId;
        public static string TWScope;
        public static string TWToken;

        protected Downloader m_vkDownloader;
        protected VkApi m_vkApi;
        protected VkSettings m_vkSettings;
        /// <summary>
        /// True only while an authVK flow is waiting, so vkSdkLoggedIn sends auth events. When it
        /// is false, a successful VK login goes to shareVK instead.
        /// </summary>
        protected bool m_isGlobalAuth;

        protected LGData m_dataFB;
        protected LGData m_dataVK;
        protected LGData m_dataOK;
        protected LGData m_dataTW;

        /// <summary>
        /// Case-sensitive substring test on the app name. For a name that matches nothing, start,
        /// exit and shareVK return early, and the auth methods report failure at once.
        /// </summary>
        public static bool isAvailable (string name)
        {
            if (name.Contains ("club")) return true;
            if (name.Contains ("lg")) return true;
            if (name.Contains ("cards")) return true;
            if (name.Contains ("bridge")) return true;
            if (name.Contains ("bura")) return true;
            if (name.Contains ("debertz")) return true;
            if (name.Contains ("devatka")) return true;
            if (name.Contains ("domino")) return true;
            if (name.Contains ("durak")) return true;
            if (name.Contains ("joker")) return true;
            if (name.Contains ("nardi")) return true;
            if (name.Contains ("poker")) return true;
            if (name.Contains ("pref")) return true;
            if (name.Contains ("shahmati")) return true;
            if (name.Contains ("shashki")) return true;
            if (name.Contains ("tysacha")) return true;
            return false;
        }

        /// <summary>
        /// Checks run in the same order as isAvailable and the first match wins. A name containing
        /// both "club" and "poker" gets the club entry. A name with no match gets an empty string.
        /// </summary>
        public static string fbID (string name)
        {
            if (name.Contains ("club")) return "YOUR_FB_APP_ID_CLUB";
            if (name.Contains ("lg")) return "YOUR_FB_APP_ID_MAIN";
            if (name.Contains ("cards")) return "YOUR_FB_APP_ID_CARDS";
            if (name.Contains ("bridge")) return "YOUR_FB_APP_ID_BRIDGE";
            if (name.Contains ("bura")) return "YOUR_FB_APP_ID_BURA";
            if (name.Contains ("debertz")) return "YOUR_FB_APP_ID_DEBERTZ";
            if (name.Contains ("devatka")) return "YOUR_FB_APP_ID_DEVATKA";
            if (name.Contains ("domino")) return "YOUR_FB_APP_ID_DOMINO";
            if (name.Contains ("durak")) return "YOUR_FB_APP_ID_DURAK";
            if (name.Contains ("joker")) return "YOUR_FB_APP_ID_JOKER";
            if (name.Contains ("nardi")) return "YOUR_FB_APP_ID_NARDI";
            if (name.Contains ("poker")) return "YOUR_FB_APP_ID_POKER";
            if (name.Contains ("pref")) return "YOUR_FB_APP_ID_PREF";
            if (name.Contains ("shahmati")) return "YOUR_FB_APP_ID_SHAHMATI";
            if (name.Contains ("shashki")) return "YOUR_FB_APP_ID_SHASHKI";
            if (name.Contains ("tysacha")) return "YOUR_FB_APP_ID_TYSACHA";
            return string.Empty;
        }

        public static string vkID (string name)
        {
            if (name.Contains ("club")) return "YOUR_VK_APP_ID_CLUB";
            if (name.Contains ("lg")) return "YOUR_VK_APP_ID_MAIN";
            if (name.Contains ("cards")) return "YOUR_VK_APP_ID_CARDS";
            if (name.Contains ("bridge")) return "YOUR_VK_APP_ID_BRIDGE";
            if (name.Contains ("bura")) return "YOUR_VK_APP_ID_BURA";
            if (name.Contains ("debertz")) return "YOUR_VK_APP_ID_DEBERTZ";
            if (name.Contains ("devatka")) return "YOUR_VK_APP_ID_DEVATKA";
            if (name.Contains ("domino")) return "YOUR_VK_APP_ID_DOMINO";
            if (name.Contains ("durak")) return "YOUR_VK_APP_ID_DURAK";
            if (name.Contains ("joker")) return "YOUR_VK_APP_ID_JOKER";
            if (name.Contains ("nardi")) return "YOUR_VK_APP_ID_NARDI";
            if (name.Contains ("poker")) return "YOUR_VK_APP_ID_POKER";
            if (name.Contains ("pref")) return "YOUR_VK_APP_ID_PREF";
            if (name.Contains ("shahmati")) return "YOUR_VK_APP_ID_SHAHMATI";
            if (name.Contains ("shashki")) return "YOUR_VK_APP_ID_SHASHKI";
            if (name.Contains ("tysacha")) return "YOUR_VK_APP_ID_TYSACHA";
            return string.Empty;
        }

        /// <summary>
        /// Returns empty for every name, so OKAppId and OKAppKey are always empty after start().
        /// </summary>
        public static string okID (string name)
        {
            return string.Empty;
        }

        public static string okKey (string name)
        {
            return string.Empty;
        }

        /// <summary>
        /// Must run before authVK, shareVK or exitVK, since those use m_vkApi without a null check.
        /// </summary>
        public void start ()
        {
            if (!isAvailable (LGApplication.app().name()))
            {
                return;
            }

            OKAppId = okID (LGApplication.app().name());
            OKAppKey = okKey (LGApplication.app().name());

            VKAppId = vkID (LGApplication.app().name());

            m_vkApi = VkApi.VkApiInstance;
            m_vkSettings = m_vkApi.vsetts;
            
            // vkSdkLoggedIn runs on every LoggedIn from the plugin, both for logins started by
            // authVK and for the re-login that vkSdkLoggedIn starts itself.
            m_vkApi.LoggedIn += () => { vkSdkLoggedIn (); };
            
            // A token already held by the plugin is reused only if the plugin reports it as valid.
            if (VkApi.currentToken != null)
            {
                if (m_vkApi.isValidToken (VkApi.currentToken))
                {
                    VKToken = VkApi.currentToken;
                }
            }

            FBAppId = fbID (LGApplication.app().name());
            FBScope = new List<string>() { "public_profile" };

            // The SDK is initialized only once. On later calls start() only activates the app
            // again.
            if (!FB.IsInitialized)
            {
                FB.Init (FBInitCallback, FBOnHideUnity);
            }
            else
            {
                FB.ActivateApp ();
            }

            // A Facebook token is cached only if it has not yet expired.
            if (AccessToken.CurrentAccessToken != null)
            {
                if (AccessToken.CurrentAccessToken.ExpirationTime > DateTime.Now)
                {
                    FBToken = AccessToken.CurrentAccessToken;
                }
            }
        }

        public bool isFBApp ()
        {
            return true;
        }

        public bool isOKApp ()
        {
            return true;
        }

        public bool isVKApp ()
        {
            return true;
        }

        public bool isTWApp ()
        {
            return true;
        }

        /// <summary>
        /// Three outcomes: unavailable app, with failure events at once; a cached token, with
        /// success events without calling the SDK; or a login with the public_profile read
        /// permission, whose result arrives in FBAuthCallback.
        /// </summary>
        public void authFB ()
        {
            if (!isAvailable (LGApplication.app().name()))
            {
                eventSend (LG_EVENT_SOCIAL_AUTH, this, 1);
                eventSend (LG_EVENT_SOCIAL_AUTH_FB, this, 1);
                return;
            }

            m_currentSocial = LG_SOCIAL_FB;
            m_isGlobalAuth = false;

            if (FBToken != null)
            {
                eventSend (LG_EVENT_SOCIAL_AUTH, this, 0);
                eventSend (LG_EVENT_SOCIAL_AUTH_FB, this, 0);

                logMsg ("FB ID " + idFB ());

                return;
            }

            FB.LogInWithReadPermissions (FBScope, FBAuthCallback);
        }

        public void authVK ()
        {
            if (!isAvailable (LGApplication.app().name()))
            {    
                eventSend (LG_EVENT_SOCIAL_AUTH, this, 1);
                eventSend (LG_EVENT_SOCIAL_AUTH_VK, this, 1);
                return;
            }
            
            m_currentSocial = LG_SOCIAL_VK;
            m_isGlobalAuth = true;

            // A cached token still goes through vkSdkLoggedIn, which checks the plugin's login
            // state and the token's remaining lifetime before it reports success.
            if (VKToken != null)
            {
                vkSdkLoggedIn ();
                return;
            }

            m_vkApi.Login ();
        }

        public string tokenFB ()
        {
            // Missing tokens give empty strings rather than null. tokenOK and idOK instead return
            // their fields as they are, which can be null.
            if (FBToken == null) return string.Empty;
            return FBToken.TokenString;
        }

        public string tokenVK ()
        {
            if (VKToken == null) return string.Empty;
            return VKToken.access_token;
        }

        public string tokenOK ()
        {
            return OKToken;
        }

        public string idFB ()
        {
            if (FBToken == null) return string.Empty;
            return FBToken.UserId;
        }

        public string idVK ()
        {
            if (VKToken == null) return string.Empty;
            return VKToken.user_id;
        }

        public string idOK ()
        {
            return OKRefresh;
        }

        public void resetSocial ()
        {
            m_currentSocial = 0;
        }

        public void exitFB ()
        {
            FBToken = null;
            // Both the cached copy and the SDK's current token are cleared, so a later start() or
            // authFB cannot pick up the old token.
            AccessToken.CurrentAccessToken = null;
            if (FB.IsLoggedIn)
            {
                FB.LogOut ();
            }
        }

        public void exitVK ()
        {
            VKToken = null;
            if (m_vkApi.isUserLoggedIn)
            {
                m_vkApi.Logout ();
            }
            // The flag stays set until a later successful login, where vkSdkLoggedIn clears it.
            m_vkSettings.revoke = true;
        }

        public void exitOK ()
        {
            OKToken = null;
        }

        public void exit ()
        {
            if (!isAvailable (LGApplication.app().name()))
            {
                return;
            }

            exitFB ();
            exitVK ();
            exitOK ();
        }

        public void shareVK ()
        {
            if (!isAvailable (LGApplication.app().name()))
            {
                return;
            }

            m_currentSocial = LG_SOCIAL_VK;

            // When the user is not logged in, this only clears m_isGlobalAuth and returns.
            if (!m_vkApi.isUserLoggedIn)
            {
                m_isGlobalAuth = false;
                return;
            }
        }

        private void FBInitCallback ()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp ();
            }
            else
            {
                Debug.Log ("Failed to Initialize the Facebook SDK");
            }
        }

        private void FBOnHideUnity (bool isGameShown)
        {
            if (!isGameShown)
            {
                // Game time stops while the Facebook UI hides the game and goes back to normal
                // speed when the game is shown again.
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        private void FBAuthCallback (ILoginResult result)
        {
            // Success is judged by the SDK's login state, not by the result object, and the token
            // is taken from AccessToken.CurrentAccessToken.
            if (FB.IsLoggedIn)
            {
                FBToken = AccessToken.CurrentAccessToken;

                logMsg ("FB ID " + idFB ());

                eventSend (LG_EVENT_SOCIAL_AUTH, this, 0);
                eventSend (LG_EVENT_SOCIAL_AUTH_FB, this, 0);

                m_isGlobalAuth = false;
            }
            else
            {
                eventSend (LG_EVENT_SOCIAL_AUTH, this, 1);
                eventSend (LG_EVENT_SOCIAL_AUTH_FB, this, 1);

                m_isGlobalAuth = false;
            }
        }

        protected void vkSdkLoggedIn ()
        {
            logMsg ("VK LOGGED IN");

            // If the plugin says no user is logged in, failure events go out only for an authVK
            // flow. A share flow ends silently.
            if (!m_vkApi.isUserLoggedIn)
            {
                logMsg ("VK LOGGED IN failed");

                if (m_isGlobalAuth)
                {
                    eventSend (LG_EVENT_SOCIAL_AUTH, this, 1);
                    eventSend (LG_EVENT_SOCIAL_AUTH_VK, this, 1);

                    m_isGlobalAuth = false;
                }
                return;
            }

            int validForSecs = m_vkApi.TokenValidFor();

            // A token with under 120 seconds left triggers a new login and no event yet. The
            // outcome arrives through the next LoggedIn call. Example: a token valid for 60
            // seconds is refreshed rather than reported.
            if (validForSecs < 120)
            {
                m_vkApi.Login();
                return;
            }

            VKToken = VkApi.currentToken;

            // An authVK flow reports success. Otherwise the login came from the share path, so
            // shareVK runs again now that the user is logged in.
            if (m_isGlobalAuth)
            {
                eventSend (LG_EVENT_SOCIAL_AUTH, this, 0);
                eventSend (LG_EVENT_SOCIAL_AUTH_VK, this, 0);

                m_isGlobalAuth = false;
            }
            else
            {
                shareVK ();
            }

            m_vkSettings.revoke = false;

            logMsg ("VK ID " + idVK ());
        }
    }
}
