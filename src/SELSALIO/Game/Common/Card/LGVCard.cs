/*
 * Card view whose label text is computed from its model and collection on each update; a view with
 * no model serves as a drop target for active hands.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// A card's view, named Card<id>; its label shows the card (e.g. 10H) where its collection shows cards
    /// face up, unless the card is unknown (disclosed). A touch selects a card of the active hand, or drops
    /// the selected card on a free target of the field.
    /// </summary>
    public class LGVCard : LGVActiveObject
    {
        static readonly string[] s_suits = { "", "S", "C", "D", "H" };
        /// <summary>
        /// Both tables are indexed by the enum's integer value, so index 0 (and index 1 for values)
        /// is blank; e.g. value 10 with suit 4 gives "10" + "H" = "10H", and value 14 with suit 1
        /// gives "AS".
        /// </summary>
        static readonly string[] s_values = { "", "", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

        public LGVCardCollection m_collection;
        public bool shadowed;
        LGMCard _m_model;
        bool _disclosed;

        public static LGVCard card(string prefab, LGVGame owner)
        {
            LGVCard card = subview<LGVCard>(prefab, owner);
            // Stays Target until a model is set, which renames it Card<id>.
            card.name = "Target";
            return card;
        }

        public LGMCard m_model
        {
            get { return _m_model; }
            set
            {
                // There is no equality check, so setting the same model again still refreshes; a
                // null model keeps the old name and disclosed flag and blanks the label.
                _m_model = value;
                if (value != null)
                {
                    value.m_view = this;
                    name = "Card" + value.m_id;
                    _disclosed = value.m_id == 0;
                }
                update();
            }
        }

        public bool disclosed
        {
            get { return _disclosed; }
            set { _disclosed = value; update(); }
        }

        public static string face(LGMCard c)
        {
            return c != null && c.m_id != 0 ? s_values[(int)c.m_value] + s_suits[(int)c.m_suit] : string.Empty;
        }

        public virtual void update()
        {
            // A view outside any collection counts as face up.
            bool up = m_collection == null || m_collection.faceUp();
            GetComponent<UILabel>().text = up && !_disclosed ? face(_m_model) : string.Empty;
        }

        public void clear()
        {
            _disclosed = true;
            update();
        }

        public void destroy()
        {
            if (_m_model != null && _m_model.m_view == this)
                _m_model.m_view = null;
            _m_model = null;
            NGUITools.Destroy(gameObject);
        }

        public void move(LGVCardCollection from, LGVCardCollection to, int position)
        {
            move(from, to, position, 0);
        }

        /// <summary>
        /// Both collections rebuild from their models with restore, which reparents the views of
        /// their cards.
        /// </summary>
        public void move(LGVCardCollection from, LGVCardCollection to, int position, float delay)
        {
            if (from != null)
                from.restore();
            if (to != null)
                to.restore();
        }

        /// <summary>
        /// A card in an active hand is selected; a view with no model is dropped on by each active
        /// hand under the owner whose m_availCards lists it.
        /// </summary>
        protected override void onTouch()
        {
            if (_m_model != null && m_collection is LGVCardHandActive)
                ((LGVCardHandActive)m_collection).select(this);
            else if (_m_model == null)
                foreach (LGVCardHandActive hand in m_owner.GetComponentsInChildren<LGVCardHandActive>())
                    if (hand.m_availCards.Contains(this))
                        hand.drop(this);
        }
    }
}
