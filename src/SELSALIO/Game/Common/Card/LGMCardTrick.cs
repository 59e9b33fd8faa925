/*
 * A trash pile subtype that adds no behaviour of its own.
 */
using SELSALIO.Common;
using SELSALIO.Common.Control;

namespace SELSALIO.Game.Common.Card
{
  public class LGMCardTrick: LGMCardTrash
  {
    public LGMCardTrick(): base() {}
  }
}
