using System.Collections.Generic;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// The table's field: attack and beat cards in pairs; the free targets a selected card may go to
    /// are card views with no model in cards() (named Target<index>, showing what a card put there does).
    /// </summary>
    public class LGVCardField : LGVCardCollection
    {
        public LGVCard m_rotationTemplate;

        public static LGVCardField field(LGMCardField model, string prefab, LGVGame owner, string template, int rows, string cardPrefab)
        {
            return make<LGVCardField>(model, prefab, owner, owner.find<UIWidget>(template).transform.localPosition, template, cardPrefab);
        }

        public override bool faceUp() { return true; }

        // The label "Pairs": each attack card and what beats it, e.g. "8D/9D 7C/-".
        protected override void labels()
        {
            string pairs = string.Empty;
            for (int i = 0; i < m_model.cardCount(); i += 2)
                pairs += (i > 0 ? " " : string.Empty) + LGVCard.face(m_model.cardAt(i)) + "/" + (i + 1 < m_model.cardCount() && m_model.cardAt(i + 1) != null ? LGVCard.face(m_model.cardAt(i + 1)) : "-");
            find<UILabel>("Pairs").text = pairs;
        }

        public List<LGVCard> cards()
        {
            return m_views;
        }

        public void displayCards()
        {
            for (int i = 0; i < m_views.Count; i++)
                if (m_views[i] != null && m_views[i].m_model == null)
                {
                    m_views[i].name = "Target" + i;
                    m_views[i].GetComponent<UILabel>().text = i % 2 == 1 ? "beat " + LGVCard.face(m_model.cardAt(i - 1)) : "attack";
                    m_views[i].transform.parent = transform;
                }
        }
    }
}
