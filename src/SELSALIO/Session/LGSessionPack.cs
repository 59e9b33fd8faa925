/*
 * Batches session requests into one pack: fromData wraps each child node of a received pack as a
 * request, and toString serializes outgoing requests under a pack element stamped with the
 * session's seq and, when the session is open, its sid and hsh. toXml renders any data tree as XML
 * with escaped attribute values.
 */
using System.Collections;
using System.Security;
using System.Text;
using SELSALIO.Common;

namespace SELSALIO.Session
{
    public class LGSessionPack : LGObject
    {
        protected ArrayList m_requests = new ArrayList();

        public static LGSessionPack lgPack()
        {
            return new LGSessionPack();
        }

        public static LGSessionPack fromString( string text )
        {
            return fromData( LGData.lgDataFromString( text ) );
        }

        public static LGSessionPack fromData( LGData data )
        {
            if ( data == null ) return null;
            LGSessionPack p = lgPack();
            for ( int i = 0; i < data.nodeCount(); ++i ) p.requestAdd( LGSessionRequest.lgRequest( data.node( i ) ) );
            return p;
        }

        public void requestAdd( LGSessionRequest r )    { m_requests.Add( r ); }
        public int requestCount()                       { return m_requests.Count; }
        public LGSessionRequest request( int i )        { return (LGSessionRequest)m_requests[ i ]; }

        public string toString()
        {
            LGSession s = LGApplication.app().session();
            LGData p = new LGData( "pack" );
            p.attrAddInt( "seq", s.seq( true ) );
            if ( s.isOpen() )
            {
                p.attrAdd( "sid", s.sid() );
                p.attrAdd( "hsh", s.hsh() );
            }
            // cmd() writes each request's current id into its command before the command is added.
            for ( int i = 0; i < m_requests.Count; ++i ) p.nodeAdd( request( i ).cmd() );
            return toXml( p );
        }

        public static string toXml( LGData d )
        {
            StringBuilder s = new StringBuilder( "<" + d.name() );
            for ( int i = 0; i < d.attrCount(); ++i )
                s.Append( " " + d.attr( i ) + "=\"" + SecurityElement.Escape( d.attrStr( d.attr( i ) ) ) + "\"" );
            // A node without children is closed in place, for example <pack seq="5"/>; otherwise
            // its children are written recursively between the open and close tags.
            if ( d.nodeCount() == 0 ) return s.Append( "/>" ).ToString();
            s.Append( ">" );
            for ( int i = 0; i < d.nodeCount(); ++i ) s.Append( toXml( d.node( i ) ) );
            return s.Append( "</" + d.name() + ">" ).ToString();
        }
    }
}
