using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// The view of a collection of cards (deck, field, trash, hands): placed at a template widget, it shows
    /// its model's cards (restore), making the views the cards lack.
    /// </summary>
    public class LGVCardCollection : LGVGameObject
    {
        public LGMCardCollection m_model;
        public LGVGame m_owner;
        public float m_delay;
        public bool m_immediate;
        protected string m_cardPrefab;
        protected List<LGVCard> m_views = new List<LGVCard>();

        protected static T make<T>(LGMCardCollection model, string prefab, LGVGame owner, Vector3 position, string name, string cardPrefab) where T : LGVCardCollection
        {
            GameObject o = owner.addSubview(Resources.Load(LGApplication.getPathToPrefab(prefab)));
            T v = o.GetComponent<T>();
            v.transform.localPosition = position;
            v.name = name;
            v.m_owner = owner;
            v.m_cardPrefab = cardPrefab;
            v.m_model = model;
            model.m_view = v;
            v.restore();
            return v;
        }

        public virtual void restore()
        {
            m_views.Clear();
            foreach (LGMCard c in m_model.cards())
            {
                if (c.m_gap)
                {
                    m_views.Add(null);
                    continue;
                }
                LGVCard v = c.m_view != null ? c.m_view : LGVCard.card(m_cardPrefab, m_owner);
                v.m_model = c;
                v.m_collection = this;
                v.transform.parent = transform;
                m_views.Add(v);
            }
        }

        public void clean()
        {
            foreach (LGVCard v in m_views)
                if (v != null && v.m_model == null)
                    v.destroy();
            m_views.Clear();
        }

        public void cleanImmediate()
        {
            clean();
        }

        public void setDelay(float delay)
        {
            m_delay = delay;
        }
    }
}
