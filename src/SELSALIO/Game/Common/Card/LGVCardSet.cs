namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// The view side of a set of cards moved together: the collections show their cards again.
    /// </summary>
    public class LGVCardSet
    {
        public float m_delay;
        public LGMCardSet m_model;

        public void move(LGVCardCollection from, LGVCardCollection to)
        {
            move(from, to, m_delay);
        }

        public void move(LGVCardCollection from, LGVCardCollection to, float delay)
        {
            if (from != null)
                from.restore();
            if (to != null)
                to.restore();
        }
    }
}
