/*
 * Card flags: Unmovable is bit value 1; None sets none.
 */
namespace SELSALIO.Game.Common.Card
{
    [System.Flags]
    public enum LGCardProperty
    {
        LGCardPropertyNone = 0,
        LGCardPropertyUnmovable = 1
    }
}
