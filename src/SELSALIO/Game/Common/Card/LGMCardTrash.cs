/*
 * A discard pile whose clean, unlike the base collection's, also destroys each card's view and
 * does not skip gap cards. It then calls the trash view's clean.
 */
using SELSALIO.Common;
using SELSALIO.Common.Control;

namespace SELSALIO.Game.Common.Card
{
  // Cards trash.
  public class LGMCardTrash: LGMCardCollection
  {
    public LGMCardTrash(): base()
    {
    }
    //
    // Create.
		public static LGMCardTrash trash()
		{
			return new LGMCardTrash();
    }
    public static LGMCardTrash trash(string cards)
    {
      LGMCardTrash trash = LGMCardTrash.trash();
      trash.fromString(cards);
      return trash;
    }
    //
    // Clean.
    public override void clean()
    {
      foreach (LGMCard card in m_cards)
      {
        if (card.m_view != null)
        {
           card.m_view.m_model = null;
           card.m_view.destroy();
        }
        card.m_view = null;
      }
      m_cards.Clear();
      // Clean view.
      if (m_view != null) (m_view as LGVCardTrash).clean();
    }
  }
}
