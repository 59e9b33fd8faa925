/*
 * Game-side wrapper for a user seated at a place, tying an LGMUser record to its LGMGamePlace and
 * an optional LGVGameUser view. The place and the wrapper hold links to each other, and the view
 * holds one back to the wrapper. destroy undoes all three, so no side keeps a reference to a
 * destroyed user.
 */
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place
{
    public class LGMGameUser : LGMGameObject
    {
        public LGMUser m_user;
        public LGMGamePlace m_place;
        public LGVGameUser m_view;

        #region construction
        public LGMGameUser()
            : base()
        {
        }

        public LGMGameUser(int uid)
            : base()
        {
            // Looks the user up by id. If the lookup returns null, setUser sees no change from the
            // unset user and leaves everything as it was.
            setUser(LGMUser.lgUser(uid));
        }
        #endregion

        #region properties
        public int gameId()
        {
            // Returns 0 while the user is not seated.
            return (m_place == null) ? 0 : m_place.gameId();
        }

        public void setUser(LGMUser user)
        {
            // The same reference returns without change. A different user must be non-null,
            // because its id is copied into m_id.
            if (user != m_user)
            {
                m_user = user;
                m_id = user.m_id;
            }
        }

        public void setView(LGVGameUser view)
        {
            // The early return keeps a repeated set with the same view from calling setModel
            // again.
            if (m_view == view)
            {
                return;
            }

            m_view = view;
            if (m_view != null)
            {
                m_view.setModel(this);
            }
        }
        #endregion

        #region overrides
        public void create()
        {
            onCreate();
        }

        protected override bool onCreate()
        {
            return true;
        }

        public void destroy()
        {
            onDestroy();

            // Event subscriptions are dropped before the links are cleared.
            LGApplication.app().manager().eventUnsignAll(this);

            m_id = 0;
            m_user = null;
            if (m_view != null)
            {
                m_view.setModel(null);
                m_view = null;
            }
            // The place's user is cleared first and then the back link, so neither side keeps a
            // reference to the other.
            if (m_place != null)
            {
                m_place.setUser(null);
                m_place = null;
            }
        }

        protected override void onDestroy()
        {
        }
        #endregion
    }
}
