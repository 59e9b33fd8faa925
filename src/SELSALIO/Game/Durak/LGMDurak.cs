/*
 * Runs a six-seat card game with a trump suit on the client. Moves arrive through onReceive as
 * Turn, Take and Pass messages and are checked against m_avail, a map from card id to the field
 * slots where that card may go. turnMake, takeMake and passMake apply a move by seat index and
 * then rebuild m_avail through setAvail or setAvailTake. endTurn and endTake refill hands through
 * fillHands and rotate m_current and m_next. Until a ShuffleDeck message or recover data sets
 * m_gameInfo, moves are encoded into m_queue and replayed at the end of onLoadRecoverData. Each
 * accepted change is written out by saveRecoverData, and onGetWinForPlace turns the finishing
 * ranks into a payout.
 */
using UnityEngine;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak.Place;
using SELSALIO.Game.Durak.Convention;

namespace SELSALIO.Game.Durak
{
	public class LGMDurak:LGMGame
	{
		/// <summary>
		/// Set only by beginGame(). While it is false, moves are queued instead of applied, the
		/// recover data carries only the team flag, and hasAvailableMoves reports true.
		/// </summary>
		private bool m_gameInfo = false;
		/// <summary>
		/// Keys are ids of cards that may be played now; each list holds field slots for that card.
		/// Slot 0 opens a round, an odd slot beats the led card just before it, and a value equal
		/// to the field's card count appends a new pair. Every list built here has at least one
		/// entry, which saveRecoverData relies on.
		/// </summary>
		private Dictionary<int, List<int>> m_avail;
		/// <summary>
		/// Flat pairs of seat index and finishing rank. For example, [2,1,4,2] means seat 2
		/// finished first and seat 4 second. A Count of exactly 2 is read as one seat having left
		/// in team play.
		/// </summary>
		private List<int> m_winners = null;
		/// <summary>
		/// Moves received before m_gameInfo is set, stored as ints. A take is stored as seat+1 and
		/// a pass as -(seat+1), both using the zero-based seat. A turn is stored as card*1000 +
		/// place*10 + seat, so card 17 to slot 3 from seat 2 becomes 17032. Decoding needs place
		/// below 100 and seat below 10.
		/// </summary>
		private List<int> m_queue = null;
		/// <summary>
		/// Next finishing rank to hand out; beginGame starts it at 1. Seats that empty their hands
		/// in the same fillHands call share one rank, and m_ctr then grows by their number.
		/// </summary>
		private int m_ctr = 0;
		/// <summary>
		/// Copies taken by surrender and draw and put back by restore.
		/// </summary>
		private int m_ctrBackup = 0;
		private List<int> m_backup;
		/// <summary>
		/// True once the face-up card m_kozyrpiece has been dealt or no deck was left to show.
		/// After that, fillHands deals nothing and the trump view shows the suit instead of the
		/// card.
		/// </summary>
		private bool m_empty;
		/// <summary>
		/// Id of the lowest trump that chose the first leader; turnMake sets it to -1 once any card
		/// is played.
		/// </summary>
		private int m_showstart = 0;
		/// <summary>
		/// 1 while the defending seat is taking the field and the others may still throw in; 0
		/// otherwise. fillHands resets it.
		/// </summary>
		private int m_takes = 0;
		/// <summary>
		/// Id of the card shown on m_trump. Its suit, m_kozyrsuite, is the suit that isInBeat lets
		/// beat any other suit.
		/// </summary>
		private int m_kozyrpiece;
		private LGCardSuit m_kozyrsuite;
		/// <summary>
		/// Cards left to deal. endTurn and endTake count the face-up card while m_empty is false.
		/// </summary>
		private int m_deckcount;
		/// <summary>
		/// Zero-based seat that leads the round (m_current) and seat that must beat (m_next);
		/// current() and next() return them one-based. The two being equal marks the game as over.
		/// </summary>
		private int m_current;
		private int m_next;
		/// <summary>
		/// Set by teamsSet or recover data. In team play, seats of equal index parity are partners:
		/// a defender's partner may not throw in, and the rotation skips a leader's partner.
		/// </summary>
		private bool m_team = false;
		/// <summary>
		/// When false, non-defending seats get no throw-in entries in m_avail; gameTypeSet sets it
		/// true for every type.
		/// </summary>
		private bool m_isPodkidnoy;
		/// <summary>
		/// When true, the defender may also play a card whose rank is on the field into a new pair.
		/// That hands the defence on to the following seat in turnMake's phase 1.
		/// </summary>
		private bool m_isPerevodnoy;
		/// <summary>
		/// Limits counted in pairs; isInAdd compares them with the field's slot count divided by
		/// two. m_maxPiecesInTurn becomes 5 at deal when the convention's m_rules is above 0, and
		/// fillHands sets it back to 6.
		/// </summary>
		private int m_maxPiecesInFirstTurn;
		private int m_maxPiecesInTurn;
		private int m_maxPiecesInThrowin;
		/// <summary>
		/// 0 after a round ends; the next card sets 1, and setAvail then runs with pass enabled so
		/// a transfer is possible. 2 once a card is beaten. beginGame also sets 2, so the first
		/// round of a game offers no transfer. takeMake and passMake refuse phase 0.
		/// </summary>
		private int m_phase = 0;
		/// <summary>
		/// Count and bitmask (bit = seat index) of non-defending seats that passed since the last
		/// card after the opening one; turnMake clears both.
		/// </summary>
		private int m_passes = 0;
		private int m_passedPlayers = 0;
		/// <summary>
		/// Set by pass() for the local seat. While set, hasAvailableMoves reports nothing for a
		/// non-defender; it is cleared when a round ends or a game is dealt.
		/// </summary>
		public bool m_passed = false;
		/// <summary>
		/// When set, onReceive sends Take or Pass for the local seat as soon as hasAvailableMoves
		/// finds no move.
		/// </summary>
		public bool m_autoend;

		public LGMCardDeck m_deck;
		public LGMCardTrash m_trash;
		/// <summary>
		/// Slots come in pairs: an even index holds a led card and the next odd index holds the
		/// card that beat it, or nothing yet.
		/// </summary>
		public LGMCardField m_field;
		public LGMCardTrump m_trump;

		public LGMDurak()
		{
		}

		/// <summary>
		/// Returns the live dictionary, so callers see every later rebuild.
		/// </summary>
		public Dictionary<int, List<int>> getAvail()
		{
			return m_avail;
		}

		/// <summary>
		/// A null place yields seat id 0 with no user. The two other branches build the same place
		/// from the place's id and user. The game back-reference is set before the place is
		/// returned.
		/// </summary>
		public sealed override LGMGamePlace placeNew(LGMPlace place)
		{
			LGMGamePlace m;

			if (place == null) {
				m = new LGMDurakPlace (0, place, null);
			} else if (place.isMyPlace ()) {
				m = new LGMDurakPlace (place.m_id, place, place.m_user);
			} else {
				m = new LGMDurakPlace (place.m_id, place, place.m_user);
			}

			m.m_game = this;
			return m;
		}

		/// <summary>
		/// Creates the deck, trash, field and trump holders once. The cards themselves are dealt
		/// later by beginGame(LGData) or onLoadRecoverData.
		/// </summary>
		protected sealed override bool onCreate ()
		{
			m_queue = new List<int> ();
			LGMDurakConvention convention = m_convention as LGMDurakConvention;
			// The convention's m_deck picks the size: 2 gives 24 cards, 3 gives 52, and any other
			// value gives 36.
			m_deck = LGMCardDeck.deck (convention.m_deck == 2 ? 24 : convention.m_deck == 3 ? 52 : 36);
			m_deck.fill (3);
			m_trash = LGMCardTrash.trash ();
			m_field = LGMCardField.field ();
			// Two rows let the field keep a led card and its beating card as one pair.
			m_field.m_rows = 2;
			m_trump = LGMCardTrump.trump(0);
			m_autoend = true;
			return true;
		}
		
		/// <summary>
		/// Does nothing for seat id 1. For other seats, an empty deck is refilled and the trash
		/// cleared; otherwise one card from the deck moves onto the field.
		/// </summary>
		protected sealed override void onTurnMake (bool make, LGMGamePlace place)
		{
			if (place.m_id == 1) {
				return;
			}

			if (m_deck.cardCount () == 0) {
				m_deck.fill (3);
				m_trash.clean ();
			} else {
				LGMCard card = m_deck.cardUse (4);
				card.move (m_field);
			}
		}

