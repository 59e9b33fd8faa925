using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// The view of a collection of cards (deck, field, trash, hands): placed at a template widget, it shows
    /// its model's cards in order (restore), making the views the cards lack, face up or down, and its
    /// label "Count" the number of cards where they lie face down.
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

        // A view that left the cards without going to another collection (e.g. the deck's last card made the trump) goes.
        public virtual void restore()
        {
            List<LGVCard> old = new List<LGVCard>(m_views);
            m_views.Clear();
            foreach (LGMCard c in m_model.cards())
            {
                if (c.m_gap)
                {
                    m_views.Add(null);
                    continue;
                }
                LGVCard v = c.m_view != null ? c.m_view : LGVCard.card(m_cardPrefab, m_owner);
                v.m_collection = this;
                v.m_model = c;
                v.transform.parent = transform;
                m_views.Add(v);
            }
            foreach (LGVCard v in old)
                if (v != null && !m_views.Contains(v) && (v.m_model == null || v.m_model.location() == m_model))
                    v.destroy();
            labels();
        }

        public virtual bool faceUp() { return false; }

        // Cards also leave by hand (the deck's last card made the trump): the labels follow every frame.
        void Update()
        {
            if (m_model != null)
                labels();
        }

        protected virtual void labels()
        {
            if (!faceUp())
                find<UILabel>("Count").text = m_model.cardCountNoGap().ToString();
        }

        public void clean()
        {
            foreach (LGVCard v in m_views)
                if (v != null && v.m_model == null)
                    v.destroy();
            m_views.Clear();
            labels();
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
