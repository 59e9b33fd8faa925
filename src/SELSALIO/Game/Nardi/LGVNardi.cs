/*
 * Builds and tears down the visible parts of a nardi table (board, two dice, side panel and the
 * optional first-dice modal) and keeps their colours in step with the seat models. onStart caches
 * the game model. Entering as player or watcher runs enter, which reads both seats to restore dice
 * already thrown or a first-dice roll in progress, then applies colours and builds the panel.
 * Leaving as waiter, player or watcher runs onDestroy. The firstDiceWindow methods send first-dice
 * offers and results to a high- or low-priority slot of the modal, chosen by whether a local seat
 * exists and which seat is on the left.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Logic;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Data;

using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;

using SELSALIO.Game.Nardi;
using SELSALIO.Game.Nardi.Place;


namespace SELSALIO.Game.Nardi
{
    public class LGVNardi : LGVGame
    {
        // model        
        public LGMNardi m_nardi;

        // view
        public LGVNardiBoard m_board;
        public LGVBoardDice m_dice1;
        public LGVBoardDice m_dice2;
        public LGVNardiPanel m_panel;
        /// <summary>
        /// Null while no first-dice modal is open. createFirstDiceWindow fills it on demand, but
        /// firstDiceWindowTurn and firstDiceWindowMyTurn do not, so an offer has to open the window
        /// first.
        /// </summary>
        public LGVNardiFirstDice m_firstDice;

        public LGVNardi()
            : base()
        {
        }


        // ==================================================
        // private

        private void enter()
        {
            // Drops any earlier window reference so that the first-dice branch below opens a fresh
            // modal when one is needed.
            m_firstDice = null;

            m_board = LGVNardiBoard.board("game/nardi/LGVNardiBoard", this, "Board") as LGVNardiBoard;
            m_board.m_model = m_nardi.m_board;

            // The left seat is the one aligned DL or My. Each seat model is cast both ways with
            // as, so at most one cast of each pair is non-null, and the GetType tests below pick
            // which one to read.
            LGMGamePlace mPlace1 = placeLeft().m_model;
            LGMNardiPlace mPlace1_NardiPlace = mPlace1 as LGMNardiPlace;
            LGMNardiPlaceMy mPlace1_NardiPlaceMy = mPlace1 as LGMNardiPlaceMy;

            LGMGamePlace mPlace2 = placeRight().m_model;
            LGMNardiPlace mPlace2_NardiPlace = mPlace2 as LGMNardiPlace;
            LGMNardiPlaceMy mPlace2_NardiPlaceMy = mPlace2 as LGMNardiPlaceMy;

            // Both dice are hidden right after creation; the branch below sets their faces only
            // when a seat already holds a throw.
            m_dice1 = LGVBoardDice.dice("game/nardi/LGVNardiDice", this, "Dice1", 1);
            m_dice2 = LGVBoardDice.dice("game/nardi/LGVNardiDice", this, "Dice2", 2);
            hideDices();

            int valueDice1 = 0;
            int valueDice2 = 0;

            // This is an exact type test: a model whose type is LGMNardiPlace is read through that
            // cast, and any other model is read as LGMNardiPlaceMy.
            if (mPlace1.GetType() == typeof(LGMNardiPlace))
            {
                valueDice1 = mPlace1_NardiPlace.m_dice1;
                valueDice2 = mPlace1_NardiPlace.m_dice2;
            }
            else
            {
                valueDice1 = mPlace1_NardiPlaceMy.m_dice1;
                valueDice2 = mPlace1_NardiPlaceMy.m_dice2;
            }

            int valueDice3 = 0;
            int valueDice4 = 0;

            if (mPlace2.GetType() == typeof(LGMNardiPlace))
            {
                valueDice3 = mPlace2_NardiPlace.m_dice1;
                valueDice4 = mPlace2_NardiPlace.m_dice2;
            }
            else
            {
                valueDice3 = mPlace2_NardiPlaceMy.m_dice1;
                valueDice4 = mPlace2_NardiPlaceMy.m_dice2;
            }

            // A value of 0 means no throw. The left seat's pair wins, and the right seat's pair is
            // used only when the left has no complete pair. Example: left 0/0 and right 5/3 shows
            // 5 and 3.
            if (valueDice1 > 0 && valueDice2 > 0)
            {
                m_dice1.rollTo(valueDice1);
                m_dice2.rollTo(valueDice2);
            }
            else if (valueDice3 > 0 && valueDice4 > 0)
            {
                m_dice1.rollTo(valueDice3);
                m_dice2.rollTo(valueDice4);
            }
            else
            {
                // With no throw on the table, a first-dice roll in progress is restored instead.
                int valueFirstDice1 = 0;
                if (mPlace1.GetType() == typeof(LGMNardiPlace))
                {
                    valueFirstDice1 = mPlace1_NardiPlace.m_firstDice;
                }
                else
                {
                    valueFirstDice1 = mPlace1_NardiPlaceMy.m_firstDice;
                }

                int valueFirstDice2 = 0;
                if (mPlace2.GetType() == typeof(LGMNardiPlace))
                {
                    valueFirstDice2 = mPlace2_NardiPlace.m_firstDice;
                }
                else
                {
                    valueFirstDice2 = mPlace2_NardiPlaceMy.m_firstDice;
                }
                

                if (valueFirstDice1 > 0 && valueFirstDice2 > 0)
                {
                    // both first dice are out: no first-dice window, the colours and the panel still follow
                }
                else if (valueFirstDice1 > 0)
                {
                    // Only the left seat has its first die out, so the window opens with that
                    // value in the high-priority slot. If only the right seat has one, it goes to
                    // the low-priority slot below.
                    if (m_firstDice == null) createFirstDiceWindow();

                    m_firstDice.setHighPriorityDiceWithValue(valueFirstDice1, mPlace1);
                }
                else if (valueFirstDice2 > 0)
                {
                    if (m_firstDice == null) createFirstDiceWindow();

                    m_firstDice.setLowPriorityDiceWithValue(valueFirstDice2, mPlace2);
                }
            }

            // Runs on every path through enter, the no-dice case included, so the board and panel
            // colours match the seats before the panel is bound.
            setColor();
            

            // The panel binds to the game's panel model, whose left and right colours setColor has
            // just written.
            m_panel = LGVNardiPanel.panel("game/nardi/LGVNardiPanel", this, "Panel1");
            m_panel.m_model = m_nardi.m_panel;
        }


        // ==================================================
        // protected - virtual

        protected sealed override void onEnterAsCreator()
        {
        }
        protected sealed override void onLeaveAsCreator()
        {
        }

        protected sealed override void onEnterAsWaiter()
        {
        }
        protected sealed override void onLeaveAsWaiter()
        {
            // Entering as waiter builds nothing, so this teardown finds every field null and does
            // nothing.
            onDestroy();
        }

        protected sealed override void onEnterAsPlayer()
        {
            enter();
        }
        protected sealed override void onLeaveAsPlayer()
        {
            onDestroy();
        }

        protected sealed override void onEnterAsWatcher()
        {
            enter();
        }
        protected sealed override void onLeaveAsWatcher()
        {
            onDestroy();
        }

        protected sealed override void onDestroy()
        {
            // Each part is released only if present and its field is then nulled, so a repeated
            // call, or a call before enter, does nothing.
            if (m_board != null)
            {
                m_board.destroy();
                m_board = null;
            }

            if (m_firstDice != null)
            {
                // The modal is hidden rather than destroyed, and its reference is dropped.
                m_firstDice.hide();
                m_firstDice = null;
            }

            if (m_dice1 != null)
            {
                m_dice1.destroy();
                m_dice1 = null;
            }
            if (m_dice2 != null)
            {
                m_dice2.destroy();
                m_dice2 = null;
            }

            if (m_panel != null)
            {
                m_panel.destroy();
                m_panel = null;
            }
        }


        // ==================================================
        // public

        public void hideDices()
        {
            if (m_dice1 != null)
            {
                m_dice1.Hide();
            }
            if (m_dice2 != null)
            {
                m_dice2.Hide();
            }
        }

        // ==================================================
        // private

        private LGVGamePlace placeLeft()
        {
            // Only slots 1 and 2 of m_places are consulted. The first whose m_align is DL or My is
            // returned, and null comes back if neither matches.
            LGVGamePlace left = m_places[1];
            if (left.m_align.Equals("DL") || left.m_align.Equals("My"))
            {
                return left;
            }

            LGVGamePlace right = m_places[2];
            if (right.m_align.Equals("DL") || right.m_align.Equals("My"))
            {
                return right;
            }

            return null;
        }

        private LGVGamePlace placeRight()
        {
            // Mirrors placeLeft for the DR alignment. A My seat is never returned here, which is
            // why setColor casts the right seat straight to LGMNardiPlace.
            LGVGamePlace left = m_places[1];
            if (left.m_align.Equals("DR"))
            {
                return left;
            }

            LGVGamePlace right = m_places[2];
            if (right.m_align.Equals("DR"))
            {
                return right;
            }

            return null;
        }

        private void setColor()
        {
            LGVGamePlace LVPlaceLeft = placeLeft();
            if (LVPlaceLeft != null)
            {
                // The left seat's colour becomes the colour of the board model that LGVNardiBoard
                // is bound to, and is copied into the panel's left colour.
                LGMGamePlace mPlace = placeLeft().m_model;
                if (mPlace.GetType() == typeof(LGMNardiPlace)) m_nardi.m_board.m_color = ((LGMNardiPlace)mPlace).m_color;
                else m_nardi.m_board.m_color = ((LGMNardiPlaceMy)mPlace).m_color;

                m_nardi.m_panel.m_colorLeft = m_nardi.m_board.m_color;
            }

            LGVGamePlace LVPlaceRight = placeRight();
            if (LVPlaceRight != null)
            {
                LGMGamePlace mPlace = LVPlaceRight.m_model;

                // The right seat's colour feeds only the panel; the board follows the left seat.
                m_nardi.m_panel.m_colorRight = ((LGMNardiPlace)mPlace).m_color;
            }


            logMsg("<color=green><b>" +
                MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() +
                "</b></color> m_nardi.m_panel.m_colorLeft = " + m_nardi.m_panel.m_colorLeft +
                " m_nardi.m_panel.m_colorRight = " + m_nardi.m_panel.m_colorRight);
        }

        // ==================================================
        // public - virtual

        public sealed override void onStart()
        {
            base.onStart();

            // No other code shown sets m_nardi, so this must run before any seat hook that calls
            // enter or setColor.
            m_nardi = (LGMNardi)m_model;

            m_doesShowToolbar = false;
        }


        protected sealed override void onRoundBegin(bool begin)
        {
            // Colours are reapplied only when a round begins; the call with false is ignored.
            if (begin == false) return;

            setColor();
        }

        protected sealed override void onTurnOffer(LGMGamePlace place)
        {
        }
        protected sealed override void onTurnMake(bool make, LGMGamePlace place)
        {
        }

        protected sealed override void onRoundEnd(LGMGameRoundResult result)
        {
            // The panel model is cleaned first, and setColor then writes the colours into the
            // cleaned panel.
            m_nardi.m_panel.clean();

            setColor();
        }

        protected sealed override void onGameEnd(LGMGameResult result)
        {
        }

        private void createFirstDiceWindow()
        {
            // The window gets the game model and is shown as soon as it is created.
            m_firstDice = modalCreate("game/nardi/LGVNardiFirstDice", true) as LGVNardiFirstDice;
            m_firstDice.m_nardi = m_nardi;
            m_firstDice.show();
        }

        public void firstDiceWindowOfferToThePlace(LGMNardiPlace place)
        {
            // Opens the window if needed. With a local seat present, every LGMNardiPlace passed in
            // is an opponent and takes the low-priority slot, while the local seat reaches the
            // high slot through firstDiceWindowOfferToTheMyPlace. For watchers, the left seat
            // takes the high slot and the other seat the low one.
            if (m_firstDice == null) createFirstDiceWindow();

            if (m_nardi.placeMy() != null)
            {
                m_firstDice.lowPriorityOffer(place);
            }
            else
            {
                // Compares references with the left seat's model; the cast requires a watcher's
                // left seat to be a plain LGMNardiPlace.
                LGMNardiPlace mPlace = (LGMNardiPlace)placeLeft().m_model;
                if (place == mPlace)
                {
                    m_firstDice.highPriorityOffer(place);
                }
                else
                {
                    m_firstDice.lowPriorityOffer(place);
                }
            }

        }

        public void firstDiceWindowOfferToTheMyPlace(LGMNardiPlaceMy place)
        {
            if (m_firstDice == null) createFirstDiceWindow();

            m_firstDice.highPriorityOffer(place);
        }

        public void firstDiceWindowTurn(int value, LGMNardiPlace place, bool retry)
        {
            // Uses the same slot routing as firstDiceWindowOfferToThePlace, but the window is not
            // created here.
            if (m_nardi.placeMy() != null)
            {
                m_firstDice.lowPriorityTurnWithValue(value, retry, place);
            }
            else
            {
                LGMNardiPlace mPlace = (LGMNardiPlace)placeLeft().m_model;
                if (place == mPlace)
                {
                    m_firstDice.highPriorityTurnWithValue(value, retry, place);
                }
                else
                {
                    m_firstDice.lowPriorityTurnWithValue(value, retry, place);
                }
            }
        }

        public void firstDiceWindowMyTurn(int value, LGMNardiPlaceMy place, bool retry)
        {
            m_firstDice.highPriorityTurnWithValue(value, retry, place);
        }

        public void rollDices(int dices)
        {
            // dices packs both faces as tens and units, so 53 gives 5 and 3. This is the same
            // arithmetic LGMNardiPlaceMy.parseData applies to brick.
            int valueDice1 = dices / 10;
            int valueDice2 = dices % 10;

            m_dice1.animationRollTo(valueDice1);
            m_dice2.animationRollTo(valueDice2);
        }

        public void showVoteWindowWithRequestDoubledStakesOrRollForPlace(LGMNardiPlaceMy place)
        {
        }

        public void showMessageWindowWithDoubledStakesAcceptDeclineFromPlace(int info, LGMNardiPlace place)
        {
        }

        public void showVoteWindowWithOfferDoubledStakesForPlace(List<object> data)
        {
        }

        public void showMessageWindowWithDoubledStakesData(List<object> data)
        {
        }

        // ==================================================
        // modal windows

        protected override LGVGameModal modalRoundEnd(LGMGameRoundResult result)
        {
            // Returning null leaves the base class with no round-end window for nardi.
            return null;
        }
    }
}