		/// <summary>
		/// Resets the adapter state to 0 and empties all four card holders before the view is
		/// redrawn.
		/// </summary>
		protected sealed override void onGameEnd(LGMGameResult result) {
			(m_adapterHelper as LGADurak).m_state = 0;
			m_field.clean();
			m_trash.clean();
			m_deck.clean();
			m_trump.clean();

			if(m_view != null) {
				m_view.updateView ();
			}
		}

		/// <summary>
		/// Forces m_autoend on, then for join type 1 checks the local seat. If it has not finished
		/// and has no move, it sends Pass when it is not the defender and Take when it is.
		/// </summary>
		public void onOptions()
		{
			m_autoend = true;
			if(m_autoend) {
				if (m_adapterHelper.m_joinType == 1 && !hasAvailableMoves () && placeMy ().m_scoreGame == 0) { 
					if (m_adapterHelper.m_myPlace != next ()) {
						pass2 ();
					}else {
						take (); 
					}
				}
			}
		}

		/// <summary>
		/// Only broadcasts the move; it is applied when the message comes back through onReceive.
		/// The player is sent zero-based.
		/// </summary>
		public void turn(int card, int place)
		{
			LGData data = LGData.lgData ("Turn");
			data.attrAddInt ("card", card);
			data.attrAddInt ("place", place);
			data.attrAddInt ("player", m_adapterHelper.m_myPlace - 1);
			// Even slots below 11 are new pairs. Marking them lets receivers try later even slots
			// if this one is already taken: slot 2 would be retried as 4, 6, 8 and 10.
			if (place < 11 && place % 2 == 0) {
				data.attrAdd ("adding", "yes");
			}
			(m_adapterHelper as LGADurak).gameSendAll (data);
		}

		/// <summary>
		/// Like pass2, this only sends the message and blocks the local button; takeMake runs when
		/// it is received.
		/// </summary>
		public void take ()
		{
			LGData data = LGData.lgData ("Take");
			data.attrAddInt ("player", m_adapterHelper.m_myPlace - 1);
			(m_adapterHelper as LGADurak).gameSendAll (data);
			(placeMy ().m_view as LGVDurakPlaceMy).blockButton ();
		}

		public void pass2()
		{
			LGData data = LGData.lgData ("Pass");
			data.attrAddInt ("player", m_adapterHelper.m_myPlace - 1);
			(m_adapterHelper as LGADurak).gameSendAll (data);
			(placeMy ().m_view as LGVDurakPlaceMy).blockButton ();
		}

		/// <summary>
		/// Also records that the local seat passed by hand, which hasAvailableMoves reads.
		/// </summary>
		public void pass()
		{
			pass2();
			m_passed = true;
		}

		public int current() {
			return m_current + 1;
		}

		public int next() {
			return m_next + 1;
		}

		public int takes()
		{
			return m_takes;
		}

		/// <summary>
		/// getNext falls back to m_current when no other seat with cards is found, so equality
		/// means a single seat remains.
		/// </summary>
		public bool isGameEnd ()
		{
			return m_current == m_next;
		}

		public bool isEmpty()
		{
			return m_empty;
		}

		public void teamsSet (bool team)
		{
			m_team = team;
		}

		/// <summary>
		/// Every type resets the limits to 5, 6 and 6. Type 2 enables the transfer flag, type 3
		/// also raises the throw-in limit to 36, and any other type turns transfers off.
		/// </summary>
		public void gameTypeSet (int type)
		{
			m_isPodkidnoy = true;
			m_maxPiecesInFirstTurn = 5;
			m_maxPiecesInTurn = 6;
			m_maxPiecesInThrowin = 6;
			if (type == 2) {
				m_isPerevodnoy = true;
			}else if (type == 3) {
				m_maxPiecesInThrowin = 36;
				m_isPerevodnoy = true;
			}else {
				m_isPerevodnoy = false;
			}
		}

		/// <summary>
		/// Broadcasts the deck data when shuffleTry produces it; otherwise asks the adapter to
		/// shuffle again.
		/// </summary>
		protected sealed override void onShuffle(LGMError error, string data) {
			LGData shuffleData = m_deck.shuffleTry(data);
			if(shuffleData != null) {
				(m_adapterHelper as LGADurak).gameSendAll (shuffleData);
			}else {
				(m_adapterHelper as LGADurak).doShuffle();
			}
		}

		/// <summary>
		/// Dispatches incoming messages by name. Player attributes are zero-based on the wire and
		/// turned one-based here, because the *Make methods subtract one.
		/// </summary>
		protected sealed override void onReceive(LGMError error, LGData data)
		{
			if (data.name () == "ShuffleDeck") { 
				// State 2 means a deal already happened, so a repeated ShuffleDeck is ignored.
				if ((m_adapterHelper as LGADurak).m_state == 2) {
					return;
				}
				(m_adapterHelper as LGADurak).m_state = 2;
				beginGame (data);
				saveRecoverData ();
			} else if(data.name() == "Turn")
			{
				int card = data.attrInt("card");
				int place = data.attrInt("place");
				int player = data.attrInt("player") + 1;
				
				bool success = turnMake(card, place, player);
				if(success) {
					saveRecoverData ();
				}else if(data.isAttr("adding")) {
					place += 2;
					for( ; place < 11;place += 2) {
						success = turnMake(card, place, player);
						if(success) {
							saveRecoverData();
							break;
						}
					}
				}

				if (placeMy () != null) {
					// The local seat acts on its own when auto end is on or its hand is empty. In
					// team play it also acts when it is the defender's partner, since && binds
					// tighter than ||. With no move left, the defender takes and anyone else
					// passes.
					if (m_autoend || (placeMy () as LGMDurakPlace).m_hand.cardCount () == 0 || 
					    (m_convention as LGMDurakConvention).m_team && m_adapterHelper.m_myPlace%2 == next()%2 && m_adapterHelper.m_myPlace != next()) {
						if (!hasAvailableMoves () && placeMy ().m_scoreGame == 0) {
							if (next () == m_adapterHelper.m_myPlace) {
								take ();
							} else {
								pass2 ();
							}
						}
					}
				}
			}else if(data.name() == "Take") {
				int player = data.attrInt("player") + 1;
				bool success = takeMake(player);
				// takeStart runs only when the take was accepted.
				if(success) {
					(m_view as LGVDurak).takeStart();
					saveRecoverData ();
				}
				// After a take, the defender no longer acts, so only a pass is sent for a seat
				// without moves.
				if (placeMy () != null) {
					if (m_autoend || (placeMy () as LGMDurakPlace).m_hand.cardCount () == 0 || 
					    (m_convention as LGMDurakConvention).m_team && m_adapterHelper.m_myPlace%2 == next()%2 && m_adapterHelper.m_myPlace != next()) {
						if (!hasAvailableMoves () && placeMy ().m_scoreGame == 0) { 
							pass2 ();
						}
					}
				}
			}else if(data.name() == "Pass") {
				int player = data.attrInt("player") + 1;
				bool success = passMake (player);
				// State 5 is set before saveRecoverData, so the saved data already shows the game
				// ended; the end message follows the save.
				if (success && isGameEnd ()) {
					(m_adapterHelper as LGADurak).m_state = 5;
				}

				saveRecoverData ();

				if (success && isGameEnd ()) {
					(m_adapterHelper as LGADurak).gameSendGameEnd();
				}
			}
		}

		/// <summary>
		/// Wraps the adapter state and the game fields. From state 2 on, it adds one node per
		/// seated user with the user id, the seat id and whether the seat has finished (Miss
		/// state).
		/// </summary>
		public void saveRecoverData() {
			LGData data = LGData.lgData ("RecoverData");
			data.attrAddInt ("state", (m_adapterHelper as LGADurak).m_state);
			data = saveRecoverData (data);
			if ((m_adapterHelper as LGADurak).m_state > 1) {
				foreach (LGMGamePlace place in m_places) {
					if (place.m_user != null) {
						LGData playerData = LGData.lgData ("player");
						playerData.attrAddInt ("id", place.m_user.m_id);
						playerData.attrAddInt ("place", place.m_id);
						playerData.attrAddInt ("misser", place.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss ? 1 : 0);
						data.nodeAdd (playerData);
					}
				}
			}
			(m_adapterHelper as LGADurak).gameSaveRecoverData (data);
		}

