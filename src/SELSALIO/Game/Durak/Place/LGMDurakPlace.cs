/*
 * Model of one seat at the Durak table, owning that seat's card hand. The hand is created in
 * onCreate, emptied at game end and rebuilt from recovery data.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;

namespace SELSALIO.Game.Durak.Place
{
    public class LGMDurakPlace : LGMGamePlace
    {
        public LGMCardHand m_hand;

        public LGMDurakPlace() {}
        public LGMDurakPlace(int id, LGMPlace place, LGMUser user) : base(id, place, user) {}

        protected sealed override void onSetView()
        {
        }

        protected sealed override bool onCreate()
        {
            m_hand = LGMCardHand.hand();
            return true;
        }

        protected sealed override void onGameEnd()
        {
            m_hand.clean();
            // After a game, an occupied seat stays occupied; otherwise canEnter decides between
            // joinable and empty. The game score resets to 0.
            m_state = isOccupy() ? LGMGamePlaceState.LGMGamePlaceStateOccupy : canEnter() ? LGMGamePlaceState.LGMGamePlaceStateEmptyJoin : LGMGamePlaceState.LGMGamePlaceStateEmpty;
			m_scoreGame = 0;
        }

        protected sealed override void onLoadRecoverData(LGData data, bool immediate)
        {
            // Without RecoverData or gameInfo there is nothing to restore, and the hand is left
            // unchanged.
            if (data == null || data.node("RecoverData") == null || data.node("RecoverData").node("gameInfo") == null)
            {
                return;
            }
            // The trump suit is the suit of the kozyr card id. The hand is then emptied at once
            // before being refilled.
            int kozyr = data.node("RecoverData").node("gameInfo").node("deckInfo").attrInt("kozyr");
            int suit = (int)LGMCard.card(kozyr).m_suit;
            m_hand.cleanImmediate();
            m_hand.m_trump = suit;
            // Recovery users are indexed from zero and seat ids from one, so seat 1 reads user0.
            // Cards are read as c0, c1 and so on until the first missing key.
            LGData node = data.node("RecoverData").node("gameInfo").node("user" + (m_id - 1));
            if (node == null)
            {
                return;
            }
            for (int i = 0 ; node.isAttr("c" + i) ; i++)
            {
                LGMCard card = LGMCard.card(node.attrInt("c" + i));
                card.move(m_hand);
            }
        }
    }
}
