/*
 * Holds the local player's seat state for nardi (colour, first die, current throw and doubling
 * flags) and sends that player's actions as small turn records. parseData fills the state from a
 * game node. clear resets round data only when no round is running, and resets colour and game
 * score only when no game is running. Offers are answered at once while m_auto is set. Each turn
 * method builds one turn node carrying a single attribute and passes it to the adapter helper's
 * gameTurnMake.
 */
using System.Linq;
using System.Reflection;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Turn;

namespace SELSALIO.Game.Nardi.Place
{
    public class LGMNardiPlaceMy : LGMGamePlaceMy
    {
        /// <summary>
        /// Both constructors and onCreate set this to true, and nothing shown changes it. While it
        /// is true every offer method replies immediately; while it is false the offer methods do
        /// nothing.
        /// </summary>
        public bool m_auto;

        public int m_color;

        /// <summary>
        /// Non-zero once the first die is out; LGVNardi.enter treats 0 as not yet rolled.
        /// </summary>
        public int m_firstDice;
        /// <summary>
        /// The current throw split into two faces. LGVNardi.enter shows them only when both are
        /// above 0.
        /// </summary>
        public int m_dice1, m_dice2;

        public bool m_doublingCube;
        public bool m_doublingOffered;

        public LGMNardiPlaceMy()
        {
            m_auto = true;

            m_color = 0;

            m_firstDice = 0;
            
            m_dice1 = 0;
            m_dice2 = 0;

            m_doublingCube = false;
            m_doublingOffered = false;
        }

        public LGMNardiPlaceMy(int id, LGMPlace place, LGMUser user)
            : base(id, place, user)
        {
            m_auto = true;

            m_color = 0;

            m_firstDice = 0;

            m_dice1 = 0;
            m_dice2 = 0;

            m_doublingCube = false;
            m_doublingOffered = false;
        }

        // ==================================================
        // protected - virtual

        protected sealed override void onSetView()
        {
        }

        protected sealed override bool onCreate()
        {
            // A new seat is marked occupied and reset to defaults before clear applies the round
            // and game rules.
            m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupy;

            m_auto = true;

            m_color = 0;

            m_firstDice = 0;

            m_dice1 = 0;
            m_dice2 = 0;

            m_doublingCube = false;
            m_doublingOffered = false;

            clear();

            return true;
        }

        protected sealed override void onDestroy()
        {
            clear();
        }

        protected sealed override void onClear()
        {
            // Round values survive a clear while a round is running. Example: a clear in mid-round
            // keeps m_dice1 and m_dice2, and once the round stops they drop to 0.
            if (m_game.isRoundRun() == false)
            {
                m_scoreRound = 0;

                m_firstDice = 0;

                m_dice1 = 0;
                m_dice2 = 0;

                m_doublingCube = false;
                m_doublingOffered = false;
            }

            // Colour and game score reset only between games, so a player keeps the same colour
            // across rounds.
            if (m_game.isGameRun() == false)
            {
                m_scoreGame = 0;

                m_color = 0;
            }
        }

        protected sealed override void onPlayerEnter(LGMGameUser user)
        {
            clear();
        }

        protected sealed override void onPlayerLeave(LGMGameUser user)
        {
            clear(0.1f);
        }


        protected sealed override void onGameEnd()
        {
        }

        protected sealed override void onRoundEnd()
        {
            clear(1.5f);
        }

        protected sealed override void onTimerUpdate()
        {
            base.onTimerUpdate();

            LGMNardi nardi = (LGMNardi)m_game;
            // The panel's left highlight follows this seat's running flag, which matches LGVNardi
            // placing the local seat on the left.
            nardi.m_panel.m_selectLeft = m_place.m_running;
        }


        public void parseData(LGData data)
        {
            LGData dataGame = data.node("game");

            // color is read without an isAttr check. Every other field is optional and keeps its
            // previous value when the attribute is absent.
            m_color = dataGame.attrInt("color");

            if (dataGame.isAttr("scoreraund")) m_scoreRound = dataGame.attrInt("scoreraund");
            if (dataGame.isAttr("score")) m_scoreGame = dataGame.attrInt("score");
            if (dataGame.isAttr("firstbrick")) m_firstDice = dataGame.attrInt("firstbrick");
            if (dataGame.isAttr("brick"))
            {
                // brick packs two faces as tens and units, so 64 gives 6 and 4.
                int value = dataGame.attrInt("brick");
                m_dice1 = value / 10;
                m_dice2 = value % 10;
            }
        }

        /// <summary>
        /// offerFirstDice, offerDice and offerNoStep each send their matching turn at once when
        /// m_auto is set.
        /// </summary>
        public void offerFirstDice()
        {
            logMsg(MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString());

            if (m_auto)
            {
                turnFirstDice();
            }
            else
            {
            }
        }

        public void offerDice()
        {
            logMsg(MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString());

            if (m_auto)
            {
                turnDice();
            }
            else
            {
            }
        }

        public void offerNoStep()
        {
            logMsg(MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString());

            if (m_auto)
            {
                turnCommit();
            }
            else
            {
            }
        }

        public void turnFirstDice()
        {
            logMsg(MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString());

            // Each turn node carries one attribute with the value 1, except that turnDoubledStakes
            // passes its flag through unchanged.
            LGData dataTurn = new LGData("turn");
            dataTurn.attrAddInt("firstbrick", 1);

            ((ILGGameCentralized2)m_game.m_adapterHelper).gameTurnMake(dataTurn);
        }

        public void turnDoubledStakes(int flag)
        {
            logMsg(MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() + " flag - " + flag + " stake - " + ((LGMNardi)m_game).m_stake);

            LGData dataTurn = new LGData("turn");
            dataTurn.attrAddInt("upstake", flag);

            ((ILGGameCentralized2)m_game.m_adapterHelper).gameTurnMake(dataTurn);
        }

        public void turnDice()
        {
            logMsg(MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString());

            LGData dataTurn = new LGData("turn");
            dataTurn.attrAddInt("brick", 1);

            ((ILGGameCentralized2)m_game.m_adapterHelper).gameTurnMake(dataTurn);
        }

        public void turnMoveFrom(int from, int to)
        {
            logMsg(MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() + " from = " + from + " to = " + to);

            LGData dataTurn = new LGData("turn");

            // When isLong() is false, a start of 26 or 27 (the indexes LGVNardiBoard uses for the
            // bar cells) is sent as 25. A target of 25 is sent as 0 in every game. Example: 27 to
            // 25 in such a game is sent as begin 25, end 0.
            if (((LGMNardi)m_game).isLong() == false)
            {
                if (from == 26 || from == 27) from = 25;
            }

            dataTurn.attrAddInt("begin", from);
            if (to == 25) to = 0;
            dataTurn.attrAddInt("end", to);

            ((ILGGameCentralized2)m_game.m_adapterHelper).gameTurnMake(dataTurn);
        }

        public void turnCommit()
        {
            logMsg(MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString());

            LGData dataTurn = new LGData("turn");
            dataTurn.attrAddInt("commit", 1);

            ((ILGGameCentralized2)m_game.m_adapterHelper).gameTurnMake(dataTurn);
        }

        public void turnRollback()
        {
            logMsg(MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString());

            LGData dataTurn = new LGData("turn");
            dataTurn.attrAddInt("rollback", 1);

            ((ILGGameCentralized2)m_game.m_adapterHelper).gameTurnMake(dataTurn);
        }
    }
}
