/*
 * Builds the trump view from its prefab at a template widget's position, keeping two switches: on
 * each update the card's own label is blanked unless the card is shown, and the "Suit" label is
 * filled only when the suit is shown.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// The trump under the deck: the card while the deck lasts (m_showCard), then its suit alone ("Suit").
    /// </summary>
    public class LGVCardTrump : LGVCard
    {
        public bool m_showCard;
        public bool m_showSuit;

        public static LGVCardTrump trump(LGMCardTrump model, string prefab, LGVGame owner, string template, string suitTemplate, bool showCard, bool showSuit)
        {
            GameObject o = owner.addSubview(Resources.Load(LGApplication.getPathToPrefab(prefab)));
            LGVCardTrump trump = o.GetComponent<LGVCardTrump>();
            trump.m_owner = owner;
            trump.transform.localPosition = owner.find<UIWidget>(template).transform.localPosition;
            trump.m_showCard = showCard;
            trump.m_showSuit = showSuit;
            trump.m_model = model;
            trump.name = template;
            return trump;
        }

        public override void update()
        {
            base.update();
            // Runs after base.update, so when the card is hidden this blanking is the last write
            // to the label in this method.
            if (!m_showCard)
                GetComponent<UILabel>().text = string.Empty;
            // The suit text is the suit enum's name without its first ten characters; it stays
            // empty when suits are hidden, no model is set, or disclosed is true.
            find<UILabel>("Suit").text = m_showSuit && m_model != null && !disclosed ? m_model.m_suit.ToString().Substring(10) : string.Empty;
        }
    }
}
