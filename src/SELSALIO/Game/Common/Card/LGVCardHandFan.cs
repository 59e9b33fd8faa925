using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// A player's hand, shown at the player's place.
    /// </summary>
    public class LGVCardHandFan : LGVCardCollection
    {
        public static LGVCardHandFan hand(LGMCardHand model, string prefab, LGVGame owner, LGVGamePlace place, string cardPrefab)
        {
            return make<LGVCardHandFan>(model, prefab, owner, place.transform.localPosition, place.name + "Hand", cardPrefab);
        }
    }
}
