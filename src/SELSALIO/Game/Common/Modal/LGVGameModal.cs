/*
 * Tracks whether a modal over the game view is showing: show activates it and records when it
 * opened, and hide runs the subclass hook, cancels the object's scheduled events and destroys it.
 */
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Modal
{
    /// <summary>
    /// A window over the game view (LGVGame.modalCreate): shown, then hidden once, which removes it.
    /// </summary>
    public class LGVGameModal : LGVGameObject
    {
        public LGVGame m_game;
        public long m_openTime;
        bool m_show;

        public void create()
        {
            onCreate();
        }

        public void show()
        {
            gameObject.SetActive(true);
            m_openTime = LGCommon.now();
            m_show = true;
            onShow();
        }

        public void hide()
        {
            // Only a shown modal is torn down, so a second hide, or a hide before show, does
            // nothing.
            if (!m_show)
                return;
            m_show = false;
            onHide();
            LGApplication.app().manager().eventUnscheduleAll(this);
            NGUITools.Destroy(gameObject);
        }

        public bool isShow()
        {
            return m_show;
        }

        public void bringSubviewToFront(LGVObject v)
        {
            LGVGameObject o = v as LGVGameObject;
            // Views that are not game objects are left as they are.
            if (o != null)
                o.bringToFront();
        }

        protected virtual void onShow() {}
        protected virtual void onHide() {}
    }
}
