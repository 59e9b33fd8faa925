/*
 * Runs the modal that settles which of two places moves first: each side throws one die, the
 * higher value wins and a tie forces another throw. Public methods called from outside mark flags
 * on the last entry of m_states, and dice roll start and stop events update its first entry.
 * m_states is a queue of rounds: a retry appends a fresh one, and m_dice1Values and m_dice2Values
 * hold values in the same order. A timer started in onShow reads the first round, drives the dice,
 * shows the result, then after a pause drops the round or hides the modal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Modal;
using LGU = SELSALIO.Common.LGUtils;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Nardi
{
    public class LGVNardiFirstDice : LGVGameModal
    {
        /// <summary>
        /// Bit flags combined inside one round's entry, so a round can carry, for example, both
        /// Dice1Stopped and LowPriorityTurn at once; None is zero and makes every flag test false.
        /// </summary>
        enum LGNardiFirstDiceState
        {
            LGNardiFirstDiceStateNone = 0,
            LGNardiFirstDiceStateHighPriorityOffer                = 1 << 1,
            LGNardiFirstDiceStateLowPriorityOffer                 = 1 << 2,
            LGNardiFirstDiceStateHighPriorityTurn             = 1 << 3,
            LGNardiFirstDiceStateDice1Started                = 1 << 4,
            LGNardiFirstDiceStateDice1Stopped                = 1 << 5,
            LGNardiFirstDiceStateLowPriorityTurn             = 1 << 6,
            LGNardiFirstDiceStateDice2Started                = 1 << 7,
            LGNardiFirstDiceStateDice2Stopped                = 1 << 8,
            LGNardiFirstDiceStateRetry                        = 1 << 9,
            LGNardiFirstDiceStateWin                            = 1 << 10
        }

        /// <summary>
        /// Owning game model; its m_animate counter is raised while this modal is shown and lowered
        /// on hide, and its m_nardi.m_firstDice reference is cleared on hide.
        /// </summary>
        public LGMNardi m_nardi;

        /// <summary>
        /// One flag set per throw round: index 0 is the round resolved on screen, the last index is
        /// the round incoming calls update. The helpers below use First or Last, which throw on an
        /// empty list, so it must hold at least one entry while the modal runs.
        /// </summary>
        List <LGNardiFirstDiceState> m_states;
        UILabel m_title;
        UILabel m_message;
        LGVBoardDice m_dice1;
        LGVBoardDice m_dice2;
        /// <summary>
        /// Thrown values per round for the high- and low-priority sides, read from index 0 by the
        /// timer and removed together with the matching round.
        /// </summary>
        List <int> m_dice1Values;
        List <int> m_dice2Values;
        /// <summary>
        /// Places whose user nick is announced in the win message for each side.
        /// </summary>
        LGMGamePlace m_place1;
        LGMGamePlace m_place2;
        /// <summary>
        /// Timer readings at which a tie or a win was shown; the timer waits a fixed amount past
        /// them before retrying or hiding.
        /// </summary>
        float m_retryTime = 0.0f;
        float m_winTime = 0.0f;

        protected override void onCreate()
        {
            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color>");

            m_states = new List<LGNardiFirstDiceState>();
            m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateNone);

            m_dice1 = LGVBoardDice.dice("game/nardi/LGVNardiDice", this, "Dice1", 1);
            m_dice2 = LGVBoardDice.dice("game/nardi/LGVNardiDice", this, "Dice2", 2);

            // Scales both dice so the dice animation's height matches the Dice1 placeholder; a
            // 60-high placeholder and a 120-high animation give a factor of 0.5 on both axes.
            var h1 = find<UIWidget>("Dice1").height;
            var h2 = m_dice1.find<UIWidget>("dice_anim").height;
            var s = (float)h1 / (float)h2;
            m_dice1.scaleTo(s, s);
            m_dice2.scaleTo(s, s);
            
            m_dice1.Hide();
            m_dice2.Hide();
            bringSubviewToFront(m_dice1);
            bringSubviewToFront(m_dice2);

            setSubviewHeight(GetComponentInParent<UIWidget>().depth);

            m_dice1Values = new List<int>();
            m_dice2Values = new List<int>();

            m_title = find<UILabel>("Title");
            m_message = find<UILabel>("Message");

            // clean writes to m_message, so it can run only after the labels have been found.
            clean();

            m_title.text = localizable("nardi.nardi_first_dice_title", "Nardi First Dice");
            m_message.text = localizable("nardi.nardi_first_dice_message_waiting", "Waiting...");

            eventUnsignAll();
            // Both events carry the die number, 1 or 2, in m_data.
            eventSign("LG_EVENT_ROLL_DICE_START", startRollingDice);
            eventSign("LG_EVENT_ROLL_DICE_STOP", stopRollingDice);

        }

        protected override void onHide()
        {
            // Balances the increment in onShow, so the game's m_animate counter includes this
            // modal only while it is visible.
            m_nardi.m_animate--;

            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + " m_nardi.m_animate = " + m_nardi.m_animate + " m_nardi.m_nardi = " + m_nardi.m_nardi);

            eventUnsign("LG_EVENT_ROLL_DICE_START", startRollingDice);
            eventUnsign("LG_EVENT_ROLL_DICE_STOP", stopRollingDice);

            // After this the round list is empty and the dice views are destroyed; onShow
            // recreates neither, so no state method may run on this instance afterwards.
            m_states.Clear();
            m_dice1.destroy();
            m_dice2.destroy();
            m_dice1Values.Clear();
            m_dice2Values.Clear();
            clean();

            m_nardi.m_nardi.m_firstDice = null;
        }

        protected override void onShow()
        {
            m_nardi.m_animate++;

            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_nardi.m_animate = " + m_nardi.m_animate);

            // The event name includes the game object's name, so each modal instance registers its
            // own onTimer2 timer under a distinct name.
            LGApplication.app().manager().eventSign(this, "LGVNardiFirstDice" + gameObject.name, onTimer2);
            LGApplication.app().manager().eventSchedule(this, "LGVNardiFirstDice" + gameObject.name, 0, 1000, 1000);

        }

        /// <summary>
        /// Resets the message and both timestamps; called on create, on hide and before each retry
        /// round.
        /// </summary>
        void clean()
        {
            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color>");

            m_message.text = string.Empty;
            m_retryTime = 0f;
            m_winTime = 0f;
        }


        /// <summary>
        /// ORs a flag into the last round, the one incoming calls are filling.
        /// </summary>
        void addToLastState(LGNardiFirstDiceState state)
        {
            var s = m_states.Last();
            s |= state;
            m_states[m_states.Count - 1] = s;
        }

        /// <summary>
        /// XOR toggles the flag, so it is removed only when the round already carries it; on a
        /// round without it the flag would be set instead.
        /// </summary>
        void delFromLastState(LGNardiFirstDiceState state)
        {
            var s = m_states.Last();
            s ^= state;
            m_states[m_states.Count - 1] = s;
        }

        /// <summary>
        /// Replaces every flag of the last round with the given one.
        /// </summary>
        void setLastState(LGNardiFirstDiceState state)
        {
            m_states[m_states.Count - 1] = state;
        }

        /// <summary>
        /// These three mirror the Last helpers on index 0, the round currently on screen, which
        /// dice events and the timer update.
        /// </summary>
        void addToFirstState(LGNardiFirstDiceState state)
        {
            var s = m_states.First();
            s |= state;
            m_states[0] = s;
        }

        void delFromFirstState(LGNardiFirstDiceState state)
        {
            var s = m_states.First();
            s ^= state;
            m_states[0] = s;
        }

        void setFirstState(LGNardiFirstDiceState state)
        {
            m_states[0] = state;
        }

        /// <summary>
        /// Marks that the high-priority side is offered its throw and records its place. Only a
        /// place whose runtime type is exactly LGMNardiPlaceMy, not a subclass, is told to turn the
        /// first die; the modal is shown on the first offer from either side.
        /// </summary>
        public void highPriorityOffer(LGMGamePlace place)
        {
            addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityOffer);
            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + " m_nardi.m_animate = " + m_nardi.m_animate);

            m_place1 = place;
            if(place.GetType() == typeof(Place.LGMNardiPlaceMy))
            {
                (place as Place.LGMNardiPlaceMy).turnFirstDice();
            }

            if(!isShow())
            {
                show();
            }
        }

        /// <summary>
        /// Low-priority counterpart of highPriorityOffer, storing the place for the second die
        /// without asking it to act.
        /// </summary>
        public void lowPriorityOffer(LGMGamePlace place)
        {
            addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityOffer);
            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + " m_nardi.m_animate = " + m_nardi.m_animate);

            m_place2 = place;

            if(!isShow())
            {
                show();
            }
        }

        /// <summary>
        /// Swaps the offer flag for the turn flag on the last round and queues the value for die 1.
        /// With retry true an empty round is appended after that update, so later calls fill the
        /// new round while the timer still resolves the earlier one; values stay aligned with
        /// rounds by their order.
        /// </summary>
        public void highPriorityTurnWithValue(int value, bool retry, LGMGamePlace place)
        {
            delFromLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityOffer);
            addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn);

            if(retry)
            {
                m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateNone);
            }

            m_dice1Values.Add(value);

            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + " m_nardi.m_animate = " + m_nardi.m_animate + " value = " + value + " retry = " + retry);
        }

        /// <summary>
        /// Same as highPriorityTurnWithValue for the low-priority side and die 2.
        /// </summary>
        public void lowPriorityTurnWithValue(int value, bool retry, LGMGamePlace place)
        {
            delFromLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityOffer);
            addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn);

            if(retry)
            {
                m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateNone);
            }

            m_dice2Values.Add(value);

            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + " m_nardi.m_animate = " + m_nardi.m_animate + " value = " + value + " retry = " + retry);
        }

        /// <summary>
        /// Handles the roll start event; m_data must be a boxed int or the cast throws. Die 1 moves
        /// the first round from HighPriorityTurn to Dice1Started, which stops the timer from
        /// re-issuing its animation; die 2 does the same with LowPriorityTurn; any other number is
        /// only logged.
        /// </summary>
        void startRollingDice(LGEvent e)
        {
            var dice = (int)e.m_data;

            if(dice == 1)
            {
                delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn);
                addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Started);
            }
            else if(dice == 2)
            {
                delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn);
                addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Started);
            }

            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + " m_nardi.m_animate = " + m_nardi.m_animate + " dice = " + dice);
        }

        /// <summary>
        /// Handles the roll stop event: Started becomes Stopped for that die on the first round and
        /// the die is raised above the other view. Dice1Stopped lets the timer start die 2 once
        /// LowPriorityTurn is present, and Dice2Stopped triggers the comparison.
        /// </summary>
        void stopRollingDice(LGEvent e)
        {
            var dice = (int)e.m_data;

            if(dice == 1)
            {
                delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Started);
                addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped);
                bringSubviewToFront(m_dice1);
                
            }
            else if(dice == 2)
            {
                delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Started);
                addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Stopped);
                bringSubviewToFront(m_dice2);
            }            

            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + " m_nardi.m_animate = " + m_nardi.m_animate + " dice = " + dice);


        }

        /// <summary>
        /// Sets a known high-priority value without the offer and turn steps: the last round
        /// becomes Dice1Stopped alone and the die is set with rollTo instead of the timer's
        /// animationRollTo, so the timer goes straight to die 2 once the low side's turn arrives.
        /// </summary>
        public void setHighPriorityDiceWithValue(int value, LGMGamePlace place)
        {
            setLastState (LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped);

            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_nardi.m_animate = " + m_nardi.m_animate + " value = " + value);

            m_place1 = place;

            m_dice1Values.Add (value);

            if(m_dice1 != null)
            {
                m_dice1.rollTo (value);
            }

            if(!isShow())
            {
                show();
            }
        }
        
        /// <summary>
        /// Adds LowPriorityTurn to the last round and queues the value; it leaves die 2 alone, and
        /// the timer animates it once the round also has Dice1Stopped.
        /// </summary>
        public void setLowPriorityDiceWithValue(int value, LGMGamePlace place)
        {
            addToLastState (LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn);

            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_nardi.m_animate = " + m_nardi.m_animate + " value = " + value);

            m_place2 = place;

            m_dice2Values.Add (value);

            if(!isShow())
            {
                show();
            }
        }


        /// <summary>
        /// Runs on each scheduled tick and moves the first round forward by at most one step.
        /// </summary>
        void onTimer2(LGEvent e)
        {
            // Elapsed time since m_openTime divided by 1000; a difference of 4500 gives 4.5, the
            // scale of the 2 and 3 waits below.
            var timeValue = (LGCommon.now() - m_openTime) / 1000.0f;

            // Read once at the start of the tick, so Retry or Win set further down is acted on
            // only at the next tick.
            var firstState = m_states.First();

            // A side with no queued value compares as 0.
            var dice1 = 0;
            if(m_dice1Values.Count > 0)
            {
                dice1 = m_dice1Values.First();
            }

            var dice2 = 0;
            if(m_dice2Values.Count > 0)
            {
                dice2 = m_dice2Values.First();
            }

            logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + " m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + timeValue);

            // While the first round still has HighPriorityTurn the animation is requested on every
            // tick, until startRollingDice for die 1 removes that flag.
            if((firstState & LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn) != 0)
            {
                logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + ", animationRollTo 1 m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + timeValue);

                if (m_dice1 != null)
                {
                    m_dice1.animationRollTo (dice1);
                }
            }
            else if ((firstState & LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped) != 0 
                && (firstState & LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn) != 0)
            {
                logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + ", animationRollTo 2 m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + timeValue);

                // Die 2 is animated only after die 1 has stopped and the low-priority turn has
                // arrived, again on every tick until its start event clears LowPriorityTurn.
                if (m_dice2 != null)
                {
                    m_dice2.animationRollTo (dice2);
                }
            }
            else if((firstState & LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Stopped) != 0)
            {
                // Equal values reset the first round to Retry alone and record the time; for 4
                // against 4 the message reads Retry and the wait counts from this tick's time.
                if(dice1 == dice2)
                {
                    m_message.text = localizable("nardi.nardi_first_dice_message_retry", "Retry");
                    m_retryTime = timeValue;
                    setFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateRetry);
                    logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + ", ready to retry m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + timeValue);
                }
                else if(dice1 > dice2)
                {
                    // A higher die 1 wins for the high-priority place: the whole queue, including
                    // any round appended by a retry, is replaced by a single Win round and both
                    // value lists are emptied, so later rounds are dropped.
                    m_message.text = localizable("nardi.nardi_first_dice_message_win", string.Empty) + m_place1.m_user.m_user.m_nick + "!";
                    m_winTime = timeValue;
                    m_states.Clear();
                    m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateWin);
                    m_dice1Values.Clear();
                    m_dice2Values.Clear();
                    logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + ", 1 win m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + timeValue);

                }
                else
                {
                    // Otherwise die 2 is higher, for example 5 against 3, and the low-priority
                    // place's nick is announced the same way.
                    m_message.text = localizable("nardi.nardi_first_dice_message_win", string.Empty) + m_place2.m_user.m_user.m_nick + "!";
                    m_winTime = timeValue;
                    m_states.Clear();
                    m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateWin);
                    m_dice1Values.Clear();
                    m_dice2Values.Clear();
                    logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + ", 2 win m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + timeValue);

                }
            }


            // Two units after a tie the round on screen and its first values are removed so the
            // round appended by a retry turn becomes first, with both dice hidden and the waiting
            // text. Example: Retry recorded at 5.0 is acted on at the first tick reading 7.0 or
            // later.
            if((firstState & LGNardiFirstDiceState.LGNardiFirstDiceStateRetry) != 0)
            {
                logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + ", retry? m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + timeValue);

                if(m_retryTime + 2.0f <= timeValue)
                {
                    clean();
                    m_states.RemoveAt(0);
                    m_dice1Values.RemoveAt(0);
                    m_dice2Values.RemoveAt(0);
                    m_dice1.Hide();
                    m_dice2.Hide();
                    m_message.text = localizable("nardi.nardi_first_dice_message_waiting", "Waiting...");

                    logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + ", retry m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + timeValue);

                }
            }
            else if(firstState == LGNardiFirstDiceState.LGNardiFirstDiceStateWin)
            {
                logMsg("<color=brown><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> m_state = " + print() + ", hide? m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + timeValue);
               
                // Win is matched exactly, not as a flag; the modal hides three units after the
                // result, for example at 13.0 or later for a win shown at 10.0, and onHide then
                // releases everything.
                if(m_winTime + 3f <= timeValue)
                {
                    hide();
                }
            }
        }


        /// <summary>
        /// Builds log text of all rounds in queue order, each followed by a bar separator.
        /// </summary>
        string print()
        {
            var result = string.Empty;

            foreach(var i in m_states)
            {
                result += print(i) + " | ";
            }

            return result;
        }

        /// <summary>
        /// Lists the names of the flags set in one round, each ending with a semicolon; None yields
        /// an empty string.
        /// </summary>
        string print(LGNardiFirstDiceState state)
        {

            var result = string.Empty;

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityOffer) != 0)
            {
                result += "LGNardiFirstDiceStateHighPriorityOffer;";
            }

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityOffer) != 0)
            {
                result += "LGNardiFirstDiceStateLowPriorityOffer;";
            }

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn) != 0)
            {
                result += "LGNardiFirstDiceStateHighPriorityTurn;";
            }

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Started) != 0)
            {
                result += "LGNardiFirstDiceStateDice1Started;";
            }

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped) != 0)
            {
                result += "LGNardiFirstDiceStateDice1Stopped;";
            }

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn) != 0)
            {
                result += "LGNardiFirstDiceStateLowPriorityTurn;";
            }

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Started) != 0)
            {
                result += "LGNardiFirstDiceStateDice2Started;";
            }

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Stopped) != 0)
            {
                result += "LGNardiFirstDiceStateDice2Stopped;";
            }

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateRetry) != 0)
            {
                result += "LGNardiFirstDiceStateRetry;";
            }

            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateWin) != 0)
            {
                result += "LGNardiFirstDiceStateWin;";
            }



            return result;
        }
    }

}
