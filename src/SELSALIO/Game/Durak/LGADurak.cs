/*
 * Runs a Durak table on top of the distributed game base. It builds the model and view at creation
 * and shows a convention editor while this client is the table creator. It copies the received
 * convention into the model and into every place's timers, and starts a game by shuffling a deck
 * whose size comes from the convention. Timers are kept in step across clients with a TimerAsk and
 * TimerSet message pair: a client restoring a session asks for them, and a peer with m_joinType 1
 * answers with every place's remaining times. The verify hooks check peer state snapshots, finish
 * claims and miss claims against the local LGMDurak model.
 */
using System;
using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Graphic;
using SELSALIO.Common.Utils;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Durak.Convention;
using SELSALIO.Game.Durak.Place;
using SELSALIO.Game.Durak.Data;

namespace SELSALIO.Game.Durak
{
    //=========================================================================
    public class LGADurak : LGGameDistributedBase
    {
        // -------------------------------------------
        public int m_state; // 0 - missing data; 1 - wating turn; 2 - game running; 3 - voting for draw; 4 - voting for surrender; 5 - finishing game; 6 - waiting for drop

        // -------------------------------------------
        // Public
        // -------------------------------------------
        //---------------------------------------
        public LGADurak()
        {
        }

        // -------------------------------------------
        // Protected
        // -------------------------------------------
        //--------------------------------------------
        protected sealed override bool onCreate()
        {
            // The model is created before the view; the prefab is loaded by path, parented under
            // the window's Content widget and stretched to Content's size.
            m_model = new LGMDurak();

            var content = window.find<UIWidget>("Content");
            
            var prefab_game = Resources.Load(LGApplication.getPathToPrefab("game/durak/LGVDurak"));
            var obj_game = NGUITools.AddChild( content.gameObject, prefab_game as GameObject );
            obj_game.GetComponent<UIWidget>().width = content.width;
            obj_game.GetComponent<UIWidget>().height = content.height;
            // The game view is the first LGVGame found anywhere in the spawned prefab hierarchy.
            m_view = obj_game.GetComponentInChildren<LGVGame>();

            return true;
        }

        //--------------------------------------------
        protected sealed override void onDestroy()
        {
            // Base teardown runs first, then the model, the convention view and the game view are
            // each released and nulled so a repeated destroy skips them.
            base.onDestroy();

            if (m_model != null)
            {
                m_model.destroy();
                m_model = null;
            }

            if (m_conventionView != null)
            {
                m_conventionView.hide();
                m_conventionView.destroy();
                m_conventionView = null;
            }

            if (m_view != null)
            {
				// The view's game object is removed from the scene before the view's own destroy
				// runs.
				NGUITools.Destroy(m_view.gameObject);
                m_view.destroy();
                m_view = null;
            }
        }

        // -------------------------------------------
        // LGGameAdapter Implementation
        // -------------------------------------------
        //--------------------------------------------
        protected sealed override void onEnterAsCreator(LGMError error, LGMTable table, LGData data)
        {
            // The convention editor is spawned into the window's scroll view and widened to the
            // window body.
            var panel = window.find<UIScrollView>();

            var prefab_convention = Resources.Load(LGApplication.getPathToPrefab("game/durak/LGVDurakConvention"));
            var obj_convention = NGUITools.AddChild( panel.gameObject, prefab_convention as GameObject );
            m_conventionView = obj_convention.GetComponentInChildren<LGVGameConvention>();

            var obj_widget = obj_convention.GetComponent<UIWidget>();
            obj_widget.width = window.m_body.width;

            // The scroll view is reset only after the new child is added and sized.
            panel.ResetPosition();

            // The adapter is set before create, so the convention view has its adapter from the
            // start.
            m_conventionView.m_adapter = this;
            m_conventionView.create();
        }

        //------------------------------------
        protected sealed override void onLeaveAsCreator(LGMError error)
        {
            // On error the editor is kept and shown again; on success it is hidden, destroyed and
            // dropped.
            if (error != null)
            {
                m_conventionView.show();
            }
            else
            {
                m_conventionView.hide();
                m_conventionView.destroy();
                m_conventionView = null;
            }
        }

