/*
 * Accepts or rejects a shuffle. It rebuilds a deck of the same size from the data and deals six
 * cards from the end of that deck into each of four hands. It rejects the shuffle if any hand
 * holds more than four cards of one suit.
 */
using SELSALIO.Common;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Durak
{
    public class LGMDurakDeck : LGMCardDeck
    {
        public LGMDurakDeck () {}

        public override bool shuffleCheck(LGData data)
        {
            int v, c;
            LGMCard card = null;
            LGMCardDeck shuffled = LGMCardDeck.deck(m_deck.Count);
            shuffled.fillFromNode(data);
            LGMCardHand[] hands = new LGMCardHand[4];
            for (c = 0; c<4; c++)
            {
                hands[c] = new LGMCardHand();
                for (v=0; v<6; v++)
                {
                    card = shuffled.cardAt(shuffled.cardCount() - 1);
                    card.move(hands[c]);
                }
            }

            for (c = 0; c < 4; c++)
            {
                int[] counts = new int[4];
                foreach(LGMCard m in hands[c].cards())
                {
                    // Suits are taken as values 1 to 4, so the suit minus one indexes counts. For
                    // example, a hand with five cards of one suit gives a count of 5, and the
                    // check below returns false.
                    counts[(int)m.m_suit-1]++;
                }
                for (v=0; v<4; v++)
                {
                    if (counts[v] > 4) { return false; }
                }
            }
            return true;
        }
    }
}
