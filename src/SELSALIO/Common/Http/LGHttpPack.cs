/*
 * Sends a session pack as text over HTTP and pairs each request with a reply entry whose type
 * starts with "msg_" and whose id is the same. A request takes the matched message, or the
 * errorPack code when there is no match or the match has no message. The callback then fires once,
 * with the first request of the pack as its data. clean drops the stored response bytes.
 */
using System.Text;
using SELSALIO.Common.Events;
using SELSALIO.Session;

namespace SELSALIO.Common.Http
{
    public class LGHttpPack : LGHttpData
    {
        public static int errorPack = 1001;

        public void queryPack( string url, LGSessionPack pack, LGCallback cb )
        {
            send( url, pack.toString(), error =>
            {
                // An absent response leaves reply null, so the loop below gives every request the
                // errorPack code.
                LGSessionPack reply = m_response == null ? null : LGSessionPack.fromString( Encoding.UTF8.GetString( m_response ) );
                for ( int i = 0; i < pack.requestCount(); ++i )
                {
                    LGSessionRequest r = pack.request( i );
                    LGSessionRequest a = null;
                    for ( int j = 0; reply != null && j < reply.requestCount(); ++j )
                    {
                        // The scan does not stop at a match, so when several reply entries match,
                        // the last one wins.
                        if ( reply.request( j ).type().StartsWith( "msg_" ) && reply.request( j ).m_id == r.m_id ) a = reply.request( j );
                    }
                    if ( a != null && a.msg() != null ) r.msgSet( a.msg() );
                    else r.errorSet( errorPack );
                }
                cb.execute( LGEvent.lgEvent( string.Empty, error, this, pack.request( 0 ) ) );
            } );
        }

        public void clean()
        {
            m_response = null;
        }
    }
}