        //------------------------------------
        protected sealed override LGMGameConvention onConventionReceive(LGData data)
        {
            // Each received convention gets a fresh LGMDurakConvention bound to this adapter and
            // filled from the data.
            var convention = new LGMDurakConvention();
            convention.m_adapter = this;
            convention.loadConvention(data);
            return convention;
        }

        //------------------------------------
        protected sealed override LGMGameContext onContextReceive(LGData data)
        {
            // The data is ignored and an empty context is returned.
            return new LGMGameContext();
        }

        //------------------------------------
        protected sealed override void onAnalyseTableData(LGData data)
        {
            // After base processing, the game type and teams from the Durak convention are pushed
            // into the model.
            base.onAnalyseTableData(data);

            (m_model as LGMDurak).gameTypeSet((m_convention as LGMDurakConvention).m_gameType);
            (m_model as LGMDurak).teamsSet((m_convention as LGMDurakConvention).m_team);

            // Every place starts with full turn and game allowances; for example, turn time 30 and
            // game time 600 set both the limits and the current counters to 30 and 600 before the
            // timers are configured.
            foreach (LGMGamePlace mplace in m_model.m_places)
            {
                mplace.m_place.m_turnTime = m_convention.m_timeTurn;
                mplace.m_place.m_gameTime = m_convention.m_timeGame;
                mplace.m_place.m_currentTurnTime = m_convention.m_timeTurn;
                mplace.m_place.m_currentGameTime = m_convention.m_timeGame;
                gameSetUpTurnTimerAndGameTimer(m_convention.m_timeTurn, m_convention.m_timeGame, mplace.m_place);
            }
        }

        //------------------------------------
        protected sealed override void onEnterAsWaiter(LGMError error, LGMTable table, LGData data)
        {

        }

        //------------------------------------
        protected sealed override void onLeaveAsWaiter(LGMError error)
        {

        }

        //------------------------------------
        protected sealed override void onEnterAsPlayer(LGMError error, LGMTable table, LGData data)
        {

        }

        //------------------------------------
        protected sealed override void onLeaveAsPlayer(LGMError error)
        {

        }

        //------------------------------------
        protected sealed override void onEnterAsWatcher(LGMError error, LGMTable table, LGData data)
        {

        }

        //------------------------------------
        protected sealed override void onLeaveAsWatcher(LGMError error)
        {

        }

        //------------------------------------
        protected sealed override void onWaiterEnter(LGMError error, LGMUser user)
        {

        }

        //------------------------------------
        protected sealed override void onWaiterLeave(LGMError error, LGMUser user)
        {

        }

        //------------------------------------
        protected sealed override void onPlayerEnter(LGMError error, LGMUser user, LGMPlace place)
        {

        }

        //------------------------------------
        protected sealed override void onPlayerLeave(LGMError error, LGMUser user, LGMPlace place)
        {
        }

        //------------------------------------
        protected sealed override void onWatcherEnter(LGMError error, LGMUser user)
        {

        }

        //------------------------------------
        protected sealed override void onWatcherLeave(LGMError error, LGMUser user)
        {
        }

        //------------------------------------
        protected sealed override void onGameBeginOffer(LGMError error)
        {

        }

        //------------------------------------
        protected sealed override void onGameBeginVote(LGMError error, LGMPlace place, bool vote)
        {

        }

        //------------------------------------
        protected sealed override void onGameBegin(LGMError error, LGData data)
        {
			// A begin notice that arrives while the game is already running is ignored, so it
			// cannot reshuffle.
			if (m_state == 2)
				return;

            // Place 1 shuffles directly; other places shuffle only after a "shuffle" vote through
            // the responsibles object succeeds, and do nothing if there is no such object.
            if (m_myPlace == 1)
            {
                doShuffle();
            }
            else
            if (m_responsibles != null)
            {
                Action<object> act = (object o) =>
                {
                    doShuffle();
                };

                var callback = LGCallback.lgCallback(this, act);
                m_responsibles.reaction = callback;
                m_responsibles.subject = "shuffle";
                m_responsibles.vote();
            }
        }

