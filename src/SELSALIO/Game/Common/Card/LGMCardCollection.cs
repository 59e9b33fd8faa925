/*
 * Manages a card group whose cards can be known by id or still unidentified (id 0), and links it
 * to an LGVCardCollection view. Lookups by id skip gap placeholders. The cardUse family "turns"
 * unidentified cards by writing a requested id into them and tagging their view, while cardsFind
 * only returns cards that already exist. With m_nullify set, cardAdd and cardSet zero every
 * incoming card's id; otherwise cardAdd re-sorts through the virtual sortCards hook. clean and
 * cleanImmediate unlink card views before clearing the list, then call the matching view method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Control;

namespace SELSALIO.Game.Common.Card
{
  public class LGMCardCollection: LGMCardContainer
  {
    public LGVCardCollection m_view;
    public string             m_name;
    
    /// <summary>
    /// cardAdd and cardSet enforce this by setting m_id to 0, and in that mode cardAdd skips
    /// sortCards.
    /// </summary>
    public bool m_nullify;                        // Parameter means that the object does not include information about the identifier of the card.

    public LGMCardCollection(): base()
    {}
    //
    public static LGMCardCollection collection() { return new LGMCardCollection(); }
    /// <summary>
    /// fromString routes each parsed id through the overridden cardAdd, so sortCards runs once per
    /// parsed card.
    /// </summary>
    public static LGMCardCollection collection(string cards)
    {
      LGMCardCollection collection = new LGMCardCollection();
      collection.fromString(cards);
      return collection;
    }
    //
    public virtual void sortCards() {}
    //
    // Clean.
    public virtual void clean()
    {
      // Breaks the model-view link in both directions before the list is cleared; gap placeholders
      // are skipped.
      foreach (LGMCard card in m_cards)
      {
        if (card.m_gap) continue;
        if (card.m_view != null) card.m_view.m_model = null;
        card.m_view = null;
      }
      m_cards.Clear();
      // Clean view.
      if (m_view != null) m_view.clean();
    }
    //
    // Clean immediate.
    public virtual void cleanImmediate()
    {
      foreach (LGMCard card in m_cards)
      {
        if (card.m_gap) continue;
        if (card.m_view != null) card.m_view.m_model = null;
        card.m_view = null;
      }
      m_cards.Clear();
      // Clean view.
      if (m_view != null) m_view.cleanImmediate();
    }
    //
    // Get card count.
    public override int cardCount() { return base.cardCount(); }
    //
    // Get card by index.
    public override LGMCard cardAt(int i) { return base.cardAt(i); }
    //
    // Find card loop.
    public LGMCard cardFind(int cid)
    {
      // Linear search that returns the first non-gap card with the id, or null. Passing 0 returns
      // the first unidentified card.
      foreach (LGMCard card in m_cards)
      {
        if (card.m_gap) continue;
        if (card.m_id == cid) return card;
      }
      return null;
    }
    //
    // Find card list.
    public LGMCardSet cardsFind(string cards)
    {
      string[] arrayCards = cards.Split(new char[]{','});
      if (arrayCards.Length < 1) return null;
      //
      LGMCardSet cardSet = LGMCardSet.@set();
      for (int i = 0; i < arrayCards.Length; i++)
      {
        int cardId = arrayCards[i].stringToInt();
        LGMCard card = cardFind(cardId);
        if (card != null) cardSet.cardAdd(card); 
      }
      // All or nothing: if any listed id is not in the collection, the result is null. For
      // example, "5,7" with only 5 present gives null.
      return cardSet.cards().Count == arrayCards.Length ? cardSet : null;
    }
    //
    // Mixed use cards and direct from collections.
    public LGMCard cardUse()
    {
      // Returns the last slot, which is null when it holds a gap or the list is empty.
      return cardLast();
    }
    public LGMCard cardUse(int cid)
    {
      // Prefers a card that already carries cid. Otherwise the first unidentified non-gap card
      // receives cid and its view tag is set to the id text. Returns null when neither exists.
      LGMCard cardF = cardFind(cid);
      if (cardF != null) return cardF;
      //
      foreach (LGMCard card in m_cards)
      {
        if (card.m_gap) continue;
        if (card.m_id == 0 )
        {
          card.m_id = cid;
          if (card.m_view != null) card.m_view.tag = cid.ToString();
          return card;
        }
      }
      return null;
    }
    //
    // Use all filled cards.
    public LGMCardSet cardsUse()
    {
      // Collects every non-gap card, whether or not it has an id.
      LGMCardSet set = LGMCardSet.@set();
      for (int i = 0; i < m_cards.Count; i++)
      {
        if (m_cards[i].m_gap) continue;
        set.cardAdd(m_cards[i]);
      }
      return set;
    }
    //
    // Use special card list.
    public LGMCardSet cardsUse(string cards)
    {
      string[] arrayCards = cards.Split(new char[]{','});
      LGMCardSet set = LGMCardSet.@set();
      // Indexes of unidentified cards already taken in this call. This is needed because cards
      // picked for a 0 token keep id 0 and would otherwise be picked again.
      List<int> posUsed = new List<int>();
      //
      for (int j = 0; j < arrayCards.Length; j++)
      {
        int cardId = arrayCards[j].stringToInt();
        // A 0 token takes the next free unidentified card without giving it an id. For example,
        // "12,0,0" over cards [12, 0, 0] yields card 12 and then the two id-0 cards in order. When
        // no free card remains, the token adds nothing, so the set can be shorter than the list.
        if (cardId == 0)
        {
          for (int i = 0; i < m_cards.Count; i++)
          {
            // Turn unused card.
            if (!m_cards[i].m_gap && m_cards[i].m_id == 0 && !posUsed.Contains(i))
            {
              LGMCard card = m_cards[i];
              set.cardAdd(card);
              posUsed.Add(i);
              break;
            }
          }
        }
        else
        {
          // A nonzero id reuses a card that already holds it; otherwise the first free
          // unidentified card is turned into it.
          LGMCard cardF = cardFind(cardId);
          // Use already turned card.
          if (cardF != null) set.cardAdd(cardF); else
          {
            // Turn unused card.
            for (int i = 0; i < m_cards.Count; i++)
            {
              if (!m_cards[i].m_gap && m_cards[i].m_id == 0 && !posUsed.Contains(i))
              {
                LGMCard card = m_cards[i];
                card.m_id = cardId;
                if (card.m_view != null) card.m_view.tag = cardId.ToString();
                set.cardAdd(card);
                posUsed.Add(i);
                break;
              }
            }
          }
        }
      }
      return set;
    }
    //
    // Use first unused_cards.
    public LGMCardSet cardsUseCount(int count)
    {
      LGMCardSet set = LGMCardSet.@set();
      // Takes the first count non-gap cards in list order, with or without ids. Fewer are returned
      // if the collection runs out.
      for (int i = 0, j = 0; i < m_cards.Count && j < count; i++)
      {
        if (m_cards[i].m_gap) continue;
        set.cardAdd(m_cards[i]);
        j++;
      }
      return set;
    }
    //
    // Set card properties.
    public LGMCard cardPropertyMovable(int cid, bool movable, bool restUnmovable)
    {
      // Sets or clears the unmovable flag on the card found by cid. With restUnmovable, every
      // other non-gap card is flagged unmovable, compared by id. If cid is not found, that means
      // all non-gap cards.
      LGMCard card = cardFind(cid);
      if (card != null)
        if (movable) card.m_property &= ~LGCardProperty.LGCardPropertyUnmovable; else
          card.m_property |= LGCardProperty.LGCardPropertyUnmovable;
      if (restUnmovable)
      {
        for (int i = 0; i < m_cards.Count; i++)
        {
          if (m_cards[i].m_gap) continue;
          LGMCard rest = m_cards[i];
          if (card != null && card.m_id == rest.m_id) continue;
          rest.m_property |= LGCardProperty.LGCardPropertyUnmovable;
        }
      }
      return card;
    }
    //
    // Set properties to the list of cards.
    public LGMCardSet cardsPropertyMovable(string cards, bool movable, bool restUnmovable)
    {
      // Nothing is changed when any listed id is missing, because cardsFind then returns null.
      LGMCardSet lstCards = this.cardsFind(cards);
      if (lstCards == null) return null;
      for (int i = 0; i < lstCards.cards().Count; i++)
      {
        LGMCard card = lstCards.cards()[i];
        if (movable) card.m_property &= ~LGCardProperty.LGCardPropertyUnmovable; else
          card.m_property |= LGCardProperty.LGCardPropertyUnmovable;
      }
      if (restUnmovable)
      {
        for (int i = 0; i < m_cards.Count; i++)
        {
          if (m_cards[i].m_gap) continue;
          LGMCard rest = m_cards[i];
          // Cards in the requested list keep the flag just set; all others become unmovable.
          if (lstCards.cardFind(rest.m_id) != null) continue;
          rest.m_property |= LGCardProperty.LGCardPropertyUnmovable;
        }
      }
      return lstCards;
    }
    //
    public void cardsPropertyMovable(bool movable)
    {
      // Applies the same flag change to every non-gap card.
      for (int i = 0; i < m_cards.Count; i++)
      {
        if (m_cards[i].m_gap) continue;
        LGMCard card = m_cards[i];
        if (movable) card.m_property &= ~LGCardProperty.LGCardPropertyUnmovable; else
          card.m_property |= LGCardProperty.LGCardPropertyUnmovable;
      }
    }
    //
    // Add card in collection.
    public override void cardAdd(LGMCard card)
    {
      // Appends at the end. In nullify mode the id is wiped and no sort happens; otherwise
      // sortCards may reorder the whole list.
      m_cards.Add(card);
      if (m_nullify) card.m_id = 0;
      else sortCards();
    }
    //
    // Remove card from collection.
    public override void cardDel(LGMCard card)
    {
      m_cards.Remove(card);
    }
    //
    // Set card for position.
    public override void cardSet(LGMCard card, int pos)
    {
      // Uses the container's gap-padding placement, then wipes the id in nullify mode. No sort
      // follows.
      base.cardSet(card, pos);
      if (m_nullify) card.m_id = 0;
    }
    //
    // Get card from the first position.
    public override LGMCard cardFirst() { return base.cardFirst(); }
    // Get card from the last position.
    public override LGMCard cardLast() { return base.cardLast(); }
    // Get card position.
    public override int cardPos(LGMCard card) { return base.cardPos(card); }

    // Save collection to string.
    public virtual string save()
    {
      // Default persistence is empty; subclasses override save and load.
      return string.Empty;
    }
    // Load collection from string.
    public virtual void load(string data)
    {
    }
  }
}
