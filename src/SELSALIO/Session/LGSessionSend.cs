/*
 * Extension giving LGSession a two-argument sendServer that passes null for the remaining two
 * arguments.
 */
using SELSALIO.Common;

namespace SELSALIO.Session
{
    public static class LGSessionSend
    {
        public static bool sendServer( this LGSession s, string path, LGData data )
        {
            return s.sendServer( path, data, null, null );
        }
    }
}
