/*
 * Board cell that classifies itself by id as bear-off or bar; isBearOff and isBar each combine the
 * two colour checks, and any other id is a plain point.
 */
using System;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Nardi
{
    // id=0 - дом белых, id=25 - дом черных, id=26 - белые на баре, id=27 - черные на баре
    public class LGMNardiCell : LGMBoardCell
    {
        
        public LGMNardiCell() {}
        
        public LGMNardiCell( Int32 id ) : base( id ) {}
        
        public bool isBearOff() {
            return isWhiteBearOff() || isBlackBearOff();
        }
        
        public bool isWhiteBearOff() {
            return m_id == 0;
        }
        
        public bool isBlackBearOff() {
            return m_id == 25;
        }
        
        public bool isBar() {
            return isWhiteBar() || isBlackBar();
        }
        
        public bool isWhiteBar() {
            return m_id == 26;
        }
        
        public bool isBlackBar() {
            return m_id == 27;
        }
        
    }
}
