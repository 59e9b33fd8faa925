/*
 * Holds an ordered list of cards in which gap cards act as placeholders for empty positions. The
 * getters treat gaps differently: cardCount includes them, while cardAt, cardFirst and cardLast
 * return null for a gap or a bad index. cardSet pads with gaps to reach a far position. toString
 * and fromString convert between the list and comma-separated ids, and fromString goes through the
 * virtual cardAdd so each subclass applies its own add rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Control;

namespace SELSALIO.Game.Common.Card
{
  public class LGMCardContainer: LGMGameObject
  {
    /// <summary>
    /// Shared with subclasses, which change it directly; it may contain gap cards.
    /// </summary>
    protected List<LGMCard> m_cards;

    public LGMCardContainer(): base()
    {
      m_cards = new List<LGMCard>();
    }


    //
    public static LGMCardContainer container() { return new LGMCardContainer(); }
    public static LGMCardContainer container(string cards)
    {
      LGMCardContainer collection = new LGMCardContainer();
      collection.fromString(cards);
      return collection;
    }
    //
    // Get card count.
    public virtual int cardCount() { return m_cards.Count; }
    //
    // Get card count (no gaps).
    public virtual int cardCountNoGap()
    {
      int count = 0;
      foreach (LGMCard card in m_cards)
      {
        if (card.m_gap) continue;
        count++;
      }
      return count;
    }
    //
    // Get card by index.
    public virtual LGMCard cardAt(int i)
    {
      // Out-of-range indexes are logged and yield null rather than throwing.
      if (i < 0 || m_cards.Count <= i)
      {
        logMsg("!ERROR! cardAt index out of bounds" + i + " " + m_cards.Count);
        return null;
      }
      LGMCard card = m_cards[i];
      if (card == null) return null;
      if (card.m_gap) return null;
      return card;
    }
    //
    // Get card from the first position.
    public virtual LGMCard cardFirst()
    {
      if (m_cards.Count == 0)
      {
        logMsg("!ERROR! cardFirst index out of bounds");
        return null;
      }
      LGMCard card = m_cards[0];
      if (card == null) return null;
      if (card.m_gap) return null;
      return card;
    }
    //
    // Get card from the last position.
    public virtual LGMCard cardLast()
    {
      if (m_cards.Count == 0)
      {
        logMsg("!ERROR! cardFirst index out of bounds");
        return null;
      }
      LGMCard card = m_cards[m_cards.Count - 1];
      if (card == null) return null;
      if (card.m_gap) return null;
      return card;
    }
    //
    // Get card position.
    public virtual int cardPos(LGMCard card)
    {
      // Returns -1 when the card is not in the list; gaps count toward the index.
      return m_cards.IndexOf(card);
    }
    //
    // Add card in collection.
    public virtual void cardAdd(LGMCard card)
    {
      m_cards.Add(card);
    }
    //
    // Remove card from collection without gaps creation.
    public virtual void cardDel(LGMCard card)
    {
      m_cards.Remove(card);
    }
    //
    // Set card for position (gap creation if needed).
    public virtual void cardSet(LGMCard card, int pos)
    {
      // Example with 2 cards: pos 2 appends, pos 1 replaces, and pos 5 adds gaps at 2, 3 and 4
      // before placing the card at 5.
      if (pos == m_cards.Count)
      {
        m_cards.Add(card);
      }
      else
      if (pos < m_cards.Count)
      {
        m_cards[pos] = card;
      }
      else
      {
        while (pos > m_cards.Count)
        {
          // Add gaps.
          m_cards.Add(LGMCard.gap());
        }
        // Set new card.
        m_cards.Add(card);
      }
    }
    //
    // Get all cards list.
    public List<LGMCard> cards()
    {
      // Returns the live list, not a copy, so changes made through it bypass the add and remove
      // overrides.
      return m_cards;
    }
    //
    // Convert card collection to string.
    public string toString()
    {
      string scards = string.Empty;
      foreach (LGMCard card in m_cards)
      {
        if (card.m_gap) continue;
        // Gaps are omitted, so positions are lost: [5, gap, 7] becomes "5,7".
        if (scards.Length > 0) scards += "," + card.m_id; else
          scards += card.m_id;
      }
      return scards;
    }
    //
    // Load cards from string.
    public LGMCardContainer fromString(string cards)
    {
      // Empty entries are dropped, so "" parses to no cards and "3,,4" to two.
      string[] arrayCards = cards.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < arrayCards.Length; i++)
      {
        int cardId = arrayCards[i].stringToInt();
        LGMCard card = LGMCard.card(cardId);
        cardAdd(card);
      }
      return this;
    }
  }
}
