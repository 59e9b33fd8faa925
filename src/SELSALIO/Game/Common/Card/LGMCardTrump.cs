/*
 * A card subtype whose factory sets only the id on a new instance.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Control;

namespace SELSALIO.Game.Common.Card
{
  public class LGMCardTrump: LGMCard
  {
    public LGMCardTrump(): base() {}
    //
		public static LGMCardTrump trump(int cid)
    {
      LGMCardTrump card = new LGMCardTrump();
			card.m_id = cid;
			return card;
    }
  }
}