        //------------------------------------
        public void doShuffle()
        {
            // Deck setting 1 and any unrecognised value pass 36, setting 2 passes 24 and setting 3
            // passes 52.
            if ((m_convention as LGMDurakConvention).m_deck == 1)
            {
                gameShuffle(36);
            }
            else
            if ((m_convention as LGMDurakConvention).m_deck == 2)
            {
                gameShuffle(24);
            }
            else
            if ((m_convention as LGMDurakConvention).m_deck == 3)
            {
                gameShuffle(52);
            }
            else
            {
                gameShuffle(36);
            }
        }

        //------------------------------------
        protected sealed override void onGameEnd(LGMError error, LGData data)
        {

        }

        //------------------------------------
        protected sealed override LGMGameContext onReceive(LGMError error, LGData data)
        {
            // A TimerAsk is ignored when it carries this client's own id or when m_state is below
            // 2, so a restoring client never answers its own broadcast.
            if (data.name() == "TimerAsk")
            {
                if ((data.attrInt("id") == m_myId) || (m_state < 2))
                    return null;

				// Only a client with join type 1 replies, broadcasting a TimerSet that holds one
				// timer node per place.
				if (m_joinType == 1)
				{
					var p_set = LGData.lgData("TimerSet");
					foreach (LGMGamePlace mplace in m_model.m_places)
					{
						var p_timer = LGData.lgData("timer");
	                    p_timer.attrAddInt("place", mplace.m_id);
	                    p_timer.attrAddInt("gt", gameCurrentGameTimeForPlace(m_model.placeById(mplace.m_id).m_place));
	                    // A stopped place reports the full convention turn time; a running place
	                    // reports its remaining turn time clamped at zero, so -3 is sent as 0.
	                    if (!mplace.m_place.m_running)
	                    {
	                        p_timer.attrAddInt("tt", m_convention.m_timeTurn);
	                    }
	                    else
	                    {
	                        p_timer.attrAddInt("tt", (gameCurrentTurnTimeForPlace(m_model.placeById(mplace.m_id).m_place) > 0) ? gameCurrentTurnTimeForPlace(m_model.placeById(mplace.m_id).m_place) : 0);
	                    }
	                    p_timer.attrAddInt("state", mplace.m_place.m_running ? 1 : 0);
	                    p_set.nodeAdd(p_timer);
					}
					gameSendAll(p_set);
				}
            }
            else
            if (data.name() == "TimerSet")
            {
                // Timer updates apply only while the game is running.
                if (m_state != 2)
					return null;

				for (int i = 0; i < data.nodeCount(); i++)
                {
                    var p_timer = data.node(i);
                    var place = m_model.placeById(p_timer.attrInt("place"));

                    // A place with a nonzero game score is not timed again; it is marked missed,
                    // or missed-empty if unoccupied, and its timer is stopped.
                    if (place.m_scoreGame != 0)
                    {
                        place.m_state = place.isOccupy() ? LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss : LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMissEmpty;
                        gameStopTimerForPlace(m_model.placeById(place.m_id).m_place);
                        continue;
                    }
                    // The received remaining times replace the local counters, and the timer
                    // restarts only when the sender reported it running.
                    gameSetUpCurrentTurnTimerAndGameTimer(p_timer.attrInt("tt"), p_timer.attrInt("gt"), m_model.placeById(place.m_id).m_place);
                    if (p_timer.attrInt("state") > 0)
                    {
                        place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
                        gameStartTimerForPlace(m_model.placeById(place.m_id).m_place);
                    }
                    else
                    {
                        gameStopTimerForPlace(m_model.placeById(place.m_id).m_place);
                    }
                }
            }
            // Both messages are handled purely by side effects, so no context is returned.
            return null;
        }

        //------------------------------------
        protected sealed override void onLoadRecoverData(LGMError error, LGData data)
        {
            var p_table = data.node("RecoverData");

            // Without a RecoverData node, nothing is restored and no timers are requested.
            if (p_table == null)
                return;
            
            m_state = p_table.attrInt("state"); // 0 - missing data; 1 - wating turn; 2 - game running; 3 - voting for draw; 4 - voting for surrender; 5 - finishing game; 6 - waiting for drop
            // Player records are read only from state 2 onward; entries that are not "player" and
            // entries with place 0 are skipped, and only this client's own place sets m_misser.
            if (m_state > 1)
            {
                for (int i = 0; i < p_table.nodeCount(); i++)
                {
                    if (p_table.node(i).name() != "player")
                    {
                        continue;
                    }
                    int place = p_table.node(i).attrInt("place");
                    if (place == 0)
                    {
                        continue;
                    }
                    if (place == m_myPlace)
                    {
                        m_misser = p_table.node(i).attrInt("misser") != 0;
                    }
                }
            }

            // Asks the other clients for current timers; the own id lets onReceive on this client
            // ignore the echo.
            var p_data = LGData.lgData("TimerAsk");
            p_data.attrAddInt("id", m_myId);
            gameSendAll(p_data);
        }

