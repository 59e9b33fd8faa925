/*
 * Nardi board whose cells are LGMNardiCell objects with ids 0 to length-1, with accessors for the
 * fixed bear-off and bar ids. When a step ends, the move goes to the local player's place. When
 * all steps end, the game's m_animate drops, which releases the next queued turn or offer.
 */
using System;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Nardi.Place;

namespace SELSALIO.Game.Nardi
{
    public class LGMNardiBoard : LGMBoard
    {
        
        public LGMNardiBoard() : base() {}
        
        public LGMNardiBoard( Int32 length ) : base( length ) {}
        
        #region CREATION/DESTOYING
        
        protected sealed override bool onCreate() {
            for( int i = 0; i < m_length; i++ )  {
                LGMNardiCell cell = new LGMNardiCell( i );
                cell.m_board = this;
                m_cells.Add( cell );
            }
            return true;
        }
        
        #endregion
        
        public LGMBoardCell whiteBearOffCell() {
            return cell( 0 );
        }

        public LGMBoardCell blackBearOffCell() {
            return cell( 25 );
        }
        
        /// <summary>
        /// Cells 26 and 27 exist only on the 28-cell board used by the non-long variant.
        /// </summary>
        public LGMBoardCell whiteBarCell() {
            return cell( 26 );
        }
        
        public LGMBoardCell blackBarCell() {
            return cell( 27 );
        }
        
        /// <summary>
        /// Expects a local place of type LGMNardiPlaceMy.
        /// </summary>
        protected sealed override void onStepEnd( int from, int to ) {
            LGMNardiPlaceMy nardiPlaceMy = m_model.placeMy() as LGMNardiPlaceMy;
            nardiPlaceMy.turnMoveFrom( from, to );
        }
        
        protected sealed override void doOnTheEndOfSteps( LGEvent e ) {
            (m_model as LGMNardi).m_animate--;
        }
        
    }
}
