/*
 * A deck view placed at a named template widget's position; shuffling, drawing or returning a card
 * each just redraws it through restore.
 */
namespace SELSALIO.Game.Common.Card
{
    public class LGVCardDeck : LGVCardCollection
    {
        public static LGVCardDeck deck(LGMCardDeck model, string prefab, LGVGame owner, string template, string cardPrefab)
        {
            return make<LGVCardDeck>(model, prefab, owner, owner.find<UIWidget>(template).transform.localPosition, template, cardPrefab);
        }

        public void onShuffle() { restore(); }
        public void onDrawCard(LGMCard card) { restore(); }
        public void onReturnCard(LGMCard card) { restore(); }
    }
}
