using System.Collections.Generic;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// My hand: a touched card asks the game where it may go (setAvailablePlacesForCard); with one place it
    /// is played at once (as a swipe up), else it waits for a touch on one of the targets (as a drag there).
    /// </summary>
    public class LGVCardHandActive : LGVCardHandFan
    {
        public List<LGVCard> m_availCards = new List<LGVCard>();
        public bool m_swiping;
        public bool m_dragging;
        LGVCard m_selected;
        string m_fieldTemplate;

        public static LGVCardHandActive handA(LGMCardHand model, string prefab, LGVGame owner, LGVGamePlace place, string cardPrefab, string fieldTemplate)
        {
            LGVCardHandActive hand = make<LGVCardHandActive>(model, prefab, owner, place.transform.localPosition, "MyHand", cardPrefab);
            hand.m_fieldTemplate = fieldTemplate;
            return hand;
        }

        public override bool faceUp() { return true; }

        public IEnumerable<LGVCard> cards()
        {
            foreach (LGVCard v in m_views)
                if (v != null)
                    yield return v;
        }

        public void select(LGVCard card)
        {
            deselect();
            if (m_owner.setAvailablePlacesForCard(card.m_model.m_id))
            {
                if (m_swiping)
                    m_owner.onSwipe(card, 2);
                deselect();
                return;
            }
            m_selected = m_availCards.Count > 0 ? card : null;
        }

        public void drop(LGVCard target)
        {
            LGVCard card = m_selected;
            LGVCardField field = m_owner.GetComponentInChildren<LGVCardField>();
            int place = field != null ? field.cards().IndexOf(target) : -1;
            deselect();
            if (card != null && place >= 0 && m_dragging)
                m_owner.onDrag(card, place, target);
        }

        void deselect()
        {
            if (m_availCards.Count > 0)
                m_owner.restoreField();
            foreach (LGVCard v in m_availCards)
                if (v != null && v.m_model == null)
                    v.destroy();
            m_availCards.Clear();
            m_selected = null;
        }
    }
}
