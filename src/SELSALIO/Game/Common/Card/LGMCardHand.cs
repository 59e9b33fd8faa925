/*
 * Keeps a hand sorted by suit, then value, then id. The suit order is read from LGMCard.suitsOrder
 * when present and is replaced by a fixed table when the trump is 1 to 4. setTrump stores the
 * trump, re-sorts, and restores the view only if the sort moved a card, which sortCards reports
 * through m_change. compare decides whether two neighbours must swap, and sortCards repeats
 * adjacent-swap passes until nothing moves.
 */
using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Control;

namespace SELSALIO.Game.Common.Card
{
  public class LGMCardHand: LGMCardCollection
  {
    /// <summary>
    /// Values 0 to 6 sort the hand; any other value leaves the order untouched.
    /// </summary>
    public int m_trump;
    protected bool m_change;

    //
    //n Constructor.
    public LGMCardHand(): base() {}
    //
    //n Creation.
		public static LGMCardHand hand()              { return new LGMCardHand(); }
    public static LGMCardHand hand(string cards)  
    { 
      LGMCardHand hand = LGMCardHand.hand();
      hand.fromString(cards);
      return hand;
    }
    //n Set trump.
    public void setTrump(int trump)
    {
      m_trump = trump;
      // Reset here so that only swaps made by this sort trigger the view restore.
      m_change = false;
      if (m_cards.Count > 0) sortCards();
      if (m_view != null && m_change) m_view.restore();
    }
    //n Sort method.
    public override void sortCards()
    {
      // [Trump - 1..6]
      if (m_trump < 0 || m_trump > 6) return;
      //
      int[] trumps = {0, 0, 0, 0};
      int[] weights = {0, 0, 0, 0};
      string s_seq = LGMCard.suitsOrder();
      //
      // Update order of card suits.
      if (s_seq != null)
      {
        string[] s_order = s_seq.Split(new char[]{','});
        if (s_order.Length == 4)
        {
          for (int i = 0; i < 4; i++)
          {
            // Suit number s listed at position i gets weight i; higher weights sort later.
            weights[LGCommon.stringToInt(s_order[i]) - 1] = i;
          }
        }
      }
      //
      // Change order for trump (French suits order).
      switch (m_trump)
      {
        case 1:
        {
          trumps = new int[] {3, 2, 4, 1};
          break;
        }
        case 3:
        {
          trumps = new int[] {2, 4, 1, 3};
          break;
        }
        case 2:
        {
          trumps = new int[] {4, 1, 3, 2};
          break;
        }
        case 4:
        {
          trumps = new int[] {1, 3, 2, 4};
          break;
        }
      }
      // Update weights indexes.
      if (m_trump > 0 && m_trump < 5)
      {
        for (int i = 0; i < 4; i++)
        {
          // Each table gives the trump suit weight 3, so it sorts last. For example, trump 1 uses
          // {3, 2, 4, 1}: suit 3 gets weight 0, suit 2 weight 1, suit 4 weight 2 and suit 1 weight
          // 3.
          weights[trumps[i] - 1] = i;
        }
      }
      bool change;
			do
      {
        change = false;
        for (int i = 0; i < m_cards.Count - 1; i++)
        {
		      // A true result means the pair is out of order, so the left card moves one step
		      // right.
		      if (compare(m_cards[i], m_cards[i + 1], weights, m_trump))
				  {
            LGMCard temp = m_cards[i];
            m_cards.RemoveAt(i);
            m_cards.Insert(i + 1, temp);
            change = true;
            m_change = true;
				  }
        }
      }
      while (change);
    }
    //n Cards compare function.
    public static bool compare(LGMCard first, LGMCard second, int[] weights, int trump)
    {
      // Returns true when first belongs after second. A card with id 0 is never swapped.
      if (first.m_id == 0 || second.m_id == 0)    return false;
      // We always sorting cards of different type.
      if (first.m_id == second.m_id)      return false;
      int fval = (int)first.m_value;
      int sval = (int)second.m_value;
      // With trump 5, cards of value 15 go after every other card regardless of suit; with trump 6
      // the same holds for value 14.
      if (trump == 5)
      {
        // Jack0.
        if (fval == 15 && sval != 15) return true;
        if (fval != 15 && sval == 15) return false;
      }
      if (trump == 6)
      {
        // Jack0.
        if (fval == 14 && sval != 14) return true;
        if (fval != 14 && sval == 14) return false; 
      }
      //
      fval = (int)first.m_suit  - 1;
      sval = (int)second.m_suit - 1;
      // Order of cards suits.
      int fw = weights[fval];
      int sw = weights[sval];
		  if (fw > sw) return true;
		  if (sw > fw) return false;
      //
      //
      fval = (int)first.m_value;
      sval = (int)second.m_value;
      // A value listed in valuesOrder is replaced by its list position; an unlisted value keeps
      // its raw number.
      if (LGMCard.valuesOrder() != null)
      {
        string[] s_order = LGMCard.valuesOrder().Split(new char[]{','});
        //
        for (int i = 0; i < s_order.Length; i++)
          if (s_order[i] == fval.ToString()) { fval = i; break; }
        //
        for (int i = 0; i < s_order.Length; i++)
				  if (s_order[i] == sval.ToString()) { sval = i; break; }
      }
      //
      // Order of cards values.
      if (fval > sval) return true;
      if (sval > fval) return false;
      //
      if (first.m_id > second.m_id) return true;
      return false;
    }
  }
}
