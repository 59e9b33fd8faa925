/*
 * Drives a nardi table. It builds the board and the two-player panel, fills places and chips from
 * server context, and plays moves received as strings as board steps. Turns and offers arrive as
 * callbacks in two queues. The m_animate counter tracks running dice rolls and step batches, and
 * each time it drops to zero it releases the next turn, with offers waiting until no turns remain.
 * Round ends can swap the two places' colours. Server cell 25 becomes a bar cell in the non-long
 * variant, and colour 2's cell 0 becomes cell 25.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Nardi.Data;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Nardi.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Nardi.Place;
using SELSALIO.Models;
using UnityEngine;

namespace SELSALIO.Game.Nardi
{
    public class LGMNardi : LGMGame
    {
        public enum LGNardiState
        {
            LGNardiStateNone,
            LGNardiStateFirstDice,
            LGNardiStateVote,
            LGNardiStateDoubledStakes,
            LGNardiStateDice,
            LGNardiStateTurn,
            LGNardiStateCommit,
            LGNardiStateRollback
        }
        
        public LGVNardi m_nardi;
        public LGMNardiBoard m_board;
        public LGMNardiPanel m_panel;
        /// <summary>
        /// Pending offers and turns run one at a time under m_animate, and turns take priority over
        /// offers.
        /// </summary>
        public Queue<LGCallback> m_offerQueue;
        public Queue<LGCallback> m_turnQueue;
        public LGNardiState m_state;
        public int m_stake;
        /// <summary>
        /// Round counter: it is increased at each round end and reset to 0 when a player leaves.
        /// </summary>
        public int m_partiya;
        
        #region ACCESSORS
        
        protected int _m_animate;
        /// <summary>
        /// A value below 0 is clamped to 0 and starts nothing, and a positive value starts nothing
        /// either. On reaching 0 while the game runs, the oldest turn executes. That turn may raise
        /// the counter again, as doTurnWithSet does when it adds steps, and then offers wait for
        /// the next drop to 0.
        /// </summary>
        public int m_animate {
            get { return _m_animate; }
            set {
                logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() + " m_state = " + m_state + " animate = " + value + " m_animate = " + _m_animate + " m_offerQueue.Count = " + m_offerQueue.Count + " m_turnQueue.Count = " + m_turnQueue.Count );
                if( value < 0 ) {
                    _m_animate = 0;
                    return;
                }
                _m_animate = value;
                if( _m_animate > 0 ) return; // действие выполняется
                if( !isGameRun() ) return;
                if( m_turnQueue!=null && m_turnQueue.Count > 0 ) {
                    LGCallback turn = m_turnQueue.Dequeue();
                    if( turn!=null ) turn.execute();
                }
                // An offer runs only if the turn just executed started no animation and the turn
                // queue is empty. For example, with two turns queued, the second one waits for the
                // next assignment that leaves the counter at 0, and offers wait behind it.
                if( _m_animate > 0 || m_turnQueue!=null && m_turnQueue.Count > 0 ) return; // действие выполняется или ходы ещё в очереди
                if( m_offerQueue!=null && m_offerQueue.Count > 0 ) {
                    LGCallback offer = m_offerQueue.Dequeue();
                    if( offer!=null ) offer.execute();
                }
            }
        }
        
        #endregion
        
        #region AFTER CREATION
        
        public LGMNardi() {}
        
        // возвращает true если длинные нарды
        public bool isLong() {
            return gameId() == 7;
        }
        
        // возвращает true если короткие нарды
        public bool isShort() {
            return gameId() == 6;
        }
        
        #endregion
        
        #region PLACES
        
        /// <summary>
        /// The local player's place becomes an LGMNardiPlaceMy and any other place an
        /// LGMNardiPlace. A null place gives an LGMNardiPlace with id 0 and no user.
        /// </summary>
        public sealed override LGMGamePlace placeNew( LGMPlace place ) {
            LGMGamePlace gamePlace;
            if( place == null ) gamePlace = new LGMNardiPlace( 0, place, null );
            else if( place.isMyPlace() ) gamePlace = new LGMNardiPlaceMy( place.m_id, place, place.m_user );
            else gamePlace = new LGMNardiPlace( place.m_id, place, place.m_user );
            gamePlace.m_game = this;
            return gamePlace;
        }
        
        #endregion
        
        #region CREATION/DESTOYING
        
        /// <summary>
        /// Queues, board and panel are built before clear(), because onClear returns early while
        /// any of them is null. All event subscriptions are dropped first. Then the dice start and
        /// stop handlers are signed so that each roll adjusts m_animate.
        /// </summary>
        protected sealed override bool onCreate() {
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() );
            m_nardi = m_view as LGVNardi;
            m_state = LGNardiState.LGNardiStateNone;
            _m_animate = 0;
            m_offerQueue = new Queue<LGCallback>();
            m_turnQueue = new Queue<LGCallback>();
            m_stake = 0;
            // The 26-cell long board has no cells 26 and 27. Those bar cells, which
            // LGMNardiBoard's bar accessors return, exist only on the 28-cell board.
            int boardLength = 26;
            if( !isLong() ) boardLength = 28; // + бар+дом
            m_board = new LGMNardiBoard( boardLength );
            m_board.create();
            m_board.m_model = this;
            m_panel = new LGMNardiPanel();
            m_panel.create();
            m_panel.m_colorLeft = 1;
            clear();
            // Break events
            eventUnsignAll();
            // Make events
            eventSign( "LG_EVENT_ROLL_DICE_START", startRollingDice );
            eventSign( "LG_EVENT_ROLL_DICE_STOP", stopRollingDice );
            return true;
        }
        
        /// <summary>
        /// Adds chips from the "white" and "black" attributes, each a comma list of cell:count
        /// pairs; for example, white "24:15" adds fifteen colour-1 chips to cell 24. Nothing is
        /// removed first, and nothing is added if either attribute is missing.
        /// </summary>
        public void parseBoard( LGData board ) {
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() + " " + board.toPrettyString() );
            if( board.attrCount() == 0 ) return;
            string white = board.attr( "white" );
            if( white == null ) return;
            string black = board.attr( "black" );
            if( black == null ) return;
            string[] wChips = white.Split( new char[] { ',' } );
            string[] bChips = black.Split( new char[] { ',' } );
            foreach( string chipString in wChips) {
                string[] chip = chipString.Split( new char[] { ':' } );
                for( int i=0; i < chip[1].stringToInt(); i++ )  {
                    int cellId = chip[0].stringToInt();
                    // In the non-long variant server cell 25 is the bar: white chips go to cell 26
                    // here, and black ones go to 27 below.
                    if( !isLong() ) {
                        if( cellId == 25 ) cellId = 26; // бар
                    }
                    LGMNardiShashka shashka = new LGMNardiShashka( cellId, 1 );
                    m_board.addShashka( cellId, shashka );
                }
            }
            foreach( string chipString in bChips ) {
                string[] chip = chipString.Split( new char[] { ':' } );
                for( int i=0; i < chip[1].stringToInt(); i++ )  {
                    int cellId = chip[0].stringToInt();
                    if( !isLong() ) {
                        if( cellId == 25 ) cellId = 27; // бар
                    }
                    // Black chips in cell 0 move to cell 25. In the non-long variant a black 25
                    // has already become 27, so the two remaps do not collide.
                    if( cellId == 0 ) cellId = 25;
                    LGMNardiShashka shashka = new LGMNardiShashka( cellId, 2 );
                    m_board.addShashka( cellId, shashka );
                }
            }
        }
        
        /// <summary>
        /// Each place with a non-null entry in m_dataUsers parses it. The board then takes the
        /// local player's colour, or 1 when there is no local place, and a "board" node, if
        /// present, goes to parseBoard.
        /// </summary>
        protected sealed override void onContext( LGMGameContext context ) {
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() + " " + context.m_data.toPrettyString() );
            LGMNardiContext nardiContext = context as LGMNardiContext;
            foreach( LGMGamePlace gamePlace in m_places ) {
                if( !nardiContext.m_dataUsers.ContainsKey( gamePlace.m_id ) ) {
                    continue;
                }
                LGData dataPlace = nardiContext.m_dataUsers[ gamePlace.m_id ];
                if( dataPlace == null ) {
                    continue;
                }
                // Dispatch is by exact runtime type: any place that is not exactly LGMNardiPlace
                // is handled as LGMNardiPlaceMy.
                if( gamePlace.GetType() == typeof(LGMNardiPlace) ) (gamePlace as LGMNardiPlace).parseData( dataPlace );
                else (gamePlace as LGMNardiPlaceMy).parseData( dataPlace );
            }
            LGMNardiPlaceMy myNardiPlace = placeMy() as LGMNardiPlaceMy;
            if( myNardiPlace!=null ) m_board.m_color = myNardiPlace.m_color;
            else m_board.m_color = 1;
            m_panel.m_colorLeft = 0;
            LGData dataBoard = nardiContext.m_dataGame.node( "board" );
            if( dataBoard!=null ) parseBoard( dataBoard );
        }
        
        protected sealed override void onDestroy() {
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() );
            clear();
            // Break events
            eventUnsign( "LG_EVENT_ROLL_DICE_START", startRollingDice );
            eventUnsign( "LG_EVENT_ROLL_DICE_STOP", stopRollingDice );
        }
        
        /// <summary>
        /// Resets only while no round runs. The null guard covers calls made before onCreate has
        /// built the queues, board and panel.
        /// </summary>
        protected sealed override void onClear() {
            if( m_offerQueue == null || m_turnQueue==null || m_board == null || m_panel == null ) return;
            if( !isRoundRun() ) {
                m_state = LGNardiState.LGNardiStateNone;
                // Queued turns and offers are dropped without running, and the counter is zeroed
                // directly so the m_animate setter does not fire.
                _m_animate = 0;
                m_offerQueue.Clear();
                m_turnQueue.Clear();
                m_board.clean();
                m_panel.clean();
                if( m_nardi!=null ) m_nardi.hideDices();
            }
        }
        
        /// <summary>
        /// With colour change on, places 0 and 1 exchange colours, so 1 and 2 become 2 and 1. Both
        /// m_places[0] and m_places[1] must exist.
        /// </summary>
        protected sealed override void onRoundEnd( LGMGameRoundResult result ) {
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() );
            m_partiya++;
            LGMNardiConvention nd = m_convention as LGMNardiConvention;
            if( nd.m_colorChange ) {
                int color0,color1;
                if( m_places[0].GetType() == typeof(LGMNardiPlace) ) {
                    LGMNardiPlace place = m_places[0] as LGMNardiPlace;
                    color0 = place.m_color;
                }
                else {
                    LGMNardiPlaceMy placeMy = m_places[0] as LGMNardiPlaceMy;
                    color0 = placeMy.m_color;
                }
                if( m_places[1].GetType() == typeof(LGMNardiPlace) ) {
                    LGMNardiPlace place = m_places[1] as LGMNardiPlace;
                    color1 = place.m_color;
                }
                else {
                    LGMNardiPlaceMy placeMy = m_places[1] as LGMNardiPlaceMy;
                    color1 = placeMy.m_color;
                }
                if( m_places[0].GetType() == typeof(LGMNardiPlace) ) {
                    LGMNardiPlace place = m_places[0] as LGMNardiPlace;
                    place.m_color = color1;
                }
                else {
                    LGMNardiPlaceMy placeMy = m_places[0] as LGMNardiPlaceMy;
                    placeMy.m_color = color1;
                }
                if( m_places[1].GetType() == typeof(LGMNardiPlace) ) {
                    LGMNardiPlace place = m_places[1] as LGMNardiPlace;
                    place.m_color = color0;
                }
                else {
                    LGMNardiPlaceMy placeMy = m_places[1] as LGMNardiPlaceMy;
                    placeMy.m_color = color0;
                }
            }
            clear( 1.5f );
        }
        
        protected sealed override void onGameEnd( LGMGameResult result ) {
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() );
            clear( 1.5f );
        }

        #endregion

        #region ANIMATION
    
        /// <summary>
        /// Queues an offer. The oldest offer, not necessarily this one, runs at once only when
        /// nothing animates and no turn waits; otherwise the m_animate setter starts it later.
        /// </summary>
        public void addOfferToTheQueue( LGCallback offer ) {
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() + " m_state = " + m_state + " m_animate = " + _m_animate + " m_offerQueue.Count = " + m_offerQueue.Count + " m_turnQueue.Count = " + m_turnQueue.Count );
            if( offer == null ) return;
            m_offerQueue.Enqueue( offer );
            if( _m_animate > 0 ) return; // действие выполняется
            if( m_turnQueue.Count > 0 ) return; // очередь не перемещена
            LGCallback goOfferQueue = m_offerQueue.Dequeue();
            if( goOfferQueue!=null ) goOfferQueue.execute();
        }
        
        /// <summary>
        /// Queues a turn and, when nothing animates, executes the oldest turn at once, whether or
        /// not offers are waiting.
        /// </summary>
        public void addTurnToTheQueue( LGCallback turn ) {
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() + " m_state = " + m_state + " m_animate = " + _m_animate + " m_offerQueue.Count = " + m_offerQueue.Count + " m_turnQueue.Count = " + m_turnQueue.Count );
            if( turn == null ) return;
            m_turnQueue.Enqueue( turn );
            if( _m_animate > 0 ) return; // действие выполняется
            LGCallback goTurnQueue = m_turnQueue.Dequeue();
            if( goTurnQueue!=null ) goTurnQueue.execute();
        }
        
        /// <summary>
        /// Each dice roll start raises m_animate and each stop lowers it, so queued work waits for
        /// the dice. The event data is cast to int and only logged.
        /// </summary>
        private void startRollingDice( LGEvent e ) {
            m_animate++;
            int dice = (int)e.m_data;
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() + " dice = " + dice + " m_animate = " + _m_animate );
        }
        
        private void stopRollingDice( LGEvent e ) {
            m_animate--;
            int dice = (int)e.m_data;
            logMsg( MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() + " dice = " + dice + " m_animate = " + _m_animate );
        }
        
        #endregion
        
        #region UTILITY
        
        /// <summary>
        /// Returns the first non-local place cast to LGMNardiPlace. It returns null if every place
        /// is local or the cast fails.
        /// </summary>
        public LGMNardiPlace opponent() {
            foreach( LGMGamePlace gamePlace in m_places ) {
                if( !gamePlace.isMyPlace() ) return gamePlace as LGMNardiPlace;
            }
            return null;
        }
        
        /// <summary>
        /// o[0] is LGData whose "set" holds semicolon-separated from,to pairs and, in the non-long
        /// variant, whose "del" lists destination cells where a chip is knocked out. o[1] is the
        /// moving place, whose colour drives the remaps. Each pair becomes one LGMBoardMove in
        /// m_board.m_steps.
        /// </summary>
        public void doTurnWithSet( List<object> o ) {
            LGData param = o[0] as LGData;
            LGMNardiPlace place = o[1] as LGMNardiPlace;
            string set = param.attr("set");
            string[] steps = set.Split(new char[] { ';' } );
            ArrayList dels = null;
            if( !isLong() ) {
                string del = param.attr("del");
                dels = new ArrayList( del.Split(new char[] { ',' } ) );
            }
            foreach( string moveS in steps ) {
                string[] move = moveS.Split(new char[] { ',' } );
                int from = move[0].stringToInt();
                int to = move[1].stringToInt();
                if( !isLong() ) {
                    // Cell 25 means the mover's own bar, so "25,20" by colour 2 becomes a step
                    // from 27 to 20.
                    if( place.m_color == 1 &&  from == 25 ) from = 26; // бар для фишек 1 цвета
                    if( place.m_color == 2 &&  from == 25 ) from = 27; // бар для фишек 2 цвета
                    if( place.m_color == 1 && to == 25 ) to = 26; // бар для фишек 1 цвета
                    if( place.m_color == 2 && to == 25 ) to = 27; // бар для фишек 2 цвета
                }
                // Colour 2 bearing off to 0 lands on cell 25.
                if( place.m_color == 2 && to == 0 ) to = 25;
                LGMBoardMove boardMove = new LGMBoardMove();
                boardMove.m_cellFrom = m_board.cell( from );
                boardMove.m_cellTo = m_board.cell( to );
                m_board.m_steps.Add( boardMove );
                if( !isLong() ) {
                    if( dels!=null && dels.Count > 0 ) {
                        // The match uses the raw move[1] string, before any remap. A match adds a
                        // step moving the chip that the destination cell's shashka() returns to
                        // the bar of that chip's colour, and the entry is removed so each listed
                        // cell is applied once.
                        int index = dels.IndexOf( move[1] );
                        if( index!=-1 ) {
                            LGMNardiCell removeCell = m_board.cell( to ) as LGMNardiCell;
                            LGMNardiShashka removeShashka = removeCell.shashka() as LGMNardiShashka;
                            boardMove = new LGMBoardMove( removeShashka );
                            boardMove.m_cellFrom = removeCell;
                            if( removeShashka.isWhite() ) boardMove.m_cellTo = m_board.whiteBarCell();
                            else boardMove.m_cellTo = m_board.blackBarCell();
                            m_board.m_steps.Add( boardMove );
                            dels.RemoveAt( index );
                        }
                    }
                }
            }
            // One animation is counted for the whole batch; LGMNardiBoard.doOnTheEndOfSteps lowers
            // it again.
            if( m_board.m_steps.Count > 0 ) m_animate++;
        }
        
        /// <summary>
        /// Builds the local move from m_board.m_path, which must hold exactly two ints, from and
        /// to; any other length adds no step. In the non-long variant a destination listed in
        /// m_board.m_dels adds a bar step as in doTurnWithSet. stepComplete runs in every case.
        /// </summary>
        public void doTurnWithSetMy() {
            ArrayList path = m_board.m_path;
            if( path.Count == 2  ) {
                int from = (int)path[0];
                int to = (int)path[1];
                LGMBoardMove boardMove = new LGMBoardMove();
                boardMove.m_cellFrom = m_board.cell( from );
                boardMove.m_cellTo = m_board.cell( to );
                m_board.m_steps.Add( boardMove );
                if( !isLong() ) {
                    int index = m_board.m_dels.IndexOf( path[1] );
                    if( index!=-1 ) {
                        LGMNardiCell removeCell = m_board.cell( to ) as LGMNardiCell;
                        LGMNardiShashka removeShashka = removeCell.shashka() as LGMNardiShashka;
                        boardMove = new LGMBoardMove( removeShashka );
                        boardMove.m_cellFrom = removeCell;
                        if( removeShashka.isWhite() ) boardMove.m_cellTo = m_board.whiteBarCell();
                        else boardMove.m_cellTo = m_board.blackBarCell();
                        m_board.m_steps.Add( boardMove );
                    }
                }
            }
            if( m_board.m_steps.Count > 0 ) m_animate++;
            m_board.stepComplete();
        }
        
        #endregion
        
        #region HANDLER
        
        protected override void onPlayerLeave( LGMGameUser user, LGMGamePlace place ) {
            m_partiya = 0;
        }
        
        #endregion 
    
    }

}
