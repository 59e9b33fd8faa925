/*
 * A discard-pile view placed at a template widget's position; its card prefab is a fixed path
 * rather than a parameter.
 */
namespace SELSALIO.Game.Common.Card
{
    public class LGVCardTrash : LGVCardCollection
    {
        public static LGVCardTrash trash(LGMCardTrash model, string prefab, LGVGame owner, string template, bool faceDown)
        {
            return make<LGVCardTrash>(model, prefab, owner, owner.find<UIWidget>(template).transform.localPosition, template, "game/deckRussian/LGVCard");
        }
    }
}