		/// <summary>
		/// Writes the team flag always and the rest only after a deal. Lists use keys c0, c1 and so
		/// on in order. Table slots with no card are written as 0. m_avail alternates keys:
		/// {17:[1,3]} becomes c0=17 and c1="1,3". m_maxPiecesInTurn is stored under throwin.
		/// </summary>
		public LGData saveRecoverData(LGData d) {
			d.attrAdd ("team", m_team ? "1" : "0");
			if(!m_gameInfo) {
				return d;
			}
			d.attrAddInt ("phase", m_phase);
			d.attrAddInt ("passes", m_passes);
			d.attrAddInt ("throwin", m_maxPiecesInTurn);
			d.attrAddInt ("passedPlayers", m_passedPlayers);
			d.attrAddInt ("takes", m_takes);
			d.attrAddInt ("empty", m_empty ? 1 : 0);
			d.attrAddInt ("ctr", m_ctr);
			d.attrAddInt ("showstart", m_showstart);

			LGData deckNode = new LGData ("deck");
			for(int i = 0; i < m_deck.cardCount(); i++) {
				deckNode.attrAddInt("c" + i, m_deck.cardAt (i).m_id);
			}
			d.nodeAdd (deckNode);
			
			LGData winnerNode = new LGData ("winners");
			for(int i = 0; i < m_winners.Count; i++) {
				winnerNode.attrAddInt ("w" + i, m_winners [i]);
			}
			d.nodeAdd(winnerNode);
			
			LGData gameInfoNode = new LGData ("gameInfo");
			gameInfoNode.attrAddInt ("current", m_current);
			gameInfoNode.attrAddInt ("next", m_next);

			// Hands are written for each of the six seats that exist, as user0 to user5.
			for(int i = 0; i < 6; i++) {
				if(placeAt(i) != null) {
					LGData userNode = new LGData("user" + i);
					for(int j = 0; j < ((placeAt(i) as LGMDurakPlace).m_hand.cardCount()); j++) {
						userNode.attrAddInt ("c" + j, (placeAt(i) as LGMDurakPlace).m_hand.cardAt(j).m_id);
					}
					gameInfoNode.nodeAdd (userNode);
				}
			}

			LGData tableNode = new LGData ("table");
			for(int i = 0; i < m_field.cardCount(); i++) {
				tableNode.attrAddInt ("c" + i, m_field.cardAt(i) == null ? 0 : m_field.cardAt(i).m_id);
			}
			gameInfoNode.nodeAdd (tableNode);

			LGData deckInfoNode = new LGData ("deckInfo");
			deckInfoNode.attrAddInt ("kozyr", m_kozyrpiece);
			deckInfoNode.attrAddInt ("length", m_deckcount);
			gameInfoNode.nodeAdd (deckInfoNode);

			LGData availNode = new LGData ("avail");
			int ctr = 0;
			foreach(int card in m_avail.Keys) {
				List<int> value = m_avail [card];
				availNode.attrAddInt ("c" + ctr, card);
				ctr++;
				string valueString = value [0].ToString ();
				for(int i = 1; i < value.Count; i++) {
					valueString += "," + value [i];
				}
				availNode.attrAdd ("c" + ctr, valueString);
				ctr++;
			}
			gameInfoNode.nodeAdd (availNode);

			d.nodeAdd(gameInfoNode);

			return d;
		}

		/// <summary>
		/// Needs a RecoverData node with gameInfo, otherwise it logs and returns unchanged.
		/// beginGame() resets the holders and sets m_gameInfo before any field is read. Data
		/// without ctr stops after the team flag.
		/// </summary>
		protected sealed override void onLoadRecoverData(LGMError error, LGData data, bool immediate) {
			logMsg ("LGMDurak apply actual recover data");

			if (data == null || data.node("RecoverData") == null || data.node("RecoverData").node("gameInfo") == null) {
				logMsg ("LGMDurak fail recover data 1" + (data == null ? "null" : data.toString()));
				return;
			}

			data = data.node ("RecoverData");

			beginGame ();
			
			m_team = data.attrInt ("team") == 0 ? false : true;
			if(!data.isAttr("ctr")) {
				logMsg ("LGMDurak fail recover data 2" + data.toString());
				return;
			}

			m_phase = data.attrInt ("phase");
			m_passes = data.attrInt ("passes");
			if(data.isAttr("throwin")) {
				m_maxPiecesInTurn = data.attrInt ("throwin");
			}
			m_passedPlayers = data.attrInt ("passedPlayers");
			m_takes = data.attrInt ("takes");
			m_ctr = data.attrInt ("ctr");
			m_empty = data.attrInt ("empty") == 0 ? false : true;
			m_showstart = data.attrInt ("showstart");
			
			LGData gameInfoNode = data.node ("gameInfo");
			m_current = gameInfoNode.attrInt ("current");
			m_next = gameInfoNode.attrInt ("next");
			// The deck is emptied and rebuilt card by card in saved order, so cardLast matches the
			// saved deck.
			m_deck.fill (0);
			for(int i = 0; data.node("deck").isAttr("c" + i); i++) {
				LGMCard card = LGMCard.card(data.node("deck").attrInt("c" + i));
				card.move(m_deck);
			}
			
			LGData tableNode = data.node ("gameInfo").node ("table");
			for(int i = 0; tableNode.isAttr("c" + i); i++) {
				// A saved 0 becomes a gap, which keeps pair positions intact.
				LGMCard card = tableNode.attrInt("c" + i) == 0 ? LGMCard.gap() : LGMCard.card(tableNode.attrInt("c" + i));
				card.move(m_field, i);
			}
			logMsg("FIELD SET" + m_field.cardCount());

			m_kozyrpiece = gameInfoNode.node ("deckInfo").attrInt ("kozyr");
			m_kozyrsuite = LGMCard.card (m_kozyrpiece).m_suit;
			// Here the count is the deck's cards alone, without the face-up card.
			m_deckcount = m_deck.cardCount ();
			m_trump.m_id = m_kozyrpiece;
			if(m_trump.m_view != null) {
				(m_trump.m_view as LGVCardTrump).m_showCard = !m_empty;
				(m_trump.m_view as LGVCardTrump).m_showSuit = m_empty;
				(m_trump.m_view as LGVCardTrump).update ();
			}
			
			m_avail.Clear();
			LGData availNode = gameInfoNode.node ("avail");
			// Pairs are read two keys at a time, the reverse of the c-key layout written by
			// saveRecoverData.
			for(int i = 0; availNode.isAttr("c" + i); i += 2) {
				int card = availNode.attrInt("c" + i);
				string[] valueString = availNode.attrStr ("c" + (i + 1)).Split (',');
				List<int> value = new List<int> ();
				for(int j = 0; j < valueString.Length; j++) {
					value.Add (LGCommon.stringToInt (valueString [j]));
				}
				m_avail.Add(card, value);
			}
			
			// Each pair restores the seat's rank into m_scoreGame, and occupied seats are put in
			// Miss state.
			for(int i = 0; data.node("winners").isAttr("w" + i); i+=2) {
				m_winners.Add (data.node ("winners").attrInt ("w" + i));
				m_winners.Add (data.node ("winners").attrInt ("w" + (i + 1)));
				placeAt (data.node ("winners").attrInt ("w" + i)).m_scoreGame = data.node ("winners").attrInt ("w" + (i + 1));
				if(placeAt (data.node ("winners").attrInt ("w" + i)).isOccupy()) {
					placeAt (data.node ("winners").attrInt ("w" + i)).m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss;
				}
			}

			// Replays queued moves in arrival order. A negative value is a pass, a value of 1000
			// or more is a turn, and anything else is a take. For example, 17032 becomes card 17,
			// slot 3 and seat 2+1.
			while (m_queue.Count > 0) {
				if(m_queue[0] < 0) {
					passMake(-m_queue[0]);
				} else if(m_queue[0] >= 1000) {
					turnMake(m_queue[0] / 1000, (m_queue[0] % 1000) / 10, m_queue[0] % 10 + 1);
				} else {
					takeMake(m_queue[0]);
				}
				m_queue.RemoveAt (0);
			}
			// After recovery, the local seat passes straight away if it has not finished and has
			// no move.
			if (placeMy () != null && !hasAvailableMoves () && placeMy ().m_scoreGame == 0) {
				pass2 ();
			}
		}

