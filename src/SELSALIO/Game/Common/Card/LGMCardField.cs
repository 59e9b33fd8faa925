/*
 * Lays cards out in a grid of m_rows rows and keeps the list length a multiple of m_rows by
 * appending gaps after each add or set. Positions are column-major: place * m_rows + row. Removing
 * a card leaves a gap in its place, and the list is emptied once only gaps remain.
 */
using System;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Control;

namespace SELSALIO.Game.Common.Card
{
  public class LGMCardField: LGMCardCollection
  {
    public int m_rows = 1;

    public LGMCardField(): base() {}
    //
		public static LGMCardField field() { return new LGMCardField(); }
		public static LGMCardField field(string cards)
    {
      LGMCardField collection = LGMCardField.field();
      collection.fromString(cards);
      return collection;
    }
    //
    // Get row length.
    public int rowLength() { return m_cards.Count / m_rows; }
    //
    // Get card on row by place.
    public LGMCard cardFindByRow(int row, int place)
    {
      // Example: with m_rows 2, row 1 at place 3 is index 7.
      return cardAt(place * m_rows + row);
    }

    //
    // Fill field by gaps.
    public void fill(int size)
    {
      // Fills the field with size gaps only, then asks the view to restore.
      m_cards.Clear();
      for (int i = 0; i < size; i++)
      {
        m_cards.Add(LGMCard.gap());
      }

      if (m_view != null)
        m_view.restore();
    }

    //
    // Add card in collection.
    public override void cardAdd(LGMCard card)
    {
      base.cardAdd(card);
      while (m_cards.Count % m_rows != 0) m_cards.Add(LGMCard.gap());
    }
    //
    // Set card for position.
    public override void cardSet(LGMCard card, int pos)
    {
      base.cardSet(card, pos);
      while (m_cards.Count % m_rows != 0) m_cards.Add(LGMCard.gap());
    }
    //
    // Remove card from collection.
    public override void cardDel(LGMCard card)
    {
      // Replacing the card instead of removing it keeps every other card's position fixed.
      m_cards[m_cards.IndexOf(card)] = LGMCard.gap();
      bool empty = true;
      foreach (LGMCard g in m_cards)
      {
        if (!g.m_gap)
        {
          empty = false;
          break;
        }
      }
      if (empty) m_cards.Clear();
   }
  }
}
