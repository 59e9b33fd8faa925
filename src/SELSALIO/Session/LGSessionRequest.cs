/*
 * Wraps one command or message exchanged with the server. Outgoing requests are built from a type,
 * path and data, and the current m_id is written into the command whenever cmd() is read; incoming
 * packets keep their id, and for msg_ packets the first child becomes the message. Error state
 * lives in the message.
 */
using SELSALIO.Common;

namespace SELSALIO.Session
{
    public class LGSessionRequest : LGObject
    {
        public int m_id;

        protected LGData m_cmd;
        protected LGData m_msg;
        protected LGCallback m_cb;
        protected bool m_complete;

        public static LGSessionRequest lgRequest( string type, string path, LGData data )
        {
            LGSessionRequest r = new LGSessionRequest();
            r.m_cmd = new LGData( type );
            // cmd() overwrites this id with m_id whenever the command is read.
            r.m_cmd.attrAdd( "id", 0 );
            r.m_cmd.attrAdd( "path", path );
            for ( int i = 0; i < data.attrCount(); ++i ) r.m_cmd.attrAdd( data.attr( i ), data.attrStr( data.attr( i ) ) );
            for ( int i = 0; i < data.nodeCount(); ++i ) r.m_cmd.nodeAdd( data.node( i ) );
            return r;
        }

        public static LGSessionRequest lgRequest( LGData packet )
        {
            LGSessionRequest r = new LGSessionRequest();
            r.m_cmd = packet;
            r.m_id  = packet.attrInt( "id" );
            // Only message packets carry a reply body; for others m_msg stays null, so error()
            // reports 0.
            if ( packet.name().StartsWith( "msg_" ) ) r.m_msg = packet.node( 0 );
            return r;
        }

        public string type()                { return m_cmd.name(); }
        public string path()                { return m_cmd.attrStr( "path" ); }

        public LGData cmd()
        {
            m_cmd.attrSet( "id", m_id );
            return m_cmd;
        }

        public LGData msg()                 { return m_msg; }
        public void msgSet( LGData msg )    { m_msg = msg; }

        public void errorSet( int code )
        {
            m_msg = new LGData( "error" );
            m_msg.attrAddInt( "code", code );
        }

        /// <summary>
        /// No message counts as no error, so a request without a reply reads as ok.
        /// </summary>
        public int error()                  { return m_msg == null ? 0 : m_msg.error(); }
        public bool isError()               { return error() != 0; }
        public bool isOk()                  { return error() == 0; }

        public LGCallback cb()              { return m_cb; }
        public void cb( LGCallback cb )     { m_cb = cb; }

        public bool complete()              { return m_complete; }
        public void complete( bool c )      { m_complete = c; }

        /// <summary>
        /// Server-originated types end in _stc; cmd_stc and msg_stc are the two told apart below.
        /// </summary>
        public bool isServer()              { return type().EndsWith( "_stc" ); }
        public bool isCmd()                 { return type() == "cmd_stc"; }
        public bool isMsg()                 { return type() == "msg_stc"; }
    }
}
