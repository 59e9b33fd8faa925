/*
 * Nardi chip that passes its cell id and colour straight to LGMShashka.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Nardi
{
    public class LGMNardiShashka : LGMShashka
    {
        
        public LGMNardiShashka( int sid, int color ) : base( sid, color ) {}
    }

}