		/// <summary>
		/// An unfinished seat gets 0. In team play, the highest index still unfinished is taken as
		/// the losing seat. With none left, the seat gets the bet; a seat of the same parity as the
		/// loser gets 0, and any other seat gets twice the bet.
		/// </summary>
		protected override int onGetWinForPlace (LGMGamePlace place)
		{
			if (place.m_scoreGame == 0) {
				return 0;
			}
			int winners = 0;
			int ctr;
			int placeCount = m_convention.m_placeCount;
			int bet = m_convention.m_bet;
			if (m_team) {
				winners = -1;
				for(ctr = 0; ctr < placeCount; ctr++) {
					if(placeAt(ctr).m_scoreGame == 0) {
						winners = ctr;
					}
				}
				if(winners == -1) {
					return bet;
				}
				if(winners%2 == (place.m_id - 1)%2) {
					return 0;
				}
				return bet*2;
			}else {
				// Counts seats sharing this seat's rank, the seat itself included.
				for(ctr = 0; ctr < placeCount; ctr++) {
					if(placeAt(ctr).m_scoreGame == place.m_scoreGame) {
						winners++;
					}
				}
			}
			// The key is seats + rank*10 + sharers*100. With 4 seats, rank 1 held alone gives 114,
			// so 0.6*4*bet (240 for a bet of 100). Two seats sharing rank 1 give 214, so 180 each.
			// Casts truncate, and unlisted keys fall through to 0.
			switch(placeCount + place.m_scoreGame*10 + winners*100) {
			case 112:
				return placeCount*bet;
			case 212:
				return (int) (placeCount*bet*0.5);
			case 113:
				return (int) (placeCount*bet*0.8);
			case 123:
				return (int) (placeCount*bet*0.2);
			case 213:
				return (int) (placeCount*bet*0.5);
			case 223:
				return (int) (placeCount*bet*0.1);
			case 313:
				return placeCount*bet/3;
			case 114:
				return (int) (placeCount*bet*0.6);
			case 214:
				return (int) (placeCount*bet*0.45);
			case 314:
				return placeCount*bet/3;
			case 414:
				return (int) (placeCount*bet*0.25);
			case 124:
				return (int) (placeCount*bet*0.3);
			case 224:
				return (int) (placeCount*bet*0.2);
			case 324:
				return (int) (placeCount*bet*0.4/3);
			case 134:
				return (int) (placeCount*bet*0.1);
			case 234:
				return (int) (placeCount*bet*0.05);
			case 115:
				return (int) (placeCount*bet*0.5);
			case 215:
				return (int) (placeCount*bet*0.4);
			case 315:
				return (int) (placeCount*bet*0.95/3);
			case 415:
				return (int) (placeCount*bet*0.25);
			case 515:
				return (int) (placeCount*bet*0.2);
			case 125:
				return (int) (placeCount*bet*0.3);
			case 225:
				return (int) (placeCount*bet*0.225);
			case 325:
				return (int) (placeCount*bet*0.5/3);
			case 425:
				return (int) (placeCount*bet*0.125);
			case 135:
				return (int) (placeCount*bet*0.15);
			case 235:
				return (int) (placeCount*bet*0.1);
			case 335:
				return (int) (placeCount*bet*0.2/3);
			case 145:
				return (int) (placeCount*bet*0.05);
			case 245:
				return (int) (placeCount*bet*0.025);
			case 116:
				return (int) (placeCount*bet*0.4);
			case 216:
				return (int) (placeCount*bet*0.35);
			case 316:
				return (int) (placeCount*bet*0.85/3);
			case 416:
				return (int) (placeCount*bet*0.2375);
			case 516:
				return (int) (placeCount*bet*0.2);
			case 616:
				return placeCount*bet/6;
			case 126:
				return (int) (placeCount*bet*0.3);
			case 226:
				return (int) (placeCount*bet*0.225);
			case 326:
				return (int) (placeCount*bet*0.55/3);
			case 426:
				return (int) (placeCount*bet*0.15);
			case 526:
				return (int) (placeCount*bet*0.12);
			case 136:
				return (int) (placeCount*bet*0.15);
			case 236:
				return (int) (placeCount*bet*0.125);
			case 336:
				return (int) (placeCount*bet*0.1);
			case 436:
				return (int) (placeCount*bet*0.075);
			case 146:
				return (int) (placeCount*bet*0.1);
			case 246:
				return (int) (placeCount*bet*0.075);
			case 346:
				return (int) (placeCount*bet*0.05);
			case 156:
				return (int) (placeCount*bet*0.05);
			case 256:
				return (int) (placeCount*bet*0.025);
			default:
				break;
			}
			return 0;
		}
		
		/// <summary>
		/// Resets the shared state before a deal or a recovery. Callers must fill the deck, field
		/// and seats afterwards; m_gameInfo is set here so that moves stop being queued.
		/// </summary>
		private void beginGame()
		{
			m_ctr = 1;
			m_avail = new Dictionary<int, List<int>>();
			m_winners = new List<int>();
			m_deck.cleanImmediate ();
			m_trash.clean ();
			m_field.cleanImmediate ();
			m_gameInfo = true;
		}

		/// <summary>
		/// Deals from the received deck: six cards per seated place from the deck's end, into
		/// temporary hands indexed by seat.
		/// </summary>
		private bool beginGame(LGData data)
		{
			beginGame ();
			
			//Set Deck
			m_deck.fillFromNode (data);

			//Set Hands
			int ctr;
			int jtr;
			LGMCard b = null;
			LGMCardHand[] hands = new LGMCardHand[6];
			for(ctr = 0; ctr < 6; ctr++) {
				hands[ctr] = new LGMCardHand();
				if (placeAt (ctr) == null) {
					continue;
				}
				for(jtr = 0; jtr < 6; jtr++) {
					b = m_deck.cardAt(m_deck.cardCount() -1);
					b.move(hands[ctr]);
				}
			}

			//Set Kozyr
			if (m_deck.cardCount () > 0) {
				m_kozyrpiece = m_deck.cardLast ().m_id;
				m_deck.cards ().Remove (m_deck.cardLast ());
				m_empty = false;
				m_trump.m_id = m_kozyrpiece;
				if(m_trump.m_view != null) {
					(m_trump.m_view as LGVCardTrump).m_showCard = true;
					(m_trump.m_view as LGVCardTrump).m_showSuit = false;
					(m_trump.m_view as LGVCardTrump).update ();
				}
			} else {
				m_kozyrpiece = b.m_id;
				m_empty = true;
				m_trump.m_id = m_kozyrpiece;
				(m_trump.m_view as LGVCardTrump).m_showCard = false;
				(m_trump.m_view as LGVCardTrump).m_showSuit = true;
				(m_trump.m_view as LGVCardTrump).update ();
			}
			m_kozyrsuite = LGMCard.card (m_kozyrpiece).m_suit;

			//Set Players Hands And Find First Turn
			for(ctr = 0; ctr < 6; ctr++) {
				LGMDurakPlace place = placeAt(ctr) as LGMDurakPlace;
				if(place != null) {
					place.m_hand.m_trump = (int)m_kozyrsuite;
					LGMCardSet cards = hands[ctr].cardsUse();
					cards.move (place.m_hand);
				}
			}

			// minValue starts at (trump suit index + 1) * piecesInSuit and drops to each smaller
			// trump id found, so the seat holding the lowest trump leads. For example, from a
			// start of 18, trumps 12 at seat 3 and 10 at seat 1 pick seat 1. With no trump dealt,
			// seat 0 leads.
			int minValue = ((int)m_kozyrsuite + 1) * LGMCard.piecesInSuit;
			m_deckcount = m_deck.cardCount();
			m_current = 0;
			for(ctr = 0; ctr < 6; ctr++) {
				if (placeAt (ctr) == null) {
					continue;
				}
				for(jtr = 0; jtr < 6; jtr++) {
					LGMCard card = (placeAt(ctr) as LGMDurakPlace).m_hand.cardAt(jtr);
					if(card.m_id <= minValue && card.m_suit == m_kozyrsuite) {
						minValue = card.m_id;
						m_current = ctr;
					}
				}
			}
			// getNext starts from the leader and picks the next seat that holds cards as defender.
			m_next = m_current;
			m_showstart = minValue;
			getNext ();

			//Set Available
			m_avail.Clear ();
			// Any of the leader's six cards may open at slot 0.
			for(jtr = 0; jtr < 6; jtr++) {
				b = (placeAt (m_current) as LGMDurakPlace).m_hand.cardAt(jtr);
				
				List<int> values = new List<int>();
				values.Add(0);
				m_avail.Add(b.m_id, values);
			}
			
			m_phase = 2;
			
			if ((m_convention as LGMDurakConvention).m_rules > 0) {
				m_maxPiecesInTurn = 5;
			}
			m_passed = false;
			m_passes = 0;
			m_passedPlayers = 0;
			m_takes = 0;
			
			// All seats turn white; the leader is Active and green, the defender Shine and yellow.
			// Timers run only for Active seats.
			foreach (LGMGamePlace pl in m_places) {
				pl.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
				pl.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
			}
			
			LGMGamePlace place2 = placeAt(m_current);
			place2.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
			place2.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
			
			place2 = placeAt(m_next);
			place2.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine;
			place2.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow;
			foreach(LGMGamePlace pl in m_places) {
				if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive) {
					(m_adapterHelper as LGADurak).gameStartTimerForPlace(pl.m_place);
				}else {
					(m_adapterHelper as LGADurak).gameStopTimerForPlace(pl.m_place);
				}
				pl.m_view.update();
			}

