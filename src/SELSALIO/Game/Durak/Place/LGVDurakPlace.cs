/*
 * View of another player's seat. It shows that seat's hand as a fan, built in Unity's Start from
 * the place model's hand. It destroys the fan when leaving any waiter, player or watcher role, and
 * brings itself to the front on every received message. On recovery it restores the fan with the
 * caller's immediate flag.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Place;
using SELSALIO.Models;
using UnityEngine;

namespace SELSALIO.Game.Durak.Place
{
    public class LGVDurakPlace : LGVGamePlace
    {
        public LGVCardHandFan m_hand;
        public LGMDurakPlace m_durak;

        public LGVDurakPlace() {}

        void Start()
        {
            m_durak = (m_model as LGMDurakPlace);
            // The fan exists only from Start onward, which is why onDestroy and onLoadRecoverData
            // check m_hand for null.
            m_hand = LGVCardHandFan.hand(m_durak.m_hand, "game/deckRussian/LGVHandFan", m_game, this, "game/deckRussian/LGVCard");
        }

        // override
        protected sealed override void onEnterAsCreator() {}

        // override
        protected sealed override void onLeaveAsCreator() {}

        // override
        protected sealed override void onEnterAsWaiter() {}

        // override
        protected sealed override void onLeaveAsWaiter()
        {
            onDestroy();
        }

        // override
        protected sealed override void onEnterAsPlayer() {}

        // override
        protected sealed override void onLeaveAsPlayer()
        {
            onDestroy();
        }

        // override
        protected sealed override void onEnterAsWatcher() {}

        // override
        protected sealed override void onLeaveAsWatcher()
        {
            onDestroy();
        }

        // override
        protected sealed override void onDestroy()
        {
            if (m_hand != null)
                NGUITools.Destroy(m_hand.gameObject);
            m_hand = null;
        }

        // override
        protected sealed override void onReceive(LGData data)
        {
            // Runs for every received message, whatever its content.
            bringToFront();
        }

        // override
        protected sealed override void onLoadRecoverData(LGData data, bool immediate)
        {
            // If recovery arrives before Start, there is no fan yet and nothing is restored. The
            // immediate flag applies only to this restore.
            if (m_hand != null)
            {
                m_hand.m_immediate = immediate;
                m_hand.restore();
                m_hand.m_immediate = false;
            }
        }
    }
}
