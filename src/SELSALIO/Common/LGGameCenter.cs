/*
 * Wraps sign-in to the platform game service through UM_GameServiceManager and reports the result
 * as an eventGameCenterAuth event. The event's error value is 0 for connected and 1 for failed or
 * skipped. initGameCenter answers at once when an error, a skip or an existing connection already
 * settles the result. Otherwise it subscribes to the manager's connect and disconnect callbacks,
 * then either replays a result stored in LGRoot.stanConnectionResult or starts Connect. The
 * callbacks clear the processing flag, unsubscribe both handlers and send the event. sleep marks
 * the service as not signed in until wake calls initGameCenter again.
 */
using BestHTTP;
using UnityEngine;

namespace SELSALIO.Common
{
	public class LGGameCenter : LGObjectUpdate
	{
        public static bool m_wasConnection = false;
        public static bool m_connectionResult = false;

        private UM_PlayerTemplate m_player; 
        /// <summary>
        /// Set by the disconnect callback and cleared by a new attempt or by sleep; isAuthError
        /// reports it on supported platforms.
        /// </summary>
        private bool m_wasError = false;
        /// <summary>
        /// While set, isAuth reports false even if the manager says it is connected.
        /// </summary>
        private bool m_isSleep = false;
    	/// <summary>
    	/// True while an attempt is pending; it keeps initGameCenter from subscribing the handlers
    	/// a second time.
    	/// </summary>
    	private bool m_isAuthProcessing = false;

        /// <summary>
        /// When set, the next initGameCenter call clears it and reports error 1 instead of
        /// connecting.
        /// </summary>
        public bool m_skip = false;
	    
	    public LGGameCenter()
	    {
	    }

        public static string eventGameCenterAuth = "eventGameCenterAuth";

        /// <summary>
        /// Returns true when an attempt is started or still pending, and false when the result
        /// event has already been sent within this call.
        /// </summary>
        public bool initGameCenter()
        {
            logMsg("initGameCenter");
            // In the editor and on platforms other than iOS and Android, isAuthError is always
            // true, so the call answers at once with error 1.
            if (this.isAuthError())
            {
                eventSend(LGGameCenter.eventGameCenterAuth, this, 1);
                return false;
            }
            if (m_skip)
            {
                m_skip = false;
                eventSend(LGGameCenter.eventGameCenterAuth, this, 1);
                return false;
            }
            if (this.isAuth())
            {
                LGApplication.log("Game Center connected" + this.playerId());
                eventSend(LGGameCenter.eventGameCenterAuth, this, 0);
                return false;
            }
            // A pending attempt returns true without subscribing again, so the handlers are not
            // added a second time.
            if (m_isAuthProcessing)
                return true;
            
            m_wasError = false;
            m_isAuthProcessing = true;
            if (m_player == null)
                m_player = UM_GameServiceManager.Instance.Player;
            // A stored result is replayed: 1 as a connection and 2 as a disconnection. It is reset
            // to 0 so it is used once, and the handlers are subscribed first so that their
            // unsubscribe calls match.
            if (LGRoot.stanConnectionResult == 1)
            {
                LGRoot.stanConnectionResult = 0;
                UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
                UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
                this.OnPlayerConnected();
                return true;
            }
            if (LGRoot.stanConnectionResult == 2)
            {
                LGRoot.stanConnectionResult = 0;
                UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
                UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
                this.OnPlayerDisconnected();
                return true;
            }
            // The handlers are subscribed after Connect; when the state is already CONNECTED, the
            // connect handler is also called directly.
            UM_GameServiceManager.Instance.Connect();
            UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
            if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
            {
                OnPlayerConnected();
            }
            return true;
        }

        /// <summary>
        /// Records the player if it is not yet known, clears the pending and error flags, and
        /// unsubscribes both handlers, so the attempt ends with this single event.
        /// </summary>
        private void OnPlayerConnected()
        {
            m_isSleep = false;
            m_wasError = false;
            m_isAuthProcessing = false;
            UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
            if (m_player == null)
                m_player = UM_GameServiceManager.Instance.Player;
            LGApplication.log("Game Center connected" + this.playerId());
            eventSend(LGGameCenter.eventGameCenterAuth, this, 0);
        }

        /// <summary>
        /// Sets m_wasError, so isAuthError reports failure until a new attempt or sleep clears it.
        /// </summary>
        private void OnPlayerDisconnected()
        {
            m_isSleep = false;
            m_wasError = true;
            m_isAuthProcessing = false;
            UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
            LGApplication.log("Game Center disconnected");
            eventSend(LGGameCenter.eventGameCenterAuth, this, 1);
        }
        public string playerId()
        {
            if (m_player == null)
            {
                return null;
            }
            return m_player.PlayerId;
        }
        public string name()
        {
            if (m_player == null)
            {
                return null;
            }
            return m_player.Name;
        }
        public Texture2D photo()
        {
            if (m_player == null)
            {
                return null;
            }
            return m_player.SmallPhoto;
        }
        /// <summary>
        /// Needs a known player, no sleep, and a CONNECTED state from the manager.
        /// </summary>
        public bool isAuth()
        {
            Debug.Log("GameCenter isAuth player = " + m_player + " sleep = " + m_isSleep + " Stan state = " + (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED));
            if (m_player == null)
            {
                return false;
            }
            if (m_isSleep)
            {
				return false;
            }
            return UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED;
        }
        public bool isInit()
        {
            return isAuth() && !isAuthProcessing();
        }
        public bool isAuthProcessing()
        {
            Debug.Log("GameCenter isAuthProcessing = " + m_isAuthProcessing);
            return m_isAuthProcessing;
        }
        public bool isAuthOk()
        {
            return isAuth() && !isAuthError();
        }
        public bool isAuthError()
        {
            if (Application.isEditor)
                return true;
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
                return true;
            return m_wasError;
        }
		/// <summary>
		/// Cancels a pending attempt by removing both handlers, so its later callback sends no
		/// event.
		/// </summary>
		public void sleep()
		{
            m_isSleep = true;
            m_wasError = false;
            if (m_isAuthProcessing)
			{
				m_isAuthProcessing = false;
				UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
				UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
			}
		}
		/// <summary>
		/// Restarts through initGameCenter; m_isSleep stays true until a connect callback clears
		/// it, so isAuth reports false until then.
		/// </summary>
		public void wake()
		{
            this.initGameCenter();
		}
	}
}