        //------------------------------------
        protected override bool onVerifyData(LGData newdata, LGData olddata)
        {
            // Two snapshots match only when the counter, phase, pass and take values are equal and
            // the deck, winners, table, avail and per-place user nodes have equal attribute
            // counts; their contents are not compared.
            bool res = (newdata.attrInt("ctr") == olddata.attrInt("ctr"));
            res = res && (newdata.attrInt("phase") == olddata.attrInt("phase"));
            res = res && (newdata.attrInt("passes") == olddata.attrInt("passes"));
            res = res && (newdata.attrInt("passedPlayers") == olddata.attrInt("passedPlayers"));
            res = res && (newdata.attrInt("takes") == olddata.attrInt("takes"));
            res = res && (newdata.node("deck").attrCount() == olddata.node("deck").attrCount());
            res = res && (newdata.node("winners").attrCount() == olddata.node("winners").attrCount());
            res = res && (newdata.node("gameInfo").node("table").attrCount() == olddata.node("gameInfo").node("table").attrCount());
            res = res && (newdata.node("gameInfo").node("avail").attrCount() == olddata.node("gameInfo").node("avail").attrCount());

            // User nodes are named by index, so with 2 places "user0" and "user1" are checked; &&
            // skips the remaining comparisons once one fails.
            for (int place = 0; place < m_model.placeCount(); place++)
            {
                res = res && (newdata.node("gameInfo").node("user" + place).attrCount() == olddata.node("gameInfo").node("user" + place).attrCount());
            }
            logMsg("onVerifyData" + res + " " + newdata.toString() + " - " + olddata.toString());
            return res;
        }

        //------------------------------------
        protected override bool onVerifyFinishRequest(LGData data)
        {
            // Any open vote is closed first, whether or not the request is accepted.
            if (m_responsibles != null)
                m_responsibles.closeVoting();

            // A finish request is accepted only in state 5, and only if each listed user's claimed
            // win equals the model's result for that user's place; the first mismatch is logged
            // and rejects the request.
            if (m_state == 5)
            {
                for (int i = 0; i < data.nodeCount(); i++)
                {
                    var p_user = data.node(i);
                    if (p_user.attrInt("win") !=  (m_model as LGMDurak).getWinForPlace( m_model.placeByUserId( p_user.attrInt("id") ) ) )
                    {
                        logMsg("User " + i + " wants " + p_user.attrInt("win") + " instead of " + (m_model as LGMDurak).getWinForPlace( m_model.placeByUserId( p_user.attrInt("id") ) ) );
                        return false;
                    }
                }
                return true;
            }
            logMsg("Game is not yet over");
            return false;
        }

        //------------------------------------
        protected override bool onVerifyDrawRequest(LGData data)
        {
            // Draw, surrender, player drop and place drop requests are accepted without checks.
            return true;
        }

        //------------------------------------
        protected override bool onVerifySurrenderRequest(LGData data)
        {
            return true;
        }

        //------------------------------------
        protected override bool onVerifyPlayerDropRequest(LGData data)
        {
            return true;
        }

        //------------------------------------
        protected override bool onVerifyMissRequest(LGData data)
        {
            // A miss request is accepted only when its claimed win matches the model's result for
            // the sender's place.
            if (data.attrInt("win") != (m_model as LGMDurak).getWinForPlace(m_model.placeByUserId(data.attrInt("id"))))
            {
                return false;
            }
            return true;
        }

        //------------------------------------
        protected override bool onVerifyPlaceDropRequest(int data)
        {
            return true;
        }

        //------------------------------------
        protected override bool onIsResponsible()
        {
            // This client is responsible exactly when the model's current place is its own.
            return m_myPlace == (m_model as LGMDurak).current();
        }
    }
}
