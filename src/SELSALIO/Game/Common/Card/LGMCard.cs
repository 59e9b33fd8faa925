/*
 * Models a playing card whose id determines its suit and value, and moves it between card
 * collections while forwarding the change to the card's view. Each move records the destination as
 * the card's location, removes it from the source, adds or places it in the destination, then
 * animates the view from source to destination. Shared static strings hold the configured suit and
 * value orderings, and the short move overloads use the stored location as the source.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SELSALIO.Game.Common.Card
{
public class LGMCard : LGMActiveObject
{
	private int _m_id;
	public LGCardSuit m_suit;
	public LGCardValue m_value;
	public LGCardProperty m_property;
	public object m_context;
	public LGVCard m_view;
	public bool m_gap;
  /// <summary>
  /// Set only by the move methods; a card never moved has no location, and moves from it skip
  /// removal.
  /// </summary>
  private LGMCardCollection m_location;
  private static string g_suitsOrder;
	private static string g_valuesOrder;
	public static int piecesInSuit = 13;


	public LGMCard()
	{
	}

	public static LGMCard card()
	{
		return card(0);
	}
  
	public static LGMCard gap()
	{
		// A gap has id 0, so its suit and value are 0.
		return new LGMCard{ m_id = 0, m_gap = true };
	}

	public static LGMCard card(int cid)
	{
		return new LGMCard{ m_id = cid, };
	}

	public static List<LGMCard> cards(string str)
	{
		List<LGMCard> cards = new List<LGMCard>();
		// Each comma-separated token becomes one card; "1,14" yields the ace of suit 1 and the two
		// of suit 2.
		string[] aStr = str.Split(new char[]{','});
		foreach (string sStr in aStr)
		{
		  LGMCard card = LGMCard.card(SELSALIO.Common.LGCommon.stringToInt(sStr));
		  cards.Add(card);
		}
		return cards;
	}

	public static string valuesOrder()
	{
		return g_valuesOrder;
	}

	public static string suitsOrder()
	{
		return g_suitsOrder;
	}

	public static void setValuesOrder(string order)
	{
    // Face letters in either case are replaced by their numeric values and the result is rejoined
    // with commas, so "2,J,A" is stored as "2,11,14".
    string[] aOrder = order.Split(new char[]{','});
    g_valuesOrder = string.Empty;
    for (int i = 0; i < aOrder.Length; i++) 
    {
      string value = aOrder[i];
      if(value == "J" || value == "j") { aOrder[i] = "11"; }
      if(value == "Q" || value == "q") { aOrder[i] = "12"; }
      if(value == "K" || value == "k") { aOrder[i] = "13"; }
      if(value == "A" || value == "a") { aOrder[i] = "14"; }
		  g_valuesOrder += aOrder[i];
		  // No comma follows the last element.
		  if(i < aOrder.Length - 1) 
		  { 
		      g_valuesOrder += ","; 
		      
		  }
    }
	}

	public static void setSuitsOrder(string order)
	{
		g_suitsOrder = order;
	}

	public int m_id
	{
		get { return _m_id; }
		set
		{
			_m_id = value;
			// Ids run from 1 within 13-card suits: id 1 gives suit 1 value 2, id 13 gives suit 1
			// value 14, id 14 gives suit 2 value 2; id 0 leaves both as 0.
			m_suit = (LGCardSuit)(_m_id != 0 ? ((_m_id - 1) / piecesInSuit + 1) : 0);
			m_value = (LGCardValue)(_m_id != 0 ? ((_m_id - 1) % piecesInSuit + 2) : 0);
			// The view's disclosed flag is set exactly when the id is 0.
			if(m_view != null) { m_view.disclosed = (_m_id == 0); }
		}
	}

  public void clean()
  {
      if(m_view != null) { m_view.clear(); }
  }

	public LGMCardCollection location()
	{
		return m_location;
	}

	public bool isMovable()
	{
		// A card counts as movable unless its property bits include the unmovable flag.
		return (m_property & LGCardProperty.LGCardPropertyUnmovable) == 0;
	}

	public void move(LGMCardCollection fromCollection, LGMCardCollection toCollection)
	{
		// The location is recorded before the collections are touched.
		m_location = toCollection;
		if (fromCollection != null) 
		{ 
		    if (fromCollection.m_view != null)
		    {
		        // With no delay given, the source view's delay is reset to 0 before the card
		        // leaves it.
		        fromCollection.m_view.setDelay(0);
		    }
		    fromCollection.cardDel(this); 
		}
		toCollection.cardAdd(this);
		if(m_view != null) 
		{ 
		    // The card's view animates to the slot the destination reports for the card after it
		    // was added.
		    m_view.move(fromCollection != null ? fromCollection.m_view : null, 
		        toCollection.m_view, toCollection.cardPos(this)); 
		}
	}

	public void move(LGMCardCollection fromCollection, LGMCardCollection toCollection, int position)
	{
		m_location = toCollection;
		if (fromCollection != null) 
		{ 
		    if (fromCollection.m_view != null)
		    {
		        fromCollection.m_view.setDelay(0);
		    }
		    fromCollection.cardDel(this); 
		}
		// Places the card at the given index instead of appending it.
		toCollection.cardSet(this, position);
		if(m_view != null) { m_view.move(fromCollection != null ? fromCollection.m_view : null, toCollection.m_view, position); }
	}

	public void move(LGMCardCollection fromCollection, LGMCardCollection toCollection, float delay)
	{
		m_location = toCollection;
		if (fromCollection != null) 
		{ 
		    if (fromCollection.m_view != null)
		    {
		        // The same delay is passed to the source view and to the card's own move.
		        fromCollection.m_view.setDelay(delay);
		    }
		    fromCollection.cardDel(this); 
		}
		toCollection.cardAdd(this);
		if(m_view != null) 
		{ 
		    m_view.move(fromCollection != null ? fromCollection.m_view : null,
		        toCollection.m_view, toCollection.cardPos(this), delay); 
		    
		}
	}

	public void move(LGMCardCollection fromCollection, LGMCardCollection toCollection, int position, float delay)
	{
		m_location = toCollection;
		if (fromCollection != null) 
		{ 
		    if (fromCollection.m_view != null)
		    {
		        fromCollection.m_view.setDelay(delay);
		    }
		    fromCollection.cardDel(this); 
		}
		toCollection.cardSet(this, position);
		if(m_view != null) { m_view.move(fromCollection != null ? fromCollection.m_view : null, toCollection.m_view, position, delay); }
	}
  
  /// <summary>
  /// Changes the collections without animating the card; it only creates a zero-delay view for the
  /// set when the set has none and the card's view has an owner.
  /// </summary>
  public void instantMove(LGMCardCollection fromCollection, LGMCardCollection toCollection, LGMCardSet set)
  {
		m_location = toCollection;
    if (fromCollection != null) { fromCollection.cardDel(this); }
    toCollection.cardAdd(this);
    if (set.m_view == null && m_view != null && m_view.m_owner != null)
    {
        set.m_view = new LGVCardSet();
        set.m_view.m_delay = 0;
        set.m_view.m_model = set;
    }
  }

  public void instantMove(LGMCardCollection fromCollection, LGMCardCollection toCollection, int position, LGMCardSet set)
  {
		m_location = toCollection;
    if (fromCollection != null) { fromCollection.cardDel(this); }
    toCollection.cardSet(this, position);
    if (set.m_view == null && m_view != null && m_view.m_owner != null)
    {
        set.m_view = new LGVCardSet();
        set.m_view.m_delay = 0;
        set.m_view.m_model = set;
    }
  }
  
	/// <summary>
	/// These overloads take the stored location as the source; for a card never moved that is null,
	/// so nothing is removed first.
	/// </summary>
	public void move(LGMCardCollection toCollection)
	{
		move(m_location, toCollection);
	}

	public void move(LGMCardCollection toCollection, int position)
	{
		move(m_location, toCollection, position);
	}

	public void move(LGMCardCollection toCollection, float delay)
	{
		move(m_location, toCollection, delay);
	}

	public void move(LGMCardCollection toCollection, int position, float delay)
	{
		move(m_location, toCollection, position, delay);
	}
}
}
