/*
 * Gathers cards for one transfer between collections and records, per card id, an optional target
 * position in m_destinations, where -1 means append. cardSet records a position and cardAdd
 * records -1. move runs instantMove for each card, with or without its position, then lets the
 * set's view animate between the two collection views. Finally destroy nulls the lists and the
 * view, so a set serves at most one move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Control;

namespace SELSALIO.Game.Common.Card
{
  public class LGMCardSet: LGMCardContainer
  {
    public LGVCardSet m_view;
    
    protected Dictionary<int, int> m_destinations;

    public LGMCardSet(): base()
    {
      m_destinations = new Dictionary<int, int>();
    }
    //
		public static LGMCardSet set() { return new LGMCardSet(); }
    public static LGMCardSet set(string cards)
    {
      LGMCardSet collection = new LGMCardSet();
      collection.fromString(cards);
      return collection;
    }
    //
    // Add card in collection.
    public override void cardAdd(LGMCard card)
    {
      m_cards.Add(card);
      // Keyed by id, so two cards with the same id share one entry.
      m_destinations[card.m_id] = -1;
    }
    //
    // Remove card from collection.
    public override void cardDel(LGMCard card)
    {
      m_cards.Remove(card);
      m_destinations.Remove(card.m_id);
    }
    //
    // Set card for position.
    public override void cardSet(LGMCard card, int pos)
    {
      base.cardSet(card, pos);
      // Dictionary.Add throws if the id already has an entry, for example after cardAdd of the
      // same card.
      m_destinations.Add(card.m_id, pos);
    }

    public LGMCard cardFind(int cid)
    {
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
      LGMCardSet cardSet = LGMCardSet.set();
      for (int i = 0; i < arrayCards.Length; i++)
      {
        int cardId = arrayCards[i].stringToInt();
        LGMCard card = cardFind(cardId);
        if (card != null) cardSet.cardAdd(card); 
      }
      // Null unless every listed id was found.
      return cardSet.cards().Count == arrayCards.Length ? cardSet : null;
    }

    //
    // Get card position.
    public int position(LGMCard card) 
    {
      // A card with no entry reports its current position in the collection that holds it. A card
      // added with cardAdd returns the stored -1.
      if (!m_destinations.ContainsKey(card.m_id)) return card.location().cardPos(card);
      return m_destinations[card.m_id];
    }
    //
    // Move card list to collection.
    public void move(LGMCardCollection toCollection)
    {
      if (m_cards.Count == 0) return;
      // The source is taken from the first card's location; an empty set does nothing.
      move(m_cards[0].location(), toCollection);
	  }
	  public void move(LGMCardCollection toCollection, float delay)
    {
      if (m_cards.Count == 0) return;
      move(m_cards[0].location(), toCollection, delay);
    }
    //
    // Move card from one collection to another.
		public void move(LGMCardCollection fromCollection, LGMCardCollection toCollection)
    {
      //n Standart move.
      for (int i = 0; i < m_cards.Count; i++)
      {
        LGMCard card = m_cards[i];
        // A card with no entry or with -1 is appended; otherwise it is placed at the stored
        // position.
        if (!m_destinations.ContainsKey(card.m_id) || m_destinations[card.m_id] == -1)
        {
          card.instantMove(fromCollection, toCollection, this);
        }
        else
        {
          // Position.
          int pos_set = m_destinations[card.m_id];
          card.instantMove(fromCollection, toCollection, pos_set, this);
        }
      }
      //n Void move card.
      if (m_view != null)
      {
        // The source view may be null, but toCollection must not be null because its view is read.
        m_view.move((fromCollection != null) ? fromCollection.m_view : null, toCollection.m_view);
      }
      // After this the set's lists are null, so any further call on the set fails.
      destroy();
    }
    //
    // Move card from one collection to another on delay (not instant).
    public void move(LGMCardCollection fromCollection, LGMCardCollection toCollection, float delay)
    {
      // The delay is handed to the source view before any card moves.
      if (fromCollection != null && fromCollection.m_view != null)
        fromCollection.m_view.setDelay(delay);
      //n Standart move.
      for (int i = 0; i < m_cards.Count; i++)
      {
        LGMCard card = m_cards[i];
        if (!m_destinations.ContainsKey(card.m_id) || m_destinations[card.m_id] == -1)
        {
          card.instantMove(fromCollection, toCollection, this);
        }
        else
        {
          // Position.
          int pos_set = m_destinations[card.m_id];
          card.instantMove(fromCollection, toCollection, pos_set, this);
        }
      }
      //n Void move card.
      if (m_view != null)
      {
        m_view.move((fromCollection != null) ? fromCollection.m_view : null, toCollection.m_view, delay);
      }
      destroy();
    }
    //
    // Destroy method.
    public void destroy()
    {
      if (m_view      != null) m_view.m_model = null;
      m_view        = null;
      m_cards       = null;
      m_destinations= null;
    }
  }
}
