/*
 * Connects to a TCP server on a background thread and splits its byte stream into session packs
 * separated by NUL bytes. The reader thread only queues items in m_items under a lock. update, run
 * on the main thread, drains them, moves pack texts to m_packs and raises connect, lost and
 * disconnect events through the application manager. Items tagged with a client other than the
 * current one are dropped, so a thread from an earlier connect cannot affect a newer connection.
 * send writes the pack text followed by a NUL.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SELSALIO.Session;

namespace SELSALIO.Common.Sockets
{
    public class LGSocketPack : LGObject
    {
        public static string eventConnect    = "/event/socket/connect";
        public static string eventDisconnect = "/event/socket/disconnect";
        public static string eventLost       = "/event/socket/lost";

        // items from the reader thread: { name or null for a pack, error or pack text, connection }
        protected Queue     m_items = new Queue();
        /// <summary>
        /// Holds pack texts for the main thread; only update fills it, and hasMessages and receive
        /// read it.
        /// </summary>
        protected Queue     m_packs = new Queue();
        protected TcpClient m_client;
        protected bool      m_connected;
        protected string    m_host;
        protected int       m_port;

        public bool connect( string host, int port )
        {
            m_host = host;
            m_port = port;
            // Packs left from the previous connection are discarded. connect returns true before
            // connecting, and the outcome arrives later as eventConnect through update.
            m_packs.Clear();
            TcpClient c = new TcpClient();
            m_client = c;
            // The thread captures c, so everything it queues is tagged with this client.
            Thread t = new Thread( () => read( c, host, port ) );
            // As a background thread it does not keep the process alive.
            t.IsBackground = true;
            t.Start();
            return true;
        }

        public bool reconnect()
        {
            // Returns false when connect was never called.
            return m_host != null && connect( m_host, m_port );
        }

        public void disconnect()
        {
            if ( m_client == null ) return;
            m_client.Close();
            m_client = null;
            m_connected = false;
            // The disconnect item carries no client, and update accepts untagged items whatever
            // the current client is.
            push( eventDisconnect, 0L, null );
        }

        public bool isConnected()
        {
            return m_connected;
        }

        public void send( LGSessionPack pack )
        {
            // Example: a pack text "abc" goes out as the bytes a, b, c, 0.
            byte[] b = Encoding.UTF8.GetBytes( pack.toString() + "\0" );
            try
            {
                m_client.GetStream().Write( b, 0, b.Length );
            }
            catch ( Exception )
            {
                // A failed write is queued as eventLost with error 1 and handled on the next
                // update.
                push( eventLost, 1L, m_client );
            }
        }

        public bool hasMessages()
        {
            return m_packs.Count > 0;
        }

        public LGSessionPack receive()
        {
            // Call only after hasMessages returns true, because Dequeue on an empty queue throws
            // InvalidOperationException.
            return LGSessionPack.fromString( (string)m_packs.Dequeue() );
        }

        public void update()
        {
            object[] items;
            // Items are copied and cleared under the lock, so the reader waits only briefly and
            // events are raised outside the lock.
            lock ( m_items ) { items = m_items.ToArray(); m_items.Clear(); }

            foreach ( object[] i in items )
            {
                // Untagged items always pass; items tagged with an earlier client are skipped.
                if ( i[ 2 ] != null && i[ 2 ] != m_client ) continue;
                if ( i[ 0 ] == null ) { m_packs.Enqueue( i[ 1 ] ); continue; }

                string name = (string)i[ 0 ];
                long error = (long)i[ 1 ];
                if ( name != eventDisconnect )
                {
                    // Example: eventConnect with error 0 sets connected. eventConnect with error
                    // 1, or eventLost, clears it and closes and forgets the client.
                    m_connected = name == eventConnect && error == 0;
                    if ( ! m_connected ) { m_client.Close(); m_client = null; }
                }
                LGApplication.app().manager().eventSend( this, name, this, error );
            }
        }

        protected void push( string name, object value, TcpClient c )
        {
            lock ( m_items ) m_items.Enqueue( new object[] { name, value, c } );
        }

        // background thread: connect, then split the stream into NUL-terminated packs
        protected void read( TcpClient c, string host, int port )
        {
            try
            {
                // This connect blocks, which is why it runs on this thread.
                c.Connect( host, port );
            }
            catch ( Exception )
            {
                push( eventConnect, 1L, c );
                return;
            }
            push( eventConnect, 0L, c );

            MemoryStream frame = new MemoryStream();
            byte[] b = new byte[ 8192 ];
            try
            {
                NetworkStream s = c.GetStream();
                // Read returns 0 when the remote side closes, which ends the loop; an exception,
                // for example after disconnect closed the client, ends it too.
                for ( int n; ( n = s.Read( b, 0, b.Length ) ) > 0; )
                {
                    for ( int i = 0; i < n; ++i )
                    {
                        // Bytes build up across reads, so a pack split over two reads is joined,
                        // and UTF-8 is decoded only on whole frames.
                        if ( b[ i ] != 0 ) { frame.WriteByte( b[ i ] ); continue; }
                        push( null, Encoding.UTF8.GetString( frame.ToArray() ), c );
                        frame.SetLength( 0 );
                    }
                }
            }
            catch ( Exception )
            {
            }
            // eventLost follows every end of reading, and bytes after the last NUL are dropped.
            // After disconnect the tag no longer matches m_client, so update skips it.
            push( eventLost, 1L, c );
        }
    }
}