			(m_view as LGVDurak).updateDurak ();

			return true;
		}

		/// <summary>
		/// Refills hands to six, starting at the leader and going round the table. The defender is
		/// skipped in the loop and served last. Cards come from the deck's end and are collected in
		/// a set so each seat's share moves at once.
		/// </summary>
		private void fillHands()
		{
			m_maxPiecesInTurn = 6;
			m_takes = 0;
			int ctr = 0;
			int jtr;
			int fillCount;
			for(; ctr < 6; ctr++) {
				if (placeAt ((ctr + m_current) % 6) == null || (ctr + m_current) % 6 == m_next) {
					continue;
				}
				fillCount = 6 - (placeAt ((ctr + m_current) % 6) as LGMDurakPlace).m_hand.cardCount();
				LGMCardSet cards = LGMCardSet.set();
				for(jtr = 0; jtr < fillCount; jtr++) {
					if (m_empty) {
						break;
					}
					// When the deck runs dry mid-share, the face-up card is put into the deck and
					// dealt as that seat's last card. For example, with 2 cards left and 4 needed,
					// the seat gets both plus the face-up card, and later seats get none.
					if (m_deck.cardCount () - jtr == 0) {
						m_empty = true;
						LGMCard card = LGMCard.card (m_kozyrpiece);
						card.move (m_deck);
						card = m_deck.cardLast ();
						cards.cardAdd (card);
						break;
					}
					LGMCard anotherCard = m_deck.cardAt (m_deck.cardCount () - 1 - jtr);
					cards.cardAdd (anotherCard);
				}
				if (cards.cardCount () > 0) {
					cards.move (((placeAt ((ctr + m_current) % 6) as LGMDurakPlace).m_hand), 1000);
				}
			}

			fillCount = 6 - (placeAt (m_next) as LGMDurakPlace).m_hand.cardCount();
			LGMCardSet nextSet = LGMCardSet.set();
			for(jtr = 0; jtr < fillCount; jtr++) {
				if (m_empty) {
					break;
				}
				if (m_deck.cardCount () - jtr == 0) {
					m_empty = true;
					LGMCard card = LGMCard.card (m_kozyrpiece);
					card.move (m_deck);
					card = m_deck.cardLast ();
					nextSet.cardAdd (card);
					break;
				}
				LGMCard anotherCard = m_deck.cardAt (m_deck.cardCount () - 1 - jtr);
				nextSet.cardAdd (anotherCard);
			}
			if (nextSet.cardCount () > 0) {
				nextSet.move (((placeAt (m_next) as LGMDurakPlace).m_hand), 1000);
			}

			jtr = 0;
			// Seats left with no cards and no rank all get the current m_ctr. If m_ctr is 1 and
			// seats 2 and 4 empty together, both get rank 1 and m_ctr becomes 3. The local seat
			// also reports that it has finished.
			for(ctr = 0; ctr < 6; ctr++) {
				if (placeAt (ctr) != null && (placeAt (ctr) as LGMDurakPlace).m_hand.cardCount () == 0 && placeAt (ctr).m_scoreGame == 0) {
					m_winners.Add (ctr);
					m_winners.Add (m_ctr);
					placeAt (ctr).m_scoreGame = m_ctr; 
					if(placeAt(ctr) == placeMy()) {
						(m_adapterHelper as LGADurak).gameSendMiss(ctr + 1);
					}
					jtr++;
				}
			}
			m_ctr += jtr;
			if(m_trump.m_view != null) {
				(m_trump.m_view as LGVCardTrump).m_showCard = !m_empty;
				(m_trump.m_view as LGVCardTrump).m_showSuit = m_empty;
				(m_trump.m_view as LGVCardTrump).update();
			}
		}

		/// <summary>
		/// Expects a one-based seat. Before a deal the take is queued; otherwise only the defender
		/// may take, and not in phase 0. It clears the pass votes and sets m_takes. setAvailTake
		/// then leaves only throw-ins.
		/// </summary>
		private bool takeMake(int place)
		{
			place--;
			
			if (!m_gameInfo) {
				m_queue.Add(place + 1);
				logMsg("Fail - Not ready for playing");
				return false;
			}
			if (m_phase == 0) {
				logMsg("Fail - Inappropriate situation to take");
				return false;
			}
			if (place != m_next) {
				logMsg("Fail - This player can not take cards");
				return false;
			}
			
			logMsg("Take");
			
			m_passed = false;
			m_passes = 0;
			m_passedPlayers = 0;
			m_takes = 1;
			
			setAvailTake();
			//Visualize
			foreach(LGMGamePlace pl in m_places) {
				if(m_team && (pl.m_id-1)%2 == m_next%2) {
					continue;
				}
				if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss) {
					continue;
				}
				pl.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
				pl.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
			}
			
