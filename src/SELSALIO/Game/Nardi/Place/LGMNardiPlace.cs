/*
 * Nardi seat model holding the player's colour, first-roll die, current dice and doubling flags.
 * parseData fills these from the server's "game" node. clear() resets round fields only while no
 * round runs, and resets score and colour only while no game runs. Each timer update mirrors the
 * seat's running flag into the panel's left or right selection.
 */
using System;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Nardi.Place
{
    public class LGMNardiPlace : LGMGamePlace
    {
        #region ACCESSORS
        
        // данные вышедшие в конец последнего раунда:
        public int m_color;
        public int m_firstDice;
        public int m_dice1;
        public int m_dice2;
        public bool m_doublingCube;
        public bool m_doublingOffered;
        
        #endregion
        
        #region AFTER CREATION
        
        public LGMNardiPlace() {
            m_color = 0;
            m_firstDice = 0;
            m_dice1 = 0;
            m_dice2 = 0;
            m_doublingCube = false;
            m_doublingOffered = false;
        }
        
        public LGMNardiPlace( Int32 id, LGMPlace place, LGMUser user ) : base( id, place, user ) {
            m_color = 0;
            m_firstDice = 0;
            m_dice1 = 0;
            m_dice2 = 0;
            m_doublingCube = false;
            m_doublingOffered = false;
        }
        
        #endregion
    
        #region CREATION/DESTOYING
        
        protected sealed override void onSetView() {
        }
        
        protected sealed override bool onCreate() {
            m_color = 0;
            m_firstDice = 0;
            m_dice1 = 0;
            m_dice2 = 0;
            m_doublingCube = false;
            m_doublingOffered = false;
            clear();
            return true;
        }
        
        protected sealed override void onDestroy() {
            clear();
        }
        
        /// <summary>
        /// Between rounds of a running game, dice and round score reset but colour and game score
        /// survive.
        /// </summary>
        protected sealed override void onClear() {
            if( !m_game.isRoundRun() ) {
                m_scoreRound = 0;
                m_firstDice = 0;
                m_dice1 = 0;
                m_dice2 = 0;
                m_doublingCube = false;
                m_doublingOffered = false;
            }
            if( !m_game.isGameRun() ) {
                m_scoreGame = 0;
                m_color = 0;
            }
        }
        
        #endregion

        #region HANDLERS

        protected sealed override void onPlayerEnter( LGMGameUser user ) {
            clear();
        }

        protected sealed override void onPlayerLeave( LGMGameUser user ) {
            clear( 0.1f );
        }

        protected sealed override void onGameEnd() {
        }

        protected sealed override void onRoundEnd() {
            clear( 1.5f );
        }
        
        /// <summary>
        /// A seat aligned "DL" drives the panel's left selection and one aligned "DR" drives the
        /// right. Because the flags are linked, a running seat unselects the other side, and other
        /// alignments change nothing.
        /// </summary>
        protected sealed override void onTimerUpdate() {
            base.onTimerUpdate();
            LGVGamePlace view = m_view;
            if( view.m_align.Equals( "DL" ) ) (m_game as LGMNardi).m_panel.m_selectLeft = m_place.m_running;
            else if( view.m_align.Equals( "DR" ) ) (m_game as LGMNardi).m_panel.m_selectRight = m_place.m_running;
        }
        
        #endregion

        #region UTILITY
        
        /// <summary>
        /// The "game" node must exist and its colour is always read; the other attributes apply
        /// only when present. "brick" packs both dice as two decimal digits, so 53 gives m_dice1 5
        /// and m_dice2 3.
        /// </summary>
        public void parseData( LGData data ) {
            LGData d = data.node( "game" );
            m_color = d.attrInt( "color" );
            if( d.isAttr( "scoreraund" ) ) m_scoreRound = d.attrInt( "scoreraund" );
            if( d.isAttr( "score" ) ) m_scoreGame = d.attrInt( "score"  );
            if( d.isAttr( "firstbrick" ) ) m_firstDice = d.attrInt( "firstbrick" );
            if( d.isAttr( "brick" ) ) {
                Int32 dice = d.attrInt( "brick" );
                m_dice1 = dice/10;
                m_dice2 = dice%10;
            }
        }
        #endregion UTILITY
        
    }
}
