/*
 * Models one game table as an ordered list of seat objects built from a context's table, and
 * passes lifecycle and gameplay events through it. Most public event methods follow the same
 * order: update every seat or the one seat concerned, call a protected virtual on… hook for
 * subclasses, then forward to the view if one is attached. The enterAs… methods run create, then
 * context, then per-seat entry. The leaveAs… methods notify seats, the hook and the view, then
 * call destroy. Seat ids are 1-based list positions, and placeOrder renumbers seats to keep that
 * true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Messages;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Player;
using SELSALIO.Models;
using SELSALIO.Structures;
using UnityEngine;

namespace SELSALIO.Game.Common
{
	public class LGMGame : LGMActiveObject
	{
		/// <summary>
		/// Shared by all instances and pre-incremented in the constructor, so the first game built
		/// in the process gets guid 1, the next 2, and so on.
		/// </summary>
		public static int		g_gameGuid		= 0;
		/// <summary>
		/// Makes the delayed-clear event key unique per instance, so one game clearing or
		/// rescheduling never cancels another game's pending clear.
		/// </summary>
		private int				m_guid			= 0;

		/// <summary>
		/// Must be set before gameId, isGameRun, isRoundRun, canEnter or a placeOrder with a
		/// non-null order is called, since those dereference it without a null check.
		/// </summary>
		public LGGameBase		m_adapterHelper = null;
		/// <summary>
		/// Optional: every forward to the view is guarded by a null check, so the model runs
		/// headless when this stays null.
		/// </summary>
		public LGVGame 			m_view			= null;
		/// <summary>
		/// Read without a null check by enterAsWaiter and canEnter, so it must be assigned before
		/// either runs.
		/// </summary>
		public LGMGameConvention	m_convention	= null;
		/// <summary>
		/// Holds LGMGamePlace objects; placeById assumes the seat with id N sits at index N-1.
		/// </summary>
		public ArrayList 		m_places 		= new ArrayList();

		public LGMGame() : base()
		{
			m_guid = ++g_gameGuid;
		}

		public int gameId() => m_adapterHelper.gameId();
		
		/// <summary>
		/// Counts only seats whose m_user is set, e.g. four seats with two occupied returns 2.
		/// </summary>
		public int userCount() {
			int count = 0;
			
			// foreach casts each element to LGMGamePlace, so a non-seat object in the list would
			// throw InvalidCastException.
			foreach (LGMGamePlace place in m_places) {
				if (place.m_user != null) {
					count += 1;
				}
			}
			
			return count;
		}

		/// <summary>
		/// A null place still yields a seat, with id 0 and no user. Otherwise the seat is an
		/// LGMGamePlaceMy when the place reports isMyPlace. Every result gets a back-reference to
		/// this game.
		/// </summary>
		public virtual LGMGamePlace placeNew( LGMPlace place ) {
			LGMGamePlace result;
			if (place == null) {
				result = new LGMGamePlace(0, place, null);
			}
			else {
				result = place.isMyPlace() ? new LGMGamePlaceMy(place.m_id, place, place.m_user) : new LGMGamePlace(place.m_id, place, place.m_user);
			}
			result.m_game = this;
			return result;
		}
		
		public int placeCount() => m_places.Count;
		
		/// <summary>
		/// pid is 1-based: pid 3 reads index 2. A pid outside 1..Count throws from the ArrayList
		/// indexer instead of returning null.
		/// </summary>
		public LGMGamePlace placeById( int pid ) => m_places[pid - 1] as LGMGamePlace;
		
		/// <summary>
		/// Linear scan over occupied seats; logs and returns null when no seat holds that user id.
		/// </summary>
		public LGMGamePlace placeByUserId( int uid )
		{
			foreach (LGMGamePlace place in m_places)
			{
				if (place.m_user != null && place.m_user.m_id == uid)
				{
					return place;
				}
			}
			logMsg("Player with ID " + uid + " NOT FOUND!!!");
			return null;
		}

		public void printPlacesAndUserIds() {
			logMsg("Places at the table now are:");
			foreach (LGMGamePlace place in m_places) {
				if (place.m_user != null) {
					logMsg("Place with id = " + place.m_id + " is occupied by user = " + place.m_user.m_id + " and his score is " + place.m_scoreGame);
				} else {
					logMsg("Place with id = " + place.m_id + " is empty and his score is " + place.m_scoreGame);
				}
			}
		}
		/// <summary>
		/// Index is 0-based, unlike placeById; an index at or past Count returns null instead of
		/// throwing.
		/// </summary>
		public LGMGamePlace placeAt( int i )
		{
			if (i >= m_places.Count)
				return null;
			return m_places[i] as LGMGamePlace;
		}
		
		/// <summary>
		/// Returns the first seat that reports isMyPlace, or null when none does.
		/// </summary>
		public LGMGamePlace placeMy()
		{
			foreach (LGMGamePlace place in m_places) {
				if (place.isMyPlace()) {
					return place;
				}
			}
			return null;
		}
		
		/// <summary>
		/// The bool returned by onCreate is discarded.
		/// </summary>
		public void create()
		{
			onCreate();
		}
		
		protected override bool onCreate() => true;

		/// <summary>
		/// Seats are destroyed and the list emptied before onDestroy, so the subclass hook sees no
		/// seats. Then the view is torn down, and all event subscriptions registered by this object
		/// are dropped from the application manager.
		/// </summary>
		public void destroy()
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.destroy();
			}
			m_places.Clear();
			onDestroy();
			if (m_view != null)
			{
				m_view.destroy();
			}
			LGApplication.app().manager().eventUnsignAll(this);
		}
		
		protected override void onDestroy() {}
		
		/// <summary>
		/// Cancels any pending delayed clear for this game, then runs onClear at once, so a
		/// scheduled clear cannot fire a second time afterwards.
		/// </summary>
		public void clear()
		{
			String key = "LGMGame" + m_guid + "::clear:delay";
			eventUnsign(key, onClearSchedule);
			eventUnschedule(key);
			onClear();
		}
		
		/// <summary>
		/// Delay is in seconds, converted to milliseconds (1.5 becomes 1500). The old handler and
		/// schedule are removed first, so repeated calls restart the wait instead of stacking
		/// several clears.
		/// </summary>
		public void clear(float delay)
		{
			String key = "LGMGame" + m_guid + "::clear:delay";
			eventUnsign(key, onClearSchedule);
			eventUnschedule(key);
			eventSign(key, onClearSchedule);
			eventSchedule(key, 1, 1, (long)(delay * 1000), this);
		}
		/// <summary>
		/// Goes through clear(), which also unsigns this handler and unschedules the key before
		/// onClear runs.
		/// </summary>
		protected virtual void onClearSchedule( LGEvent e )
		{
			clear();
		}
		protected virtual void onClear() {}
		
		/// <summary>
		/// Appends one seat per table place, in table order, to the current list. Every seat is
		/// added before any seat's create runs, then the subclass hook and the view receive the
		/// context.
		/// </summary>
		public void context( LGMGameContext context )
		{
			for (int j = 0; j < context.m_table.m_places.Count; j++)
			{
				LGMPlace place = context.m_table.place(j);
				LGMGamePlace gamePlace = placeNew(place);
				m_places.Add(gamePlace);
			}
			foreach (LGMGamePlace place in m_places)
			{
				place.create();
			}

			onContext(context);
			if (m_view != null)
			{
				m_view.context(context);
			}
		}

		protected virtual void onContext( LGMGameContext context ) {}
		
		/// <summary>
		/// Order matters: create, then context builds the seats, then each seat enters, then the
		/// hook and the view.
		/// </summary>
		public void enterAsCreator( LGMGameContext c )
		{
			create();
			context(c);
			foreach (LGMGamePlace place in m_places)
			{
				place.enterAsCreator();
			}
			onEnterAsCreator(c);
			if (m_view != null)
			{
				m_view.enterAsCreator();
			}
		}
		protected virtual void onEnterAsCreator( LGMGameContext c ) {}
		/// <summary>
		/// Ends with destroy, so the seats are gone afterwards and the object needs a new enter
		/// call with a context to be used again.
		/// </summary>
		public void leaveAsCreator()
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.leaveAsCreator();
			}
			onLeaveAsCreator();
			if (m_view != null)
			{
				m_view.leaveAsCreator();
			}
			destroy();
		}
		
		protected virtual void onLeaveAsCreator() {}
		
		/// <summary>
		/// After each seat's own enterAsWaiter, a passing balance check marks every empty seat as
		/// EmptyJoin, overriding whatever state the seat set for itself.
		/// </summary>
		public void enterAsWaiter( LGMGameContext c )
		{
			create();
			context(c);
			foreach (LGMGamePlace place in m_places)
			{
				place.enterAsWaiter();
			}
			if (m_convention.checkBalance())
			{
				foreach (LGMGamePlace place in m_places)
				{
					if (place.m_user == null)
					{
						place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
					}
				}
			}
			onEnterAsWaiter(c);
			if (m_view != null)
			{
				m_view.enterAsWaiter();
			}
		}
		protected virtual void onEnterAsWaiter( LGMGameContext c ) {}
		/// <summary>
		/// Same teardown order as leaveAsCreator, ending in destroy.
		/// </summary>
		public void leaveAsWaiter()
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.leaveAsWaiter();
			}
			onLeaveAsWaiter();
			if (m_view != null)
			{
				m_view.leaveAsWaiter();
			}
			destroy();
		}
		
		protected virtual void onLeaveAsWaiter() {}
		
		public void enterAsPlayer( LGMGameContext c ) {
			create();
			context(c);
			foreach (LGMGamePlace place in m_places)
			{
				place.enterAsPlayer();
			}
			onEnterAsPlayer(c);
			if (m_view != null)
			{
				m_view.enterAsPlayer();
			}
		}
		
		protected virtual void onEnterAsPlayer( LGMGameContext c ) {}
		
		/// <summary>
		/// Same teardown order as leaveAsCreator, ending in destroy.
		/// </summary>
		public void leaveAsPlayer()
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.leaveAsPlayer();
			}
			onLeaveAsPlayer();
			if (m_view != null)
			{
				m_view.leaveAsPlayer();
			}
			destroy();
		}
		
		protected virtual void onLeaveAsPlayer() {}
		
		public void enterAsWatcher( LGMGameContext c )
		{
			create();
			context(c);
			foreach (LGMGamePlace place in m_places)
			{
				place.enterAsWatcher();
			}
			onEnterAsWatcher(c);
			if (m_view != null)
			{
				m_view.enterAsWatcher();
			}
		}
		
		protected virtual void onEnterAsWatcher( LGMGameContext c ) {}
		/// <summary>
		/// Same teardown order as leaveAsCreator, ending in destroy.
		/// </summary>
		public void leaveAsWatcher()
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.leaveAsWatcher();
			}
			onLeaveAsWatcher();
			if (m_view != null)
			{
				m_view.leaveAsWatcher();
			}
			destroy();
		}
		
		protected virtual void onLeaveAsWatcher() {}
		
		/// <summary>
		/// No seat is touched for waiters; only the hook and the view hear about them.
		/// </summary>
		public void waiterEnter( LGMGameUser user )
		{
			onWaiterEnter(user);
			if (m_view != null)
			{
				m_view.waiterEnter(user);
			}
		}
		protected virtual void onWaiterEnter( LGMGameUser user ) {}
		public void waiterLeave( LGMGameUser user )
		{
			onWaiterLeave(user);
			if (m_view != null)
			{
				m_view.waiterLeave(user);
			}
		}
		
		protected virtual void onWaiterLeave( LGMGameUser user ) {}
		
		/// <summary>
		/// The seat records the user first, so the hook and the view already see the user seated.
		/// </summary>
		public void playerEnter( LGMGameUser user, LGMGamePlace place )
		{
			place.playerEnter(user);
			onPlayerEnter(user, place);
			if (m_view != null)
			{
				m_view.playerEnter(user, place);
			}
		}
		protected virtual void onPlayerEnter( LGMGameUser user, LGMGamePlace place ) {}
		/// <summary>
		/// The seat is updated before the hook and the view run, as in playerEnter.
		/// </summary>
		public void playerLeave( LGMGameUser user, LGMGamePlace place )
		{
			place.playerLeave(user);
			onPlayerLeave(user, place);
			if (m_view != null)
			{
				m_view.playerLeave(user, place);
			}
		}
		
		protected virtual void onPlayerLeave( LGMGameUser user, LGMGamePlace place ) {}
		
		public void watcherEnter( LGMGameUser user )
		{
			onWatcherEnter(user);
			if (m_view != null)
			{
				m_view.watcherEnter(user);
			}
		}
		
		protected virtual void onWatcherEnter( LGMGameUser user ) {}
		
		public void watcherLeave( LGMGameUser user )
		{
			onWatcherLeave(user);
			if (m_view != null)
			{
				m_view.watcherLeave(user);
			}
		}
		
		protected virtual void onWatcherLeave( LGMGameUser user ) {}
		
		/// <summary>
		/// order maps a current seat id to its new 1-based position. With three seats and {1:3,
		/// 3:1}, seat 1 moves to index 2, seat 3 to index 0, and seat 2 stays at index 1.
		/// Renumbering then gives them ids 3, 1 and 2. A null order skips reordering, but the hook
		/// and the view still run.
		/// </summary>
		public void placeOrder( Dictionary<int, int> order ) {
			if (order != null) {
				// Works on a copy so placeById keeps resolving old ids against the unchanged
				// m_places while new positions are written.
				ArrayList places = new ArrayList(m_places);
				foreach (int key in order.Keys)
				{
					int i = order[key];
					places[i - 1] = placeById(key);
				}

				m_places.Clear();
				// Reset so it stays 0 when no seat reports isMyPlace after reordering; otherwise
				// it ends as that seat's new id.
				m_adapterHelper.m_myPlace = 0;
				for (int j = 0; j < places.Count; j++)
				{
					LGMGamePlace gamePlace = (LGMGamePlace)places[j];
					gamePlace.m_id = j + 1;
					m_places.Add(gamePlace);
					if (gamePlace.isMyPlace())
					{
						m_adapterHelper.m_myPlace = gamePlace.m_id;
					}
				}
			}

			onPlaceOrder(order);
			if (m_view != null)
			{
				m_view.placeOrder(order);
			}
		}

		protected virtual void onPlaceOrder( Dictionary<int, int> order ) {}

		public void gameBeginOffer()
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.gameBeginOffer();
			}
			onGameBeginOffer();
			if (m_view != null)
			{
				m_view.gameBeginOffer();
			}
		}
		
		protected virtual void onGameBeginOffer() {}
		
		/// <summary>
		/// Only the voting seat is updated, then the hook and the view receive the seat and its
		/// vote.
		/// </summary>
		public void gameBeginVote( LGMGamePlace place, bool vote )
		{
			place.gameBeginVote(vote);
			onGameBeginVote(place, vote);
			if (m_view != null)
			{
				m_view.gameBeginVote(place, vote);
			}
		}
		
		protected virtual void onGameBeginVote( LGMGamePlace place, bool vote ) {}
		
		public void gameBegin( bool begin )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.gameBegin(begin);
			}
			onGameBegin(begin);
			if (m_view != null)
			{
				m_view.gameBegin(begin);
			}
		}
		
		protected virtual void onGameBegin( bool begin ) {}
		
		/// <summary>
		/// Seats are told only that the game ended; the result object goes to the hook and the
		/// view.
		/// </summary>
		public void gameEnd( LGMGameResult result )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.gameEnd();
			}
			onGameEnd(result);
			if (m_view != null)
			{
				m_view.gameEnd(result);
			}
		}
		
		protected virtual void onGameEnd( LGMGameResult result ) {}
		
		public bool isGameRun() => m_adapterHelper.isGameRun();
		
		public void roundBeginOffer()
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.roundBeginOffer();
			}
			onRoundBeginOffer();
			if (m_view != null)
			{
				m_view.roundBeginOffer();
			}
		}

		protected virtual void onRoundBeginOffer() {}

		public void roundBeginVote( LGMGamePlace place, bool vote )
		{
			place.roundBeginVote(vote);
			onRoundBeginVote(place, vote);
			if (m_view != null)
			{
				m_view.roundBeginVote(place, vote);
			}
		}

		protected virtual void onRoundBeginVote( LGMGamePlace place, bool vote ) {}

		public void roundBegin( bool begin )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.roundBegin(begin);
			}
			onRoundBegin(begin);
			if (m_view != null)
			{
				m_view.roundBegin(begin);
			}
		}
		
		protected virtual void onRoundBegin( bool begin ) {}
		
		/// <summary>
		/// As with gameEnd, seats get no result; only the hook and the view receive it.
		/// </summary>
		public void roundEnd( LGMGameRoundResult result )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.roundEnd();
			}
			onRoundEnd(result);
			if (m_view != null)
			{
				m_view.roundEnd(result);
			}
		}
		
		protected virtual void onRoundEnd( LGMGameRoundResult result ) {}

		public bool isRoundRun() => m_adapterHelper.isRoundRun();

		public void surrenderOffer()
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.surrenderOffer();
			}
			onSurrenderOffer();
			if (m_view != null)
			{
				m_view.surrenderOffer();
			}
		}
		
		protected virtual void onSurrenderOffer() {}

		public void surrenderVote( LGMGamePlace place, bool vote )
		{
			place.surrenderVote(vote);
			onSurrenderVote(place, vote);
			if (m_view != null)
			{
				m_view.surrenderVote(place, vote);
			}
		}

		protected virtual void onSurrenderVote( LGMGamePlace place, bool vote ) {}

		public void surrender( bool surrender )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.surrender(surrender);
			}
			onSurrender(surrender);
			if (m_view != null)
			{
				m_view.surrender(surrender);
			}
		}

		protected virtual void onSurrender( bool surrender ) {}

		/// <summary>
		/// The offer flag reaches only the view; seats and the hook are called without it.
		/// </summary>
		public void drawOffer( bool offer )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.drawOffer();
			}
			onDrawOffer();
			if (m_view != null)
			{
				m_view.drawOffer(offer);
			}
		}
		
		protected virtual void onDrawOffer() {}
		
		public void drawVote( LGMGamePlace place, bool vote )
		{
			place.drawVote(vote);
			onDrawVote(place, vote);
			if (m_view != null)
			{
				m_view.drawVote(place, vote);
			}
		}

		protected virtual void onDrawVote( LGMGamePlace place, bool vote ) {}

		public void draw( bool draw )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.draw(draw);
			}
			onDraw(draw);
			if (m_view != null)
			{
				m_view.draw(draw);
			}
		}
		
		protected virtual void onDraw( bool draw ) {}
		
		/// <summary>
		/// Every seat's timer is refreshed first. Seats in the list, tested with
		/// ArrayList.Contains, get turnOffer(); the rest are told which seats are on turn.
		/// </summary>
		public void turnOffers( ArrayList places )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.timerUpdate();
				if (places.Contains(place))
				{
					place.turnOffer();
				}
				else
				{
					place.turnOffers(places);
				}
			}
			onTurnOffers(places);
			if (m_view != null)
			{
				m_view.turnOffers(places);
			}
		}
		
		protected virtual void onTurnOffers( ArrayList places ) {}

		/// <summary>
		/// Seats are matched by m_id, not by reference: the matching seat gets the offer itself,
		/// and the others are told which seat has it.
		/// </summary>
		public void turnOffer( LGMGamePlace place )
		{
			foreach (LGMGamePlace t in m_places)
			{
				t.timerUpdate();
				if (t.m_id == place.m_id)
				{
					t.turnOffer();
				}
				else
				{
					t.turnOffer(place);
				}
			}
			onTurnOffer(place);
			if (m_view != null)
			{
				m_view.turnOffer(place);
			}
		}
		
		protected virtual void onTurnOffer( LGMGamePlace place ) {}
		
		/// <summary>
		/// Only refreshes every seat's timer.
		/// </summary>
		public void turnOfferCancel( bool cancel, LGMGamePlace place )
		{
			foreach (LGMGamePlace t in m_places)
			{
				t.timerUpdate();
			}
		}
		
		protected virtual void onTurnOfferCancel( bool cancel, LGMGamePlace place ) {}
		
		public void turnMake( bool make )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.timerUpdate();
				place.turnMake(make);
			}
			onTurnMake(make);
			if (m_view != null)
			{
				m_view.turnMake(make);
			}
		}
		
		protected virtual void onTurnMake( bool make ) {}
		
		/// <summary>
		/// Like turnOffer(place), seats are matched by m_id: the acting seat receives the plain
		/// turnMake, and the others also receive the acting seat.
		/// </summary>
		public void turnMake( bool make, LGMGamePlace place )
		{
			foreach (LGMGamePlace t in m_places)
			{
				t.timerUpdate();
				if (t.m_id == place.m_id)
				{
					t.turnMake(make);
				}
				else
				{
					t.turnMake(make, place);
				}
			}
			onTurnMake(make, place);
			if (m_view != null)
			{
				m_view.turnMake(make, place);
			}
		}
		
		protected virtual void onTurnMake( bool make, LGMGamePlace place ) {}
		
		/// <summary>
		/// True when join type is 2 or the user is a waiter, no game is running, and the
		/// convention's balance check passes. isGameRun and checkBalance are evaluated only when
		/// the first part holds.
		/// </summary>
		public bool canEnter() {
			return (m_adapterHelper.m_joinType == 2 || m_adapterHelper.m_waiter) && !isGameRun() && m_convention.checkBalance();
		}

		/// <summary>
		/// The error reaches only the subclass hook; seats and the view receive just the data.
		/// </summary>
		public void receive( LGMError error, LGData data )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.receive(data);
			}
			onReceive(error, data);
			if (m_view != null)
			{
				m_view.receive(data);
			}
		}
		
		protected virtual void onReceive( LGMError error, LGData data ) {}
		
		/// <summary>
		/// Only the seat whose time ran out is notified, then the hook and the view.
		/// </summary>
		public void turnTimeIsUpForPlace( LGMGamePlace place )
		{
			place.turnTimeIsUpForPlace();
			onTurnTimeIsUpForPlace(place);
			if (m_view != null)
			{
				m_view.turnTimeIsUpForPlace(place);
			}
		}
		
		protected virtual void onTurnTimeIsUpForPlace( LGMGamePlace place ) {}

		public void gameTimeIsUpForPlace( LGMGamePlace place )
		{
			place.gameTimeIsUpForPlace();
			onGameTimeIsUpForPlace(place);
			if (m_view != null)
			{
				m_view.gameTimeIsUpForPlace(place);
			}
		}
		
		protected virtual void onGameTimeIsUpForPlace( LGMGamePlace place ) {}
		
		public void votingStarted( string subject )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.votingStarted(subject);
			}
			onVotingStarted(subject);
			if (m_view != null)
			{
				m_view.votingStarted(subject);
			}
		}
		
		protected virtual void onVotingStarted( string subject ) {}
		
		/// <summary>
		/// Only the accepting seat is updated, then the hook and the view.
		/// </summary>
		public void votingAccept( string subject, LGMGamePlace place )
		{
			place.votingAccept(subject);
			onVotingAccept(subject, place);
			if (m_view != null)
			{
				m_view.votingAccept(subject, place);
			}
		}
		
		protected virtual void onVotingAccept( string subject, LGMGamePlace place ) {}
		
		public void votingSuccessful( string subject )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.votingSuccessful(subject);
			}
			onVotingSuccessful(subject);
			if (m_view != null)
			{
				m_view.votingSuccessful(subject);
			}
		}
		
		protected virtual void onVotingSuccessful( string subject ) {}

		public void votingFailed( string subject )
		{
			foreach (LGMGamePlace place in m_places)
			{
				place.votingFailed(subject);
			}
			onVotingFailed(subject);
			if (m_view != null)
			{
				m_view.votingFailed(subject);
			}
		}
		
		protected virtual void onVotingFailed( string subject ) {}

		/// <summary>
		/// Only the subclass hook sees the result; seats and the view are not involved.
		/// </summary>
		public void saveRecoverData( LGMError error, int sid )
		{
			onSaveRecoverData(error, sid);
		}
		
		protected virtual void onSaveRecoverData( LGMError error, int sid ) {}

		/// <summary>
		/// Every seat restores from the same data before the hook and the view, so both see
		/// restored seats.
		/// </summary>
		public void loadRecoverData( LGMError error, LGData data, bool immediate )
		{
			foreach (LGMGamePlace item in m_places)
			{
				item.loadRecoverData(data, immediate);
			}
			onLoadRecoverData(error, data, immediate);
			if (m_view != null)
			{
				m_view.loadRecoverData(data, immediate);
			}
		}
		
		protected virtual void onLoadRecoverData( LGMError error, LGData data, bool immediate ) {}
		
		/// <summary>
		/// Passes straight to the hook; seats and the view are not involved.
		/// </summary>
		public void random( LGMError error, string data )
		{
			onRandom(error, data);
		}
		
		protected virtual void onRandom( LGMError error, string data ) {}
		
		public void shuffle( LGMError error, string data )
		{
			onShuffle(error, data);
		}
		
		protected virtual void onShuffle( LGMError error, string data ) {}
		
		/// <summary>
		/// Delegates to the virtual hook, which returns 0 unless a subclass overrides it.
		/// </summary>
		public int getWinForPlace( LGMGamePlace place ) => onGetWinForPlace(place);
		
		protected virtual int onGetWinForPlace( LGMGamePlace place ) => 0;
		
		/// <summary>
		/// These onSend… methods are public and non-virtual with empty bodies, so a subclass can
		/// only hide them with new, not override them.
		/// </summary>
		public void onSendGameEndBefore() {}
		
		public void onSendGameEndAfter() {}

		public void onSendRoundEndBefore() {}
		
		public void onSendRoundEndAfter() {}

		public void onSendSurrenderBefore( LGMGamePlace place ) {}
		
		public void onSendSurrenderAfter( LGMGamePlace place ) {}

		public void onSendDrawBefore() {}
		
		public void onSendDrawAfter() {}

		public void onSendPlayerDropBefore( LGMGamePlace place ) {}
		
		public void onSendPlayerDropAfter( LGMGamePlace place ) {}

		public void onSendPlaceDropBefore( LGMGamePlace place ) {}
		
		public void onSendPlaceDropAfter( LGMGamePlace place ) {}

		public void onSendMissBefore( LGMGamePlace place ) {}

		public void onSendMissAfter( LGMGamePlace place ) {}
		
	}
}