			LGMGamePlace nextPlace = placeAt(m_next);
			nextPlace.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine;
			nextPlace.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed;
			foreach(LGMGamePlace pl in m_places) {
				if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive) {
					(m_adapterHelper as LGADurak).gameStartTimerForPlace(pl.m_place);
				}else {
					(m_adapterHelper as LGADurak).gameStopTimerForPlace(pl.m_place);
				}
				pl.m_view.update();
			}
			(m_view as LGVDurak).updateDurak ();
			return true;
		}

		/// <summary>
		/// Expects a one-based seat. It records one vote per unfinished, non-defending seat and
		/// returns true only when the last vote ends the round.
		/// </summary>
		private bool passMake(int place)
		{
			place--;

			if (!m_gameInfo) {
				m_queue.Add(-place - 1);
				logMsg("Fail - Not ready for playing");
				return false;
			}
			if (m_phase == 0) {
				logMsg("Fail - Not a game situation");
				return false;
			}
			if (m_next == place || placeAt (place).m_scoreGame != 0) {
				logMsg("Fail - This player can not vote for pass");
				return false;
			}
			if (((1 << place) & m_passedPlayers) != 0 ) {
				logMsg("Fail - This player already voted for pass");
				return false;
			}
			
			logMsg("Pass");
			bool filled = true;
			int ctr;
			int passedCount = 0;
			// filled is true when no beating slot is empty, that is, every led card is beaten.
			for(ctr = 0; ctr < m_field.cardCount(); ctr++) {
				if(m_field.cardAt(ctr) == null) {
					filled = false;
				}
			}
			// While led cards remain unbeaten and nobody is taking, a pass is refused without
			// being recorded.
			if(!filled && m_takes == 0) {
				return false;
			}

			LGMGamePlace passedPlace = placeAt (place);

			passedPlace.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
			passedPlace.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
			passedPlace.m_view.update();

			m_passes++;
			// The & 31 keeps the shift inside an int's 32 bits.
			m_passedPlayers += (1 << (place&31));
			// Votes needed are the seats that are present, occupied, unfinished and not defending.
			for(ctr = 0; ctr < 6; ctr++) {
				if(placeAt(ctr) != null && placeAt(ctr).isOccupy() && placeAt(ctr).m_scoreGame == 0 && ctr != m_next) {
					passedCount++;
				}
			}
			// filled is checked first, so a take whose field has every led card beaten ends
			// through endTurn.
			if(m_passes == passedCount && filled) {
				logMsg("End Turn");
				endTurn();
				return true;
			}if(m_passes == passedCount && m_takes != 0) {
				logMsg("End Take");
				endTake();
				return true;
			}

			return false;
		}

		/// <summary>
		/// The defender collects every field card, then hands are refilled. m_deckcount counts the
		/// face-up card while it is undealt. m_avail then offers all of the new leader's cards for
		/// slot 0, and seats are relit.
		/// </summary>
		private void endTake()
		{
			(m_view as LGVDurak).takeFinish ();

			int ctr;
			LGMCardSet trans = LGMCardSet.set();
			for(ctr = 0; ctr < m_field.cardCount(); ctr++) {
				if(m_field.cardAt(ctr) != null) {
					trans.cardAdd(m_field.cardAt(ctr));
				}
			}
			trans.move (((placeAt (m_next) as LGMDurakPlace).m_hand), 1000);
			fillHands();
			m_deckcount = m_deck.cardCount() + (m_empty == true ? 0 : 1);
			m_phase = 0;
			m_passed = false;
			// The first rotation starts from the taker, so the next seat with cards becomes the
			// leader. The team branch applies in four-seat team play with one finished seat two
			// places after m_next and m_current right after m_next; it moves on two more seats.
			if(m_team && m_winners.Count == 2 && m_current == (m_next+1)%4 && placeAt((m_next+2)%4).m_scoreGame != 0) {
				m_current = m_next;
				getNextWithTeammates (true);
				m_next = (m_next+2)%4;
			}else {
				m_current = m_next;
				getNextWithTeammates (false);
			}
			// The second rotation picks the defender after the new leader, skipping a partner of
			// the leader in team play.
			if(m_team && m_winners.Count == 2 && m_current == (m_next+1)%4 && placeAt((m_next+2)%4).m_scoreGame != 0) {
				m_current = m_next;
				getNextWithTeammates (true);
				m_next = (m_next+2)%4;
			}else {
				m_current = m_next;
				getNextWithTeammates(true);
			}

			m_avail.Clear ();
			for(ctr = 0; ctr < (placeAt (m_current) as LGMDurakPlace).m_hand.cardCount(); ctr++) {
				List<int> values = new List<int>();
				int card = (placeAt (m_current) as LGMDurakPlace).m_hand.cardAt(ctr).m_id;
				values.Add(0);
				m_avail.Add(card, values);
			}

			foreach(LGMGamePlace pl in m_places) {
				if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss) {
					continue;
				}
				pl.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
				pl.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
			}
			LGMGamePlace next = placeAt (m_current);
			next.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
			next.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
			next = placeAt (m_next);
			next.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine;
			next.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow;
			foreach(LGMGamePlace pl in m_places) {
				if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive) {
					(m_adapterHelper as LGADurak).gameStartTimerForPlace(pl.m_place);
				}else {
					(m_adapterHelper as LGADurak).gameStopTimerForPlace(pl.m_place);
				}
				pl.m_view.update();
			}
			(m_view as LGVDurak).updateDurak ();
		}

		/// <summary>
		/// Beaten cards go to the trash, then hands are refilled and the roles rotate.
		/// </summary>
		private void endTurn()
		{
			LGMCardSet setFromField = m_field.cardsUse ();
			setFromField.move (m_trash, 1000);
			
			fillHands();
			m_deckcount = m_deck.cardCount() + (m_empty == true ? 0 : 1);
			m_phase = 0;
			m_passed = false;
			// The rotation starts from the leader, so the first seat after it that still has cards
			// leads next. A defender left without cards after fillHands is skipped this way. The
			// second rotation then picks the new defender.
			if(m_team && m_winners.Count == 2 && m_current == (m_next+1)%4 && placeAt((m_current+2)%4).m_scoreGame != 0) {
				m_next = m_current;
				getNextWithTeammates (false);
				m_next = (m_next+2)%4;
			}else {
				m_next = m_current;
				getNextWithTeammates(false);
			}
			if(m_team && m_winners.Count == 2 && m_current == (m_next+1)%4 && placeAt((m_next+2)%4).m_scoreGame != 0) {
				m_current = m_next;
				getNextWithTeammates (true);
				m_next = (m_next+2)%4;
			}else {
				m_current = m_next;
				getNextWithTeammates(true);
			}
			
			m_avail.Clear ();
			for(int ctr = 0; ctr < (placeAt(m_current) as LGMDurakPlace).m_hand.cardCount(); ctr++) {
				List<int> values = new List<int>();
				int card = (placeAt(m_current) as LGMDurakPlace).m_hand.cardAt(ctr).m_id;
				values.Add(0);
				m_avail.Add(card, values);
			}
			
			foreach(LGMGamePlace pl in m_places) {
				if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss) {
					continue;
				}
				pl.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
				pl.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
			}
			LGMGamePlace next = placeAt (m_current);
			next.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
			next.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
			next = placeAt (m_next);
			next.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine;
			next.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow;
			foreach(LGMGamePlace pl in m_places) {
				if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive) {
					(m_adapterHelper as LGADurak).gameStartTimerForPlace(pl.m_place);
				}else {
					(m_adapterHelper as LGADurak).gameStopTimerForPlace(pl.m_place);
				}
				pl.m_view.update();
			}

			(m_view as LGVDurak).updateDurak ();
		}

		/// <summary>
		/// Expects a one-based player and rejects, in order: a card not in the hand, a card not in
		/// m_avail, a slot not listed for it, a slot beyond the field, and an occupied slot. A slot
		/// equal to the field's count appends a new pair; a smaller one fills an existing slot.
		/// </summary>
		private bool turnMake(int card, int place, int player)
		{
			player--;
			
			if(!m_gameInfo) {
				m_queue.Add(card*1000 + place*10 + player);
				logMsg("Fail - Not ready for playing");
				return false;
			}
			
			if((placeAt(player) as LGMDurakPlace).m_hand.cardFind(card) == null) {
				logMsg("Fail - Player doesn't have this card");
				return false;
			}
			if(!m_avail.ContainsKey(card)) {
				logMsg("Fail - Unable to turn with this card" + m_avail.Keys.Count);
				return false;
			}
			
			List<int> placesForCard = m_avail[card];
			if(!placesForCard.Contains(place)) {
				logMsg("Fail - Unable to turn with this card to this place");
				return false;
			}
			if(m_field.cardCount() < place) {
				logMsg("EPIC Fail - Desynchronization!!");
				return false;
			}
			if(m_field.cardCount() != place && m_field.cardAt(place) != null) {
				logMsg("Fail - Unable to place a card to this position");
				return false;
			}
			
			logMsg("Turn");
			m_showstart = -1;
			LGMCard cardToField = (placeAt(player) as LGMDurakPlace).m_hand.cardUse(card);
			if(m_field.cardCount() == place) {
				cardToField.move(m_field);
			}else {
				cardToField.move(m_field, place);
			}
			
			if(m_takes == 1) {
				(m_view as LGVDurak).takeAdd(cardToField.m_view);
			}

			// Phase 0 opens a round into phase 1. In phase 1, a card that went to a new pair (so
			// the field ends at place + 2) from the defender with transfers enabled moves both
			// roles on. The same kind of card from another seat keeps phase 1. A beat moves to
			// phase 2.
			switch(m_phase) {
			case 0:
				m_phase = 1;
				setAvail(card, place, true);
				break;
			case 1:
				m_passes = 0;
				m_passedPlayers = 0;
				if(m_isPerevodnoy && player == m_next && m_field.cardCount() == place + 2) {
					if(m_team && m_winners.Count == 2 && m_current == (m_next+1)%4 && placeAt((m_next+2)%4).m_scoreGame != 0) {
						m_current = m_next;
						getNextWithTeammates (true);
						m_next = (m_next+2)%4;
					}else {
						m_current = m_next;
						getNextWithTeammates(true);
					}
					setAvail(card, place, true);
				}else if(player != m_next && m_field.cardCount() == place + 2) {
					setAvail(card, place, true);
				}else {
					m_phase = 2;
					setAvail(card, place, false);
				}
				break;
			case 2:
				m_passes = 0;
				m_passedPlayers = 0;
				setAvail(card, place, false);
				break;
			default:
				break;
			}
			(m_view as LGVDurak).updateDurak();
			// m_gameInfo is always true by here, so an applied move returns true.
			return m_gameInfo;
		}

		/// <summary>
		/// Rebuilds m_avail after a card. The defender, unless taking, gets its beating slots from
		/// isInBeat. When pass is set and isInMove allows it, the defender also gets the append
		/// slot as a transfer. Other seats get the append slot for cards isInAdd accepts, except
		/// the defender's partners in team play.
		/// </summary>
		private void setAvail(int card, int place, bool pass)
		{
			m_avail.Clear();
			for(int ctr = 0; ctr < 6; ctr++) {
				if (placeAt (ctr) == null || !placeAt (ctr).isOccupy()) {
					continue;
				}
				if(ctr == m_next) {
					if (m_takes > 0) {
						continue;
					}
					for(int jtr = 0; jtr < (placeAt(ctr) as LGMDurakPlace).m_hand.cardCount(); jtr++) {
						int anotherCard = (placeAt(ctr) as LGMDurakPlace).m_hand.cardAt(jtr).m_id;
						List<int> values = isInBeat((placeAt(ctr) as LGMDurakPlace).m_hand.cardAt(jtr));
						if(values != null) {
							if(pass && m_isPerevodnoy && isInMove((placeAt(ctr) as LGMDurakPlace).m_hand.cardAt(jtr))) {
								values.Add(m_field.cardCount());
							}
							m_avail.Add(anotherCard, values);
						}else if(pass && m_isPerevodnoy && isInMove((placeAt(ctr) as LGMDurakPlace).m_hand.cardAt(jtr))) {
							values = new List<int>();
							values.Add(m_field.cardCount());
							m_avail.Add(anotherCard, values);
						}
					}
				}else {
					for(int jtr = 0; jtr < (placeAt(ctr) as LGMDurakPlace).m_hand.cardCount(); jtr++) {
						if(!m_isPodkidnoy) {
							break;
						}
						if(isInAdd((placeAt(ctr) as LGMDurakPlace).m_hand.cardAt(jtr))) {
							if (m_team && m_next%2 == ctr%2) {
								continue;
							}
							int anotherCard = (placeAt(ctr) as LGMDurakPlace).m_hand.cardAt(jtr).m_id;
							List<int> values = new List<int>();
							values.Add(m_field.cardCount());
							m_avail.Add(anotherCard, values);
						}
					}
				}
			}
			// While taking, lights are left alone; only finished seats and timers are updated
			// below.
			if (m_takes > 0) {
			}else if(pass) {
				foreach(LGMGamePlace pl in m_places) {
					if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss) {
						continue;
					}
					pl.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
					pl.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
				}
				LGMGamePlace nextPlace = placeAt(m_next);

				if(m_takes == 1) {
					nextPlace.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine;
					nextPlace.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed;
				} else {
					nextPlace.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
					nextPlace.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow;
				}
			}else if(m_field.cardCount() == place + 2) {
				foreach(LGMGamePlace pl in m_places) {
					if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss) {
						continue;
					}
					pl.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
					pl.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
				}
				LGMGamePlace nextPlace = placeAt(m_next);
				if(m_takes == 1) {
					nextPlace.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine;
					nextPlace.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed;
				} else {
					nextPlace.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
					nextPlace.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow;
				}
			}else {
				// After a beat, if any led card is still unbeaten the method returns here, before
				// the Miss marking and timer updates. Once all are beaten, the throw-in seats
				// become Active.
				for(int ctr = 0; ctr < m_field.cardCount(); ctr++) {
					if(m_field.cardAt(ctr) == null) {
						return;
					}
				}
				m_passed = false;
				foreach(LGMGamePlace pl in m_places) {
					if(m_team && (pl.m_id-1)%2 == m_next%2) {
						continue;
					}
					if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss) {
						continue;
					}
					pl.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
					pl.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
				}
				LGMGamePlace next = placeAt(m_next);
				next.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine;
				next.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow;
			}
			
			// Any seat with a rank is forced to Miss, overriding the lights set above.
			foreach(LGMGamePlace pl in m_places) {
				if(pl.m_scoreGame > 0) {
					pl.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss;
					pl.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
				}
			}
			foreach(LGMGamePlace pl in m_places) {
				if(pl.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive) {
					(m_adapterHelper as LGADurak).gameStartTimerForPlace(pl.m_place);
				}else {
					(m_adapterHelper as LGADurak).gameStopTimerForPlace(pl.m_place);
				}
				pl.m_view.update();
			}
		}

		/// <summary>
		/// Used while taking: the defender gets nothing and the other seats get only throw-ins at
		/// the append slot. Seat lights are not touched.
		/// </summary>
		public void setAvailTake()
		{
			m_avail.Clear();
			for(int ctr = 0; ctr < 6; ctr++) {
				if (placeAt (ctr) == null || !placeAt (ctr).isOccupy()) {
					continue;
				}
				if(ctr == m_next) {
					continue;
				}
				for(int jtr = 0; jtr < (placeAt(ctr) as LGMDurakPlace).m_hand.cardCount(); jtr++) {
					if(!m_isPodkidnoy) {
						break;
					}
					if(isInAdd((placeAt(ctr) as LGMDurakPlace).m_hand.cardAt(jtr))) {
						if (m_team && m_next%2 == ctr%2) {
							continue;
						}
						int anotherCard = (placeAt(ctr) as LGMDurakPlace).m_hand.cardAt(jtr).m_id;
						List<int> values = new List<int>();
						values.Add(m_field.cardCount());
						m_avail.Add(anotherCard, values);
					}
				}
			}
		}
		
		/// <summary>
		/// Limits the field to twice the pair limit. When not taking this is m_maxPiecesInTurn: 6
		/// gives 12 slots. When taking it is m_maxPiecesInTurn if that equals the first-turn limit,
		/// else m_maxPiecesInThrowin, so type 3 allows 72 slots.
		/// </summary>
		private bool isInAdd(LGMCard card)
		{
			if(m_field.cardCount() == m_maxPiecesInTurn*2 && m_takes == 0) {
				return false;
			}
			if(m_field.cardCount() == (m_maxPiecesInTurn == m_maxPiecesInFirstTurn ? m_maxPiecesInTurn : m_maxPiecesInThrowin)*2 && m_takes == 1) {
				return false;
			}
			int gaps = 0;
			
			int ctr;
			for(ctr = 0; ctr < m_field.cardCount(); ctr++) {
				if(m_field.cardAt(ctr) == null) {
					gaps++;
				}
			}
			
			// Unbeaten led cards must stay fewer than the defender's cards. While taking, this is
			// skipped only when the two limits differ.
			if(m_takes == 0 || m_maxPiecesInThrowin == m_maxPiecesInTurn) {
				if((placeAt(m_next) as LGMDurakPlace).m_hand.cardCount() <= gaps) {
					return false;
				}
			}
			
			// A throw-in must match the value of some card already on the field.
			for(ctr = 0; ctr < m_field.cardCount(); ctr++) {
				if(m_field.cardAt(ctr) == null) {
				}else if(m_field.cardAt(ctr).m_value == card.m_value) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For each led card whose beating slot is empty, checks the rule: a non-trump is beaten by
		/// a higher card of its suit or by any trump, and a trump only by a higher trump. Returns
		/// the odd slots or null. For example, a non-trump 7 at 0 and a trump 9 at 2 give a trump 8
		/// [1] and a trump 10 [1,3].
		/// </summary>
		private List<int> isInBeat(LGMCard card)
		{
			List<int> results = new List<int>();
			for(int ctr = 0; ctr < m_field.cardCount(); ctr += 2) {
				if(m_field.cardAt(ctr + 1) != null) {
					continue;
				}
				LGMCard cardAtField = m_field.cardAt(ctr);
				if(cardAtField.m_suit != m_kozyrsuite) {
					if(!((cardAtField.m_value < card.m_value && card.m_suit == cardAtField.m_suit) || card.m_suit == m_kozyrsuite)) {
						continue;
					}
				}else {
					if(!(cardAtField.m_value < card.m_value && card.m_suit == m_kozyrsuite)) {
						continue;
					}
				}
				results.Add(ctr + 1);
			}
			return (results.Count > 0 ? results : null);
		}

		/// <summary>
		/// Works out who would defend after a transfer by rotating m_current and m_next, then puts
		/// both back on every return path. It refuses when the rotation lands on the same seat or
		/// when the field's slots already reach twice that seat's hand. Otherwise any field card of
		/// equal value allows it.
		/// </summary>
		public bool isInMove(LGMCard card)
		{
			int myLastNext = m_next;
			int myLastCurrent = m_current;
			if(m_team && m_winners.Count == 2 && m_current == (m_next+1)%4 && placeAt((m_next+2)%4).m_scoreGame != 0) {
				m_current = m_next;
				getNextWithTeammates (true);
				m_next = (m_next+2)%4;
			}else {
				m_current = m_next;
				getNextWithTeammates(true);
			}
			if(m_next == myLastNext || (m_field.cardCount() >= ((placeAt(m_next) as LGMDurakPlace).m_hand.cardCount())*2)) {
				m_next = myLastNext;
				m_current = myLastCurrent;
				return false;
			}
			m_next = myLastNext;
			m_current = myLastCurrent;
			for(int ctr = 0; ctr < m_field.cardCount(); ctr++) {
				if(m_field.cardAt(ctr) != null && m_field.cardAt(ctr).m_value == card.m_value) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Steps one seat round six and then skips seats that are missing, unoccupied or without
		/// cards. Eight tries cover the ring; with no hit, m_next falls back to m_current.
		/// </summary>
		private void getNext()
		{
			if(m_next == 5) {
				m_next = 0;
			}else {
				m_next += 1;
			}
			int jtr = 0;
			for(; jtr < 8; jtr++)
				if(placeAt(m_next) == null|| !placeAt(m_next).isOccupy() || (placeAt(m_next) as LGMDurakPlace).m_hand.cardCount() == 0) {
					m_next++;
					if(m_next == 6) {
						m_next = 0;
					}
				} else {
					break;
				}
			if(jtr == 8) {
				m_next = m_current;
				return;
			}
		}

		/// <summary>
		/// In team play with one seat finished, it walks a four-seat ring and jumps two seats past
		/// one that cannot play. Otherwise it uses getNext. When teammates is set and the result
		/// shares parity with m_current, it moves on round four seats to the next seat holding
		/// cards.
		/// </summary>
		private void getNextWithTeammates(bool teammates)
		{
			if(m_team && m_winners.Count == 2) {
				if(m_next == 3) {
					m_next = 0;
				}else {
					m_next++;
				}
				if(placeAt(m_next) == null || !placeAt(m_next).isOccupy() || (placeAt(m_next) as LGMDurakPlace).m_hand.cardCount() == 0) {
					m_next = (m_next + 2)%4;
				}
				return;
			}
			getNext ();
			if (!m_team || !teammates || m_current%2 != m_next%2) {
				return;
			}
			if (m_next == 3) {
				m_next = 0;
			} else {
				m_next += 1;
			}
			while (placeAt (m_next) == null || !placeAt (m_next).isOccupy() || (placeAt(m_next) as LGMDurakPlace).m_hand.cardCount () == 0) {
				m_next++;
				if (m_next == 4) {
					m_next = 0;
				}
			}
		}

		/// <summary>
		/// Expects a one-based seat. It saves m_winners and m_ctr for restore, then gives every
		/// unfinished seat except the given one the same rank. For example, with m_ctr 2 and seats
		/// 0 and 3 left, it adds (0,2) and (3,2) and m_ctr becomes 4. A pair already recorded for
		/// the given seat is removed. m_scoreGame is not changed.
		/// </summary>
		private void surrender(int place)
		{
			m_ctrBackup = m_ctr;
			m_backup = new List<int> ();
			for (int ctr = 0; ctr < m_winners.Count; ctr++) {
				m_backup.Add (m_winners [ctr]);
			}
			int a = 0;
			for (int ctr = 0; ctr < 6; ctr++) {
				if (placeAt (ctr) == null || ctr == place - 1 || placeAt (ctr).m_scoreGame != 0) {
					continue;
				}
				m_winners.Add (ctr);
				m_winners.Add (m_ctr);
				a++;
			}
			if (a > 0) {
				m_ctr += a;
			}
			if (placeAt (place - 1).m_scoreGame > 0) {
				List<int> newers = new List<int> ();
				for (int ctr = 0; ctr < m_winners.Count; ctr += 2) {
					if (m_winners [ctr] == place - 1) {
						continue;
					}
					newers.Add (m_winners [ctr]);
					newers.Add (m_winners [ctr + 1]);
				}
				m_winners = newers;
			}
		}

		/// <summary>
		/// Like surrender, but every unfinished seat shares the next rank.
		/// </summary>
		private void draw()
		{
			m_ctrBackup = m_ctr;
			m_backup = new List<int> ();
			for (int ctr = 0; ctr < m_winners.Count; ctr++) {
				m_backup.Add (m_winners [ctr]);
			}
			int a = 0;
			for (int ctr = 0; ctr < 6; ctr++) {
				if (placeAt (ctr) == null || placeAt (ctr).m_scoreGame != 0) {
					continue;
				}
				m_winners.Add (ctr);
				m_winners.Add (m_ctr);
				a++;
			}
			if (a > 0) {
				m_ctr += a;
			}
		}

		/// <summary>
		/// Needs a prior surrender or draw, since m_backup is only created there.
		/// </summary>
		private void restore()
		{
			m_winners = new List<int>();
			for(int ctr = 0; ctr < m_backup.Count; ctr++) {
				m_winners.Add(m_backup[ctr]);
			}
			m_ctr = m_ctrBackup;
		}

		/// <summary>
		/// Checks whether the defender can beat every unbeaten led card, each with a different
		/// card. Led cards are bubble-sorted with LGMCardHand.compare, using weights built from the
		/// trump's suit order, and their slots move with them. Slots are then matched from the end
		/// of the sorted list, taking the first unused hand card whose m_avail list holds that
		/// slot. With nothing unbeaten it returns true.
		/// </summary>
		private bool checkBeat()
		{
			int[] suitOrder = new int[4]{0, 0, 0, 0};
			int[] weights = new int[4]{0, 0, 0, 0};
			
			switch(m_kozyrsuite) {
			case LGCardSuit.LGCardSuitSpades:
				suitOrder = new int[4]{3, 2, 4, 1};
				break;
			case LGCardSuit.LGCardSuitDiamonds:
				suitOrder = new int[4]{2, 4, 1, 3};
				break;
			case LGCardSuit.LGCardSuitClubs:
				suitOrder = new int[4]{4, 1, 3, 2};
				break;
			case LGCardSuit.LGCardSuitHearts:
				suitOrder = new int[4]{1, 3, 2, 4};
				break;
			}
			// weights[suit - 1] becomes that suit's position in suitOrder.
			for(int ctr = 0; ctr < 4; ctr++) {
				weights[suitOrder[ctr] - 1] = ctr;
			}
			List<LGMCard> beaten = new List<LGMCard>();
			List<int> fieldIndex = new List<int>();
			for(int ctr = 1; ctr < m_field.cardCount(); ctr += 2) {
				if(m_field.cardAt(ctr) != null) {
					continue;
				}
				beaten.Add(m_field.cardAt(ctr - 1));
				fieldIndex.Add(ctr);
			}
			if(beaten.Count == 0) {
				return true;
			}
			bool cont;
			do {
				cont = false;
				for(int ctr = 0; ctr < beaten.Count - 1; ctr++) {
					if(LGMCardHand.compare(beaten[ctr], beaten[ctr + 1], weights, (int)m_kozyrsuite)) {
						LGMCard oldCard = beaten[ctr];
						beaten.RemoveAt(ctr);
						beaten.Insert(ctr + 1, oldCard);
						int oldIndex = fieldIndex[ctr];
						fieldIndex.RemoveAt(ctr);
						fieldIndex.Insert(ctr + 1, oldIndex);
						cont = true;
					}
				}
			}while(cont);
			// The hand is copied so a matched card can be removed and not used twice; if two slots
			// both rely on one card, the second fails.
			List<LGMCard> cards = new List<LGMCard> ((placeAt (m_next) as LGMDurakPlace).m_hand.cards());
			for(int ctr = beaten.Count - 1; ctr > -1; ctr--) {
				int currentindex = fieldIndex[ctr];
				bool consistof = false;
				for(int jtr = 0; jtr < cards.Count; jtr++) {
					LGMCard anotherCard = cards[jtr];
					if(!m_avail.ContainsKey(anotherCard.m_id)) {
						continue;
					}
					if(m_avail[anotherCard.m_id].Contains(currentindex)) {
						consistof = true;
						cards.Remove(anotherCard);
						break;
					}
				}
				if(!consistof) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Checks the local seat, which is one-based. The defender has a move while taking, with a
		/// card allowed at the append slot, or when checkBeat succeeds. Any other seat has none
		/// after passing or while taking without a playable card. Otherwise it has a move when it
		/// holds a listed card or while some led card is still unbeaten.
		/// </summary>
		public bool hasAvailableMoves ()
		{
			int myIndex = m_adapterHelper.m_myPlace;
			if (!m_gameInfo) {
				return true;
			}
			if (m_next == myIndex - 1) {
				if(m_takes == 1) {
					return true;
				}
				foreach(int card in m_avail.Keys) {
					if((placeAt (myIndex - 1) as LGMDurakPlace).m_hand.cardFind (card) != null && m_avail [card].Contains (m_field.cardCount ())) {
						return true;
					}
				}
				return checkBeat ();
			} else {
				if(m_passed) {
					return false;
				}
				foreach(int card in m_avail.Keys) {
					if((placeAt (myIndex - 1) as LGMDurakPlace).m_hand.cardFind (card) != null) {
						return true;
					}
				}
				if(m_takes == 1) {
					return false;
				}
				bool filled = true;
				for(int ctr = 0; ctr < m_field.cardCount(); ctr++) {
					if(m_field.cardAt(ctr) == null) {
						filled = false;
					}
				}
				if(filled) {
					return false;
				}
				return true;
			}
		}
	}
}
