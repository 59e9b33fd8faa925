/*
 * Nardi game context: on load it keeps the "data.game.board" node of the incoming data in
 * m_dataNardi, and the data constructor clears that field before calling load.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Data;

namespace SELSALIO.Game.Nardi.Data
{
    public class LGMNardiContext : LGMGameContext
    {

        public LGData m_dataNardi;
        
        public LGMNardiContext() {
            m_dataNardi = null;
        }
        
        // LOAD FROM DATA
        public LGMNardiContext( LGMTable table, LGData data ) {
            m_dataNardi = null;
            load( table, data );
        }
        // LOAD FROM DATA
        protected sealed override void doLoad( LGMTable table, LGData data ) {
            m_dataNardi = data.node( "data.game.board" );
        }
        
    }
    
}
