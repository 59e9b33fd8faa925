/*
 * Models a deck as two lists: m_deck is a template of card ids chosen by size, and m_cards is the
 * current pile. fill, fillFromArray, fillFromNode and shuffleMake rebuild the pile with
 * m_isShuffle set, so the overridden cardAdd does not signal the view per card; they then notify
 * the view once through onShuffle. shuffleTry produces an order as LGData attributes c0, c1, ...
 * holding template ids, taken either from a given index list or at random, and shuffleMake
 * consumes that order. Every removal through cardDel tells the view a card was drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Data;
using SELSALIO.Common.Control;

namespace SELSALIO.Game.Common.Card
{
  public class LGMCardDeck: LGMCardCollection
  {
    /// <summary>
    /// True only while a bulk rebuild runs; it suppresses per-card onReturnCard calls.
    /// </summary>
    private bool m_isShuffle;
    protected List<LGMCard> m_deck;

    public LGMCardDeck(): base()
    {
      m_deck = new List<LGMCard>();
    }
    //
    public static LGMCardDeck deck(int count)
    {
      LGMCardDeck deck = new LGMCardDeck();
      // Any size other than 24, 36, 52 or 54 falls back to the 52-card template.
      if      (count == 24) deck.setDeck24();
      else if (count == 36) deck.setDeck36();
      else if (count == 52) deck.setDeck52();
      else if (count == 54) deck.setDeck54();
      else deck.setDeck52();
      return deck;
    }
    //
    public static LGMCardDeck deck(int count, string cards)
    {
      // The template is chosen first; fromString then adds the listed ids to the pile through
      // cardAdd.
      LGMCardDeck deck = LGMCardDeck.deck(count);
      deck.fromString(cards);
      return deck;
    }
    //
    public List<LGMCard> deck() { return m_deck; }
    public void setDeck(List<LGMCard> deck)
    {
      m_deck = deck;
    }
    //
    private List<LGMCard> createDeckWithArray(int[] array, int count)
    {
      List<LGMCard> list = new List<LGMCard>();
      // Reads exactly count entries, so count must not exceed the array length.
      for (int i = 0; i < count; i++)
      {
        LGMCard card = LGMCard.card(array[i]);
        list.Add(card);
      }
      return list;
    }
    //
    public void setDeck24()
    {
      int[] array = new int[]
      {
        8 , 9 , 10, 11, 12, 13, 21, 22, 23, 24, 25, 26, 34, 35, 36, 37,
        38, 39, 47, 48, 49, 50, 51, 52
      };
      this.setDeck(createDeckWithArray(array, 24));
    }
    //
    public void setDeck36()
    {
      int[] array = new int []
      {
        5 , 6 , 7 , 8 , 9 , 10, 11, 12, 13, 18, 19, 20, 21, 22, 23, 24, 25, 26, 31, 32, 
        33, 34, 35, 36, 37, 38, 39, 44, 45, 46, 47, 48, 49, 50, 51, 52
      };
      this.setDeck(createDeckWithArray(array, 36));
    }
    //
    public void setDeck52()
    {
      int[] array = new int []
      {
        1,  2,  3,  4,  5,  6,  7,  8,  9,  10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
        21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40,
        41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52
      };
      this.setDeck(createDeckWithArray(array, 52));
    }
    //
    public void setDeck54()
    {
      int[] array = new int []
      {
        1,  2,  3,  4,  5,  6,  7,  8,  9,  10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
        21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40,
        41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54
      };
      this.setDeck(createDeckWithArray(array, 54));
    }
    //
    // Fill deck by cards.
    public void fill(int size)
    {
      m_cards.Clear();
      m_isShuffle = true;
      for (int i = 0; i < size; i++)
      {
        LGMCard card = LGMCard.card();
        // Each card gets this deck as its destination. The single onShuffle call below replaces
        // per-card view updates.
        card.move(null, this);
      }
      if (m_view != null)
      {
        (m_view as LGVCardDeck).onShuffle();
      }
      m_isShuffle = false;
    }
    //
    // Fill deck by cards.
    public void fillFromArray(List<LGMCard> cards)
    {
      m_cards.Clear();
      m_isShuffle = true;
      for (int i = 0; i < cards.Count; i++)
      {
        LGMCard card = cards[i];
        card.move(null, this);
      }
      if (m_view != null)
      {
        (m_view as LGVCardDeck).onShuffle();
      }
      m_isShuffle = false;
    }
    //
    // Fill deck by cards (from network).
    public void fillFromNode(LGData cards)
    {
      m_cards.Clear();
      m_isShuffle = true;
      // Reads attributes c0 to cN-1, where N is the template size, so the node must match the
      // current template.
      for (int i = 0; i < m_deck.Count; i++)
      {
        LGMCard card = LGMCard.card(cards.attrInt("c" + i));
        card.move(null, this);
      }
      if (m_view != null)
      {
        (m_view as LGVCardDeck).onShuffle();
      }
      m_isShuffle = false;
    }
    //
    // Try double shuffle and make order.
    public LGData shuffleTry(string order)
    {
      LGData orderData = LGData.lgData("ShuffleDeck");
      //
      if (order != null)
      {
        // With an order, entry i is an index into the template and c<i> receives that template
        // card's id. For example, order "2,0,1" on template ids [a, b, c] gives c0=c, c1=a, c2=b.
        string[] arrayOrder = order.Split(new char[]{','});
        for (int i = 0; i < m_deck.Count; i++)
        {
          int place = arrayOrder[i].stringToInt();
          orderData.attrAddInt("c" + i, m_deck[place].m_id);
        }
      }
      else
      {
        List<LGMCard> cards = new List<LGMCard>(m_deck);
        for (int i = 0; i < m_deck.Count; i++)
        {
          // Select i-th random place.
          int sel = LGCommon.getRnd(0, (m_deck.Count - 1 - i));
          int passed = 0;
          int j   = 0;
          // Walks to the sel-th non-gap entry. Example with ids [a, b, c] after b was taken (entry
          // 1 is a gap): sel 1 passes a, steps over the gap and stops at c.
          while (sel != passed || cards[j].m_gap)
          {
            if (!cards[j].m_gap) passed++;
            j++;
          }
          orderData.attrAddInt("c" + i, m_deck[j].m_id);
          // Marks the entry as taken in the copy. The same index j is read from m_deck, which
          // stays unchanged.
          cards[j] = LGMCard.gap();
        }
      }
      //
      if (!shuffleCheck(orderData)) return null;

      return orderData;
    }
    //
    // Make shuffle deck by order.
    public void shuffleMake(LGData order)
    {
      m_cards.Clear();
      m_isShuffle = true;
      //
      if (order != null)
      {
        for (int i = 0; i < m_deck.Count; i++)
        {
          // Finds the template card whose id equals c<i> and adds a fresh card with that id to the
          // pile. Without an order, one blank card is added per template entry.
          LGMCard src = m_deck.Find(c => c.m_id == order.attrInt("c" + i));
          LGMCard card = LGMCard.card(src.m_id);
          card.move(null, this);
        }
      }
      else
      {
        foreach (LGMCard card in m_deck)
        {
          LGMCard cardc = LGMCard.card();
          cardc.move(null, this);
        }
      }
      if (m_view != null)
      {
        (m_view as LGVCardDeck).onShuffle();
      }
      m_isShuffle = false;
    }
    //
    public virtual bool shuffleCheck(LGData data) { return true; }
    //
    // Overrides.
    public override void cardAdd(LGMCard card)
    {
      m_cards.Add(card);
      // Nullify mode wipes the id. The view hears about a returned card only outside a bulk
      // rebuild.
      if (m_nullify) card.m_id = 0;
      if (m_view != null && !m_isShuffle)
      {
         (m_view as LGVCardDeck).onReturnCard(card);
      }
    }
    //
    public override void cardDel(LGMCard card)
    {
      // Unlike cardAdd, the draw notification is sent even during a rebuild.
      m_cards.Remove(card);
      if (m_view != null)
      {
         (m_view as LGVCardDeck).onDrawCard(card);
      }
    }
  }
}
