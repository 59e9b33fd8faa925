/*
 * Runs one client login session as a sequence of numbered states. It fetches a configuration over
 * HTTP, logs on through the proxy with one of several credential kinds, connects a socket to the
 * active proxy, then loads balance and profile before announcing the session as open. Outgoing
 * work uses two pipelines: proxy requests over pooled HTTP packs, and server requests over the
 * socket or, while the socket is down, bundled into a polled proxy query. Each request moves from
 * a wait queue to a query queue to a ready queue, and onUpdate moves them each tick, releasing
 * completed requests in send order. Server pushes are routed by path to handlers that re-broadcast
 * them as session events, and sleep, wake, logout and close unwind the state, credentials and
 * queues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using SELSALIO.Common;
using SELSALIO.Common.Sockets;
using SELSALIO.Common.Http;
using SELSALIO.Common.Events;
using SELSALIO.Common.Scripts;

namespace SELSALIO.Session
{
    /// <summary>
    /// The LGObjectUpdate base supplies the create, destroy, pause, resume and update hooks
    /// overridden below. onUpdate is the per-tick step that sends queued requests and runs
    /// callbacks for finished ones, so nothing queued by the public methods leaves before the next
    /// tick.
    /// </summary>
    public class LGSession : LGObjectUpdate
    {
        //------------------------------------------------------------------
        // session error

        public static int errorUnknown = 1;
        /// <summary>
        /// Error codes travel as the error argument of session events, and zero means success.
        /// close decides whether the code goes out with eventOpen or eventClose, except in the wake
        /// states, where it always reports errorNone.
        /// </summary>
        public static int errorConfig = 2;
        public static int errorLost = 3;
        public static int errorNone = 0;

        //------------------------------------------------------------------
        // session events

        public static string eventRemind                    = "/event/session/remind";
        /// <summary>
        /// These paths are the event names used when results are sent to listeners. Config, open,
        /// close, sleep, wake and remind events carry the session as sender plus one of the error
        /// codes. eventSecret carries either the social name (on failure) or the secret string (on
        /// success) as sender instead.
        /// </summary>
        public static string eventConfig                    = "/event/session/config";
        public static string eventOpen                      = "/event/session/open";
        public static string eventSecret                    = "/event/session/secret";

        public static string eventRegisterGalvira         = "/event/session/register/galvira";
        public static string eventLogonGalvira            = "/event/session/logon/galvira";
        public static string eventLogonExternal             = "/event/session/logon/external";
        public static string eventLogonGuest                = "/event/session/logon/guest";
        public static string eventLogonQuick                = "/event/session/logon/quick";
        public static string eventLogonGamecenter           = "/event/session/logon/gamecenter";
        public static string eventLogonSocial               = "/event/session/logon/social";
        public static string eventLogout                    = "/event/session/logout";
        public static string eventClose                     = "/event/session/close";
        public static string eventSleep                     = "/event/session/sleep";
        public static string eventSleepTry                  = "/event/session/sleep/try";
        public static string eventWake                      = "/event/session/wake";
        public static string eventWakeTry                   = "/event/session/wake/try";
        /// <summary>
        /// The user and chat paths go out through the application manager, from the balance and
        /// profile handlers and from the server push handlers, each with the request's own error
        /// code.
        /// </summary>
        public static string eventBalance                   = "/event/user/balance/update";
        public static string eventProfile                   = "/event/user/profile/update";
        public static string eventProfileSave               = "/event/user/profile/save";
        public static string eventRating                    = "/event/user/rating/update";
        public static string eventBan                       = "/event/user/ban";
        public static string eventBlock                     = "/event/user/block";
        public static string eventDrop                      = "/event/user/drop";
        public static string eventKill                      = "/event/user/kill";
        public static string eventTimeout                   = "/event/user/timeout";
        public static string eventMessage                   = "/event/chat/message";

        //------------------------------------------------------------------
        // session states

        public static int stateNone                         = 0;
        /// <summary>
        /// States are compared by order as well as by equality: close tests below stateOpen,
        /// onUpdate tests at or above stateOpen, and isLogon tests the range from stateOpen up to
        /// stateClose. A new state therefore has to be numbered where those ranges should include
        /// it.
        /// </summary>
        public static int stateCreate                       = 1;

        /// <summary>
        /// stateConfigQueryOpen means a logon is waiting for the config reply, while
        /// stateConfigQuery is a plain config fetch. stateConfig means the config has arrived and a
        /// logon may start.
        /// </summary>
        public static int stateConfigQuery                  = 2;
        public static int stateConfigQueryOpen              = 3;
        public static int stateConfig                       = 4;

        /// <summary>
        /// There is one logon state per credential kind. Each is set just before its proxy request
        /// is queued, and each reply handler closes the session if the state has changed in the
        /// meantime.
        /// </summary>
        public static int stateLoginExternalQuery           = 5;
        public static int stateLoginGalviraQuery          = 6;
        public static int stateLoginGamecenterQuery         = 7;
        public static int stateLoginQuickQuery              = 8;
        public static int stateLoginGuestQuery              = 9;
        public static int stateRegisterGalviraQuery       = 10;

        /// <summary>
        /// A fresh open runs stateConnect while the socket connects, stateBind once it connects and
        /// the balance is asked, stateBalance while the profile loads, and finally stateOpen.
        /// </summary>
        public static int stateConnect                      = 11;
        public static int stateReconnect                    = 12;
        public static int stateBind                         = 13;
        public static int stateBalance                      = 14;
        public static int stateProfile                      = 15;
        public static int stateNotify                       = 16;
        public static int stateOpen                         = 17;

        /// <summary>
        /// The sleep, wake and restore states lie above stateOpen and below stateClose, so isLogon
        /// stays true in them. close handles the sleep and wake pairs in their own branches before
        /// its range tests.
        /// </summary>
        public static int stateSleep                        = 18;
        public static int stateSleepQuery                   = 19;

        public static int stateWake                         = 20;
        public static int stateWakeQuery                    = 21;

        /// <summary>
        /// stateClose and stateDestroy end the range, and close returns at once when the state is
        /// already either of them.
        /// </summary>
        public static int stateRestore                      = 22;
        public static int stateClose                        = 23;
        public static int stateDestroy                      = 24;

        //------------------------------------------------------------------
        // session parameters

        public int seq( bool next )
        {
            // With next set, the counter is incremented first and the new value returned, so the
            // first call after a reset yields 1. Without next, it just reads. close and clean
            // reset it to zero.
            if ( next )
            {
                return ++m_seq;
            }

            return m_seq;
        }

        /// <summary>
        /// This is the same counter sendProxy uses for request ids, so calling with next set
        /// advances the sequence that the next queued proxy request draws its id from.
        /// </summary>
        public int     cmdProxy( bool next )
        {
            if ( next )
            {
                return ++m_prxRequestCount;
            }

            return m_prxRequestCount;
        }

        /// <summary>
        /// This shares the counter sendServer uses for ids, so an advancing call here moves the id
        /// the next server request will receive.
        /// </summary>
        public int     cmdServer( bool next )
        {
            if ( next )
            {
                return ++m_srvRequestCount;
            }

            return m_srvRequestCount;
        }

        /// <summary>
        /// The sid, key and hsh come from the last successful logon reply, and close sets them back
        /// to null.
        /// </summary>
        public string sid()
        {
            return m_sid;
        }

        public string key()
        {
            return m_key;
        }

        public string hsh()
        {
            return m_hsh;
        }

        /// <summary>
        /// The session counts as open only when the key from the logon reply is exactly 128
        /// characters. A null key, or a key of any other length, gives false.
        /// </summary>
        public bool isOpen()
        {
            if ( m_key == null ) return false;

            return m_key.Length == 128;
        }

        //------------------------------------------------------------------
        // session parameters

        protected int m_id;

        //------------------------credentials

        protected string       m_guest;
        /// <summary>
        /// These hold the credentials of the pending or current logon. Each logon query sets its
        /// own kind and nulls most of the others, and onConfigQueryResult picks which logon to run
        /// from the fields that are non-null.
        /// </summary>
        protected string       m_quick;
        protected string       m_secret; 
        protected string       m_gcid;
        protected string       m_login;
        protected string       m_password;
        protected string       m_nick;

        //------------------------identification

        protected long         m_balance;
        /// <summary>
        /// This holds one of the state constants. Most entry points check it first and return
        /// false, or do nothing, when called in a state they do not accept.
        /// </summary>
        protected int          m_state;
        protected int          m_seq;
        protected string       m_sid;
        /// <summary>
        /// The key is part of the session identity sent with logout and wake, and it goes into the
        /// photo addresses. It is also the key balanceDecode uses, so it must be set before any
        /// balance reply arrives.
        /// </summary>
        public    string       m_key;
        protected string       m_hsh;
        /// <summary>
        /// m_wake is set when the socket connects in stateWake. The profile step that ends the
        /// sequence then sends eventWake instead of eventOpen, and skips the navigation and account
        /// saving that a fresh open does.
        /// </summary>
        protected bool         m_wake;

        //------------------------proxy connection

        protected LGSocketPack      m_socket;

        //------------------------configuration

        protected string            m_locationServer;

        //------------------------configuration

        protected LGSessionConfig   m_config;
        /// <summary>
        /// The location is filled from the client node of the config reply. Its language, city and
        /// country go into the session node of every logon and register request.
        /// </summary>
        protected LGSessionLocation m_location;

        //------------------------protocol transport http

        protected Queue             m_httpDataFree;
        /// <summary>
        /// The free queues hold reusable HTTP objects and the busy lists hold those in flight;
        /// onCreate fills each free queue up to ten. Proxy sending stops while m_httpPackFree is
        /// empty, which caps the number of proxy requests in flight at the pack pool size.
        /// </summary>
        protected ArrayList         m_httpDataBusy;

        protected Queue             m_httpPackFree;
        protected ArrayList         m_httpPackBusy;

        //------------------------query policy

        protected long              m_queryWait;                                                // global timeout to request wait
        protected long              m_querySend;                                                // time when wait was sended
        protected long              m_queryRecv;                                                // time when wait was received
        protected long              m_queryPeriod;                                              // query period

        //------------------------request container

        protected Hashtable         m_srvRequest;                                               // server request table
        protected Queue             m_srvRequestWait;                                           // server request queue for wait
        protected Queue             m_srvRequestQuery;                                          // server request queue for query
        protected Queue             m_srvRequestReady;                                          // server request queue for ready
        /// <summary>
        /// This holds the last id given to a server request; ids start at 1, and clean resets the
        /// counter to 0.
        /// </summary>
        protected int               m_srvRequestCount;

        protected Hashtable         m_prxRequest;                                               // proxy request table
        protected Queue             m_prxRequestWait;                                           // proxy request queue for wait
        protected Queue             m_prxRequestQuery;                                          // proxy request queue for query
        protected Queue             m_prxRequestReady;                                          // proxy request queue for ready
        /// <summary>
        /// This is the proxy id counter, separate from the server one, so a proxy request and a
        /// server request can carry the same number.
        /// </summary>
        protected int               m_prxRequestCount;

        /// <summary>
        /// This is a two-stage timer in LGApplication time, where a value of zero disables a stage.
        /// When a tick's now reaches a nonzero m_waitSocket1, onUpdate clears it and sets
        /// m_waitSocket2 five seconds after that tick. For example, m_waitSocket1 = 10000 first
        /// seen at now = 10020 gives m_waitSocket2 = 15020, which a later tick clears.
        /// </summary>
        public long                 m_waitSocket1 = 0;
        public long                 m_waitSocket2 = 0;

        //------------------------------------------------------------------ lgsession

        public LGSession()
        {
            // The constructor only builds empty state and subscribes to events. The socket, the
            // pools and the update loop are started in onCreate.
            m_uniqueName     = "session";

            //------------------------
            m_state          = stateNone;
            // Identity starts empty, so isOpen and isLogon are false until a logon reply fills it.
            m_seq            = 0;
            m_sid            = null;
            m_key            = null;
            m_hsh            = null;
            m_wake           = false;

            //------------------------
            m_guest          = null;
            m_quick          = null;
            m_secret         = null;
            m_gcid           = null;
            m_login          = null;
            m_password       = null;
            m_nick           = null;
            m_balance        = 0L;

            //------------------------
            m_socket         = new LGSocketPack();

            //------------------------
            m_config         = new LGSessionConfig();
            m_location       = new LGSessionLocation();

            //------------------------
            m_httpDataFree   = new Queue();
            m_httpDataBusy   = new ArrayList();

            m_httpPackFree   = new Queue();
            m_httpPackBusy   = new ArrayList();

            //------------------------
            m_queryWait      = 250;
            // Poll timing is in milliseconds. A reply at least 250 ms old is enough to send queued
            // server requests early; otherwise a new poll goes out 2500 ms after the last reply.
            // Zero send and receive times mean no poll has run yet.
            m_querySend      = 0;
            m_queryRecv      = 0;
            m_queryPeriod    = 2500;

            //------------------------
            m_srvRequest     = new Hashtable();
            // Server and proxy requests each get an id table, used to match replies, plus three
            // queues. Requests move through those queues in one direction only.
            m_srvRequestWait = new Queue();
            m_srvRequestQuery= new Queue();
            m_srvRequestReady= new Queue();
            m_srvRequestCount= 0;

            //------------------------
            m_prxRequest     = new Hashtable();
            m_prxRequestWait = new Queue();
            m_prxRequestQuery= new Queue();
            m_prxRequestReady= new Queue();
            m_prxRequestCount= 0;

            //------------------------
            LGApplication.app().manager().eventSign( this, LGApplication.eventWake,     onWake      );
            LGApplication.app().manager().eventSign( this, LGApplication.eventSleep,    onSleep     );

            //------------------------
            LGApplication.app().manager().eventSign( this, LGSocketPack.eventConnect,   onSocketConnect );
            LGApplication.app().manager().eventSign( this, LGSocketPack.eventDisconnect,onSocketDisconnect );
            LGApplication.app().manager().eventSign( this, LGSocketPack.eventLost, onSocketLost);
        }

        //------------------------------------------------------------------ oncreate

        protected override bool onCreate()
        {
            // The order matters: base create, then the socket, then the pools, then start, and
            // only then the config query. Any failure returns false before any config request is
            // made.
            logMsg( "session create..." );

            if ( ! base.onCreate() )
            {
                logMsg( "session create failed" );
                return false;
            }

            // stateCreate is one of the three states that configQuery and the logon queries
            // accept, so it must be set before the configQuery call at the end.
            m_state          = stateCreate;

            //------------------------
            if ( ! m_socket.create() )
            {
                logMsg( "session create failed" );
                return false;
            }

            //------------------------
            int n = 0;

            // Each pool is topped up to ten rather than grown by ten, so a repeated create keeps
            // the size. With 3 free items, n = 7 are added; with 12 free, n is negative and the
            // loop does not run.
            n = 10 - m_httpDataFree.Count; for ( int i = 0; i < n; ++i ) { m_httpDataFree.Enqueue( new LGHttpData() ); }
            n = 10 - m_httpPackFree.Count; for ( int i = 0; i < n; ++i ) { m_httpPackFree.Enqueue( new LGHttpPack() ); }

            //------------------------
            if ( ! start( 20, 0 ) )
            {
                logMsg( "session create failed" );
                return false;
            }

            logMsg( "session create ok" );

            // The result is ignored here. A config failure shows up later as eventConfig with
            // errorConfig, followed by a close.
            configQuery(false);

            //------------------------
            return true;
        }

        //------------------------------------------------------------------ ondestroy

        protected override void onDestroy()
        {
            logMsg( "session destroy..." );

            // The state becomes stateDestroy before close is called, and close returns at once for
            // any state at or past stateClose. Destroying therefore sends no open or close event.
            stop();

            m_state          = stateDestroy;
            close();

            base.onDestroy();

            logMsg( "session destroy ok" );
        }

        //------------------------------------------------------------------ onpause

        protected override void onPause()
        {
            // Pausing drops the credentials, every pending request without running its callback,
            // the socket connection and any in-flight HTTP work. It keeps the state, sid, key, hsh
            // and user id, which the wake request sends.
            clean();
        }

        //------------------------------------------------------------------ onresume

        protected override void onResume()
        {
        }

        //------------------------------------------------------------------ onupdate

        protected override void onUpdate( long now )
        {
            //------------------------
            if ( m_socket != null )
            {
                m_socket.update();
            }

            // Nothing below runs until the base reports the object as created.
            if ( ! isCreate() ) return;

            // With the socket up, every incoming pack is unpacked and only its server requests go
            // to onServerRecv. With the socket down, an open session falls back to HTTP polling
            // through serverQuery.
            if ( m_socket.isConnected() )
            {
                while ( m_socket.hasMessages() )
                {
                    LGSessionPack pack = m_socket.receive();
                    // A null pack is skipped; the loop ends only when hasMessages turns false.
                    if ( pack == null ) continue;

                    for ( int i = 0; i < pack.requestCount(); ++i )
                    {
                        if ( pack.request( i ).isServer() )
                        {
                            // Each server request is wrapped in an event with an empty path and
                            // error 0, the same form onServerQuery uses for polled answers.
                            onServerRecv( LGEvent.lgEvent( string.Empty, 0, this, pack.request( i ) ) );
                        }
                    }
                }
            }
            else
            {
                // States above stateOpen reach serverQuery too, but it returns false for anything
                // other than stateOpen, so only an open session actually polls.
                if (m_state >= stateOpen)
                {
                    serverQuery();
                }
            }

            //------------------------
            while ( m_prxRequestWait.Count > 0 && m_httpPackFree.Count > 0 )
            {
                // Each proxy request takes one pooled HTTP pack, and the rest keep waiting once
                // the free queue is empty. For example, 12 waiting requests with 10 free packs
                // send 10 now, and the other 2 go on later ticks as replies return packs.
                LGSessionRequest r = (LGSessionRequest)m_prxRequestWait.Dequeue();
                onProxySend( LGEvent.lgEvent( string.Empty, r.error(), this, r ) );
            }

            // Only the completed head of the queue moves on, so a finished request stuck behind an
            // unfinished one waits, and callbacks run in send order. onProxyRecv makes the same
            // move as each reply comes in; this loop repeats it every tick.
            while ( m_prxRequestQuery.Count > 0 )
            {
                LGSessionRequest r = (LGSessionRequest)m_prxRequestQuery.Peek();
                if ( ! r.complete() ) break;

                m_prxRequestQuery.Dequeue();
                m_prxRequestReady.Enqueue( r );
            }

            while ( m_prxRequestReady.Count > 0 )
            {
                // The request leaves the id table before its callback runs. Its callback must be
                // set: the overloads that take a method set it, as do all the queries in this
                // class.
                LGSessionRequest r = (LGSessionRequest)m_prxRequestReady.Dequeue();
                m_prxRequest.Remove( r.m_id );

                r.cb().execute( LGEvent.lgEvent( string.Empty, r.error(), this, r ) );
            }

            //------------------------
            while ( m_srvRequestQuery.Count > 0 )
            {
                // Server requests follow the same head-of-queue rule. Pushed commands skip this
                // step, because onServerCmd puts them straight into the ready queue.
                LGSessionRequest r = (LGSessionRequest)m_srvRequestQuery.Peek();
                if ( ! r.complete() ) break;

                m_srvRequestQuery.Dequeue();
                m_srvRequestReady.Enqueue( r );
            }

            while ( m_srvRequestReady.Count > 0 )
            {
                LGSessionRequest r = (LGSessionRequest)m_srvRequestReady.Dequeue();
                m_srvRequest.Remove( r.m_id );

                // A pushed command whose path matched no handler has a null callback. It is
                // broadcast as an event named by its own path, so listeners can subscribe to
                // server paths directly.
                if ( r.cb() == null )
                {
                    LGApplication.app().manager().eventSend( LGEvent.lgEvent( r.path(), r.error(), this, r ) );
                }
                else
                {
                    r.cb().execute( LGEvent.lgEvent( string.Empty, r.error(), this, r ) );
                }
            }

            // Server requests queued while the socket is down stay in m_srvRequestWait until it
            // connects, unless serverQuery first moves them into an HTTP poll.
            if ( m_socket.isConnected() )
            {
                while ( m_srvRequestWait.Count > 0 )
                {
                    LGSessionRequest r = (LGSessionRequest)m_srvRequestWait.Dequeue();
                    onServerSend( LGEvent.lgEvent( string.Empty, r.error(), this, r ) );
                }
            }
            // Each stage fires only once and then resets to zero, which disables it until it is
            // set again.
            if (now >= m_waitSocket1 && m_waitSocket1 > 0)
            {
                m_waitSocket1 = 0;
                m_waitSocket2 = now + 5000;
            }
            if (now >= m_waitSocket2 && m_waitSocket2 > 0)
            {
                m_waitSocket2 = 0;
            }
        }

        //------------------------------------------------------------------ lgsession

        public void clean()
        {
            // Credentials, counters and all request tables and queues are emptied. Requests still
            // pending are dropped, and their callbacks never run.
            m_guest          = null;
            m_quick          = null;
            m_secret         = null;
            m_gcid           = null;
            m_login          = null;
            m_password       = null;
            m_nick           = null;

            m_seq            = 0;
            m_srvRequest     .Clear();
            m_srvRequestWait .Clear();
            m_srvRequestQuery.Clear();
            m_srvRequestReady.Clear();
            m_srvRequestCount= 0;

            m_prxRequest     .Clear();
            m_prxRequestWait .Clear();
            m_prxRequestQuery.Clear();
            m_prxRequestReady.Clear();
            m_prxRequestCount= 0;

            // The busy HTTP items are copied to an array, cancelled and returned to their free
            // queues, so the pool sizes stay the same. The busy lists are cleared afterwards.
            if ( m_socket != null ) m_socket.disconnect();
            object[] a = null;

            a = m_httpDataBusy.ToArray();
            for ( int n = 0; n < a.Length; ++n )
            {
                LGHttpData r = (LGHttpData)a[ n ];
                r.cancel();
                m_httpDataFree.Enqueue( r );
            }

            m_httpDataBusy.Clear();

            a = m_httpPackBusy.ToArray();
            for ( int n = 0; n < a.Length; ++n )
            {
                LGHttpPack r = (LGHttpPack)a[ n ];
                r.cancel();
                m_httpPackFree.Enqueue( r );
            }

            m_httpPackBusy.Clear();
        }

        public void close()
        {
            // This closes without an error code; from stateOpen it sends eventClose with
            // errorNone.
            close( errorNone );
        }

        //------------------------------------------------------------------ lgsession

        public void close( int error )
        {
            // A repeated close does nothing, so a handler may call close even after another path
            // has already closed the session.
            if ( m_state >= stateClose ) return;

            if ( error == LGSession.errorNone )
            {
                logMsg( "close..." );
            }
            else
            {
                logMsg( "close with error..." );
            }

            //------------------------
            if ( m_state == stateConfigQuery || m_state == stateConfigQueryOpen )
            {
            }
            else if ( m_state == stateSleep || m_state == stateSleepQuery )
            {
            }
            else if ( m_state == stateWake || m_state == stateWakeQuery )
            {
                // The config query states send nothing here, because onConfigQueryResult has
                // already sent eventConfig and any eventOpen. The sleep states send nothing
                // either. The wake states report eventClose with errorNone whatever code was
                // passed in.
                eventSend( eventClose, this, errorNone );
            }
            else if ( m_state < stateOpen )
            {
                // Below stateOpen a logon or the opening sequence was still running, so the
                // failure is reported as eventOpen with the given code. For example,
                // close(errorUnknown) in stateBind sends eventOpen with errorUnknown, while the
                // same call in stateOpen or stateRestore sends eventClose.
                eventSend( eventOpen,  this, error );
            }
            else if ( m_state >= stateOpen )
            {
                eventSend( eventClose, this, error );
            }

            // Identity, balance and user id are reset before clean runs. The state then becomes
            // stateClose, from which configQuery and every logon query accept a new start.
            m_seq            = 0;
            m_sid            = null;
            m_key            = null;
            m_hsh            = null;
            m_wake           = false;

            m_balance        = 0L;
            m_id             = 0;

            m_state          = stateClose;

            clean();

            logMsg( "close ok" );
        }

        public int id()
        {
            return m_id;
        }

        //------------------------------------------------------------------ sendproxy

        public bool sendProxy( string path, LGData data, object receiver, Action<LGEvent> method )
        {
            // The default proxy command type is cmd_ctp; logon, logout and wake requests use
            // cmd_ctr instead through the request overload.
            return sendProxy( "cmd_ctp", path, data, receiver, method );
        }

        public bool sendProxy( string type, string path, LGData data, object receiver, Action<LGEvent> method )
        {
            LGSessionRequest request = LGSessionRequest.lgRequest( type, path, data );
            request.cb( LGCallback.lgCallback( receiver, method ) );

            return sendProxy( request );
        }

        public bool sendProxy( LGSessionRequest r )
        {
            // Ids come from a counter that starts at 1 after each clean. The table entry lets
            // replies be matched and is removed just before the callback runs. This always returns
            // true, because the actual sending waits for onUpdate.
            r.m_id = ++m_prxRequestCount;
            m_prxRequest[ r.m_id ] = r;
            m_prxRequestWait.Enqueue( r );

            return true;
        }

        //------------------------------------------------------------------ queryproxy

        protected void  onProxySend( LGEvent e )
        {
            // The request joins the query queue before the HTTP send, so its place in the order is
            // fixed when it is sent, not when its reply arrives.
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            m_prxRequestQuery.Enqueue( r );

            // onUpdate only calls this while a free pack exists, so along that path the dequeue
            // never runs on an empty queue.
            LGHttpPack pack     = (LGHttpPack)m_httpPackFree.Dequeue();
            m_httpPackBusy.Add( pack );

            // Each proxy request travels alone in its own LGSessionPack, one HTTP pack per
            // request.
            LGSessionPack p = LGSessionPack.lgPack();
            p.requestAdd( r );

            // The address is the active proxy's HTTP address plus an 8-character random word as a
            // query parameter, so consecutive requests get differing addresses.
            string path = m_config.proxyActive().m_httpAddr + "?rndwrd=" + LGCommon.getRndWord( 8 ) + "&";
            pack.queryPack(
                path,
                p,
                LGCallback.lgCallback( this, onProxyRecv ) );
        }

        protected void  onProxyRecv( LGEvent e )
        {
            // The sender is the pooled pack and the data is the request it carried.
            LGHttpPack      pack    = (LGHttpPack)e.m_sender;
            LGSessionRequest r = (LGSessionRequest)e.m_data;

            // The pack is cleaned and returned to the free pool first, so the next tick can reuse
            // it for a waiting request.
            pack.clean();
            m_httpPackBusy.Remove( pack );
            m_httpPackFree.Enqueue( pack );

            r.complete( true );

            // The loop is bounded by the queue length at entry and stops at the first incomplete
            // request. For example, with A then B queued and B answered first, nothing moves; when
            // A completes, A and then B move to ready.
            for ( int i = m_prxRequestQuery.Count; --i >= 0; )
            {
                r = (LGSessionRequest)m_prxRequestQuery.Peek();
                if ( ! r.complete() ) break;

                m_prxRequestQuery.Dequeue();
                m_prxRequestReady.Enqueue( r );
            }
        }

        //------------------------------------------------------------------ requestsrv

        public bool sendServer( string path, LGData data, object receiver, Action<LGEvent> method )
        {
            // The default server command type is cmd_cts; the ping, pong and balance requests also
            // use it.
            return sendServer( "cmd_cts", path, data, receiver, method );
        }

        public bool sendServer( string type, string path, LGData data, object receiver, Action<LGEvent> method )
        {
            LGSessionRequest request = LGSessionRequest.lgRequest( type, path, data );
            request.cb( LGCallback.lgCallback( receiver, method ) );

            return sendServer( request );
        }

        public bool sendServer( LGSessionRequest r )
        {
            // This uses a separate counter from proxy ids; the table entry is what onServerRecv
            // looks up when an answer arrives.
            r.m_id = ++m_srvRequestCount;
            m_srvRequest[ r.m_id ] = r;
            m_srvRequestWait.Enqueue( r );

            return true;
        }

        //------------------------------------------------------------------ queryserver

        protected void onServerSend( LGEvent e )
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            // The request is put in the query queue before sending, so its answer, matched by id
            // in onServerRecv, can complete it in order. This is only called from onUpdate while
            // the socket is connected.
            m_srvRequestQuery.Enqueue( r );

            LGSessionPack pack = LGSessionPack.lgPack();
            pack.requestAdd( r );

            m_socket.send( pack );
        }

        protected void onServerRecv( LGEvent e )
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            // A cmd request is a push from the server, and a msg request is an answer to one of
            // this session's requests.
            if ( r.isCmd() )
            {
                onServerCmd( r );
            }
            else if ( r.isMsg() )
            {
                // The answer is matched to the pending request by id and copied into it, so the
                // original callback sees the reply. With no match, a is null and the session
                // closes in onServerMsg.
                LGSessionRequest a = (LGSessionRequest)m_srvRequest[ r.m_id ];
                if ( a != null ) a.msgSet( r.msg() );
                onServerMsg( a );
            }
        }

        protected void onServerCmd( LGSessionRequest r )
        {
            if ( r == null )
            {
                logMsg( "server command failed - invalid server request" );
                close( errorUnknown );
                return;
            }

            // Known push paths get a handler on this session, and any other path gets a null
            // callback so onUpdate broadcasts it under its path. A push is complete on arrival and
            // skips the query queue.
            if      ( r.path() == "/bankerfun/balance_update" )  r.cb( LGCallback.lgCallback( this, onBalanceUpdate ) );
            else if ( r.path() == "/gamer/stat_rating_update" )  r.cb( LGCallback.lgCallback( this, onRatingUpdate ) );
            else if ( r.path() == "/lobby/ping" )                r.cb( LGCallback.lgCallback( this, onPing        ) );
            else if ( r.path() == "/lobby/user_ban" )            r.cb( LGCallback.lgCallback( this, onBan         ) );
            else if ( r.path() == "/lobby/user_block" )          r.cb( LGCallback.lgCallback( this, onBlock       ) );
            else if ( r.path() == "/lobby/user_kill" )           r.cb( LGCallback.lgCallback( this, onKill        ) );
            else if ( r.path() == "/lobby/lobby_drop" )          r.cb( LGCallback.lgCallback( this, onDrop        ) );
            else if ( r.path() == "/lobby/lobby_timeout" )       r.cb( LGCallback.lgCallback( this, onTimeout     ) );
            else if ( r.path() == "/chat/global_message" )       r.cb( LGCallback.lgCallback( this, onMessage     ) );
            else                                                 r.cb( null );

            r.complete( true );
            m_srvRequestReady.Enqueue( r );
        }

        protected void onServerMsg( LGSessionRequest r )
        {
            if ( r == null )
            {
                logMsg( "server answer failed - invalid server answer" );
                close( errorUnknown );
                return;
            }

            // The matched request is marked complete, then the completed head of the queue is
            // released the same way onProxyRecv does it.
            r.complete( true );

            for ( int i = m_srvRequestQuery.Count; --i >= 0; )
            {
                r = (LGSessionRequest)m_srvRequestQuery.Peek();
                if ( ! r.complete() ) break;

                m_srvRequestQuery.Dequeue();
                m_srvRequestReady.Enqueue( r );
            }
        }

        //------------------------------------------------------------------ requestscript

        public void scriptSend( string path, Action<LGEvent> cb )
        {
        }

        protected void onScriptSend( LGEvent e )
        {
        }

        protected void onScriptRecv( LGEvent e )
        {
        }

        //------------------------------------------------------------------ requesturl

        public bool urlSend( string path, Action<LGEvent> cb )
        {
            // Each call builds its own LGHttpData outside the pools, so clean does not cancel
            // these queries. The callback finds that object in e.m_data, and the method always
            // returns true.
            LGHttpData d = new LGHttpData();
            d.headerAddStandart();
            d.query( path, cb );
            return true;
        }

        /// <summary>
        /// This is the same as the overload above, but posts data through queryData instead of
        /// query.
        /// </summary>
        public bool urlSend( string path, LGData data, Action<LGEvent> cb )
        {
            LGHttpData d = new LGHttpData();
            d.headerAddStandart();
            d.queryData( path, data, cb );
            return true;
        }
        //------------------------------------------------------------------ lgsession

        protected void onWake( LGEvent e )
        {
            // Error events are ignored. wakeQuery does nothing unless the session is in
            // stateSleep.
            if ( e.isError() ) return;

            bool restore = ( m_state == stateRestore );

            wakeQuery();

            if ( restore )
            {
            }
        }

        //------------------------------------------------------------------ lgsession

        protected void onSleep( LGEvent e )
        {
            // Error events are ignored. sleepQuery acts only in stateOpen, and returns true at
            // once if the session is already asleep.
            if ( e.isError() ) return;

            bool restore = ( m_state > stateConfig );

            sleepQuery();

            if ( restore )
            {
            }
        }

        //------------------------------------------------------------------ gsession

        protected void onSocketConnect( LGEvent e )
        {
            // Connect events count only while a connect, reconnect or wake is pending; in any
            // other state they are ignored.
            if ( m_state != stateConnect && m_state != stateReconnect && m_state != stateWake ) return;

            if ( e.isError() )
            {
                if ( m_state == stateConnect )
                {
                    logMsg( "open session failed, socket connection error = " + e.m_error );
                }
                else if ( m_state == stateReconnect )
                {
                    logMsg( "socket connection restore error" );
                }
                else if ( m_state == stateWake )
                {
                    logMsg( "socket connection wake error" );
                }

                // Any failure closes with errorUnknown. In stateConnect or stateReconnect that
                // reports eventOpen; in stateWake it reports eventClose with errorNone.
                close( errorUnknown );
                return;
            }
            else
            {
                if ( m_state == stateConnect )
                {
                    logMsg( "socket connect ok" );
                }
                else if ( m_state == stateReconnect )
                {
                    logMsg( "socket connection restored ok" );
                }
                else if ( m_state == stateWake )
                {
                    logMsg( "socket connection wake ok" );
                }
            }

            // m_wake has to be captured before the state changes, because the profile step later
            // uses it to tell a wake from a fresh open. The balance is asked next, and its reply
            // moves the sequence on to the profile load.
            m_wake = ( m_state == stateWake );

            m_state = stateBind;
            balanceQuery();
        }
        //------------------------------------------------------------------ lgsession
        protected void onSocketDisconnect(LGEvent e)
        {
            logMsg("socket disconnect");
            // A disconnect is only logged and tracked; the state is not changed, so the session
            // stays as it was.
            LGApplication.app().tracker().gaTrackEvent("disconnect", string.Empty, 0);
            if (e.isError())
            {
            }
        }
        //------------------------------------------------------------------ lgsession

        protected void onSocketLost( LGEvent e )
        {
            // Only a session in stateOpen closes on loss. In sleep, wake or opening states the
            // loss is left to those flows.
            logMsg( "socket connection lost" );

            if ( e.isError() )
            {
            }

            //------------
            if ( m_state == stateOpen )
            {
                close( errorUnknown );
            }
        }

        //------------------------------------------------------------------ ssession

        public bool config()
        {
            // This is the public form of a plain config fetch; it does not start a logon when the
            // reply arrives.
            return configQuery( false );
        }

        public bool isConfig()
        {
            // The config is usable only when it parsed as valid and an active proxy is set, since
            // both the HTTP and socket addresses come from that proxy.
            if(m_config != null && m_config.isValid() && m_config.proxyActive() != null)
                return true;
            return false;
        }
        
        protected bool configQuery( bool open )
        {
            // This runs only from create, config or close. If the config is already valid it
            // returns true without changing state, so callers that want a logon afterwards check
            // isValid first, as the logon queries do.
            if ( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) return false;
            if ( m_config != null && m_config.isValid() ) return true;

            // open records that a logon is waiting, so onConfigQueryResult knows to start it.
            m_state = open ? stateConfigQueryOpen : stateConfigQuery;

            logMsg( "config query..." );

            //------------------------
            LGHttpData d = new LGHttpData();
            LGData     p = new LGData( "data" );

            // The client node carries the app's system string URL-encoded, plus vendor, project,
            // version and language. The reply is expected to hold client and config nodes.
            p.nodeAdd( "client" );
            p.attrAdd( "client.url",       LGCommon.urlEncode( LGApplication.app().system()  ) );
            p.attrAdd( "client.code",      LGApplication.app().vendor() );
            p.attrAdd( "client.project",   LGApplication.app().project() );
            p.attrAdd( "client.version",   LGApplication.app().version() );
            p.attrAdd( "client.interface", LGApplication.app().language() );

            d.headerAddStandart();
            d.queryData("https://info.portal.example/tools/locator.php?%123456", p, onConfigQuery);

            //------------------------
            return true;
        }

        protected void onConfigQuery( LGEvent e )
        {
                // A reply that arrives after the state has moved on, for example after a close, is
                // dropped.
                if(m_state != stateConfigQuery && m_state != stateConfigQueryOpen)
                    return;
                // The tracker records the locator outcome with the transport error code, including
                // for replies that then fail to parse.
                LGApplication.app().tracker().gaTrackEvent("locator",string.Empty,(int)e.m_error);
                LGHttpData http = (LGHttpData)e.m_data;
                // A transport failure cancels the HTTP object, reports errorConfig and closes, the
                // same as a parse failure.
                if ( e.isError() )
                {
                    http.cancel();

                    logMsg( "config open failed - connection error" );
                    onConfigQueryResult( errorConfig );

                    close( errorConfig );
                    return;
                }

                LGData data = http.responseData();

                parseConfig( http, data );
        }

        private void parseConfig( LGHttpData http, LGData data )
        {
            // Each failure cancels the HTTP object, reports errorConfig and closes. The state is
            // still a config query state at that point, so close adds no further event.
            if ( data == null )
            {
                if(http != null)
                    http.cancel();
                logMsg( "config open failed - bad xml" );
                onConfigQueryResult( errorConfig );

                close( errorConfig );
                return;
            }

            // The response's root node must be named ok; any other name is treated as a script
            // error.
            if ( data.name() != "ok" )
            {
                if(http != null)
                    http.cancel();
                logMsg( "config open failed - script error" );
                onConfigQueryResult( errorConfig );

                close( errorConfig );
                return;
            }

            LGData client = data.node( "client" );
            // The location comes from the client node; if it fails to parse, the config node is
            // never read.
            if ( ! m_location.fromData( client ) )
            {
                if(http != null)
                    http.cancel();
                logMsg( "config open failed - location error" );
                onConfigQueryResult( errorConfig );

                close( errorConfig );
                return;
            }

            LGData config = data.node( "config" );
            if ( ! m_config.fromData( config ) )
            {
                if(http != null)
                    http.cancel();
                logMsg( "config open failed - config error" );
                onConfigQueryResult( errorConfig );

                close( errorConfig );
                return;
            }

            // proxySelect picks the active proxy. onProxySend uses that proxy's HTTP address, and
            // the logon handlers connect to its socket address.
            m_config.proxySelect();

            logMsg( "config query ok" );
            onConfigQueryResult( errorNone );
        }

        protected void onConfigQueryResult( int error )
        {
            // eventConfig is sent first, with the error code, whatever the outcome.
            eventSend( eventConfig, this, error );

            if ( error != errorNone )
            {
                // A waiting logon is also told that it failed, through eventOpen, but only when a
                // credential set is present. The tests run in the same order as in the success
                // branch below.
                if ( m_state == stateConfigQueryOpen )
                {
                    if ( m_guest != null )
                    {
                        eventSend( eventOpen, this, error );
                    }
                    else if ( m_login != null && m_password != null && m_nick != null )
                    {
                        eventSend( eventOpen, this, error );
                    }
                    else if ( m_quick != null && m_gcid != null )
                    {
                        eventSend( eventOpen, this, error );
                    }
                    else if ( m_quick != null )
                    {
                        eventSend( eventOpen, this, error );
                    }
                    else if( m_secret != null )
                    {
                        eventSend( eventOpen, this, error );
                    }
                    else if ( m_login != null && m_password != null )
                    {
                        eventSend( eventOpen, this, error );
                    }
                }

                return;
            }

            // The state drops to stateConfig first so the chosen logon query passes its state
            // check. Because the config is now valid, that query sends its request instead of
            // asking for the config again.
            if ( m_state == stateConfigQueryOpen )
            {
                m_state = stateConfig;

                // The order of precedence is: guest; login, password and nick (register); quick
                // with gcid; quick alone; secret; then login with password. registerGalviraQuery
                // turns a null nick into an empty string, which keeps a register apart from a
                // plain login whose nick is null.
                if ( m_guest != null )
                {
                    loginGuestQuery();
                }
                else if ( m_login != null && m_password != null && m_nick != null )
                {
                    registerGalviraQuery( m_login, m_password, m_nick );
                }
                else if ( m_quick != null && m_gcid != null )
                {
                    loginGamecenterQuery( m_quick, m_gcid );
                }
                else if ( m_quick != null )
                {
                    loginQuickQuery( m_quick );
                }
                else if(  m_secret != null )
                {
                    loginSocialQuery( m_secret );
                }
                else if ( m_login != null && m_password != null )
                {
                    loginGalviraQuery( m_login, m_password );
                }
                else
                {
                    // This is reached when no credential set is present, for example after clean
                    // has emptied them during the config query. The state has already become
                    // stateConfig.
                    throw new Exception( "Invalid state while open session" );
                }
            }
            else
            {
                // A plain config fetch ends in stateConfig, ready for a later logon.
                m_state = stateConfig;
            }
        }

        //------------------------------------------------------------------ ssession

        public bool remind( string email )
        {
            return remindQuery( email );
        }

        protected bool remindQuery( string email )
        {
            // Reminders are accepted only outside a logon or an open session, in the same three
            // states as the logon queries.
            if ( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) return false;
            logMsg( "remind password..." );

            LGData     p = LGData.lgData( "info" );
            p. attrAdd( "email", LGCommon.urlEncode( email ) );
            // The email goes both URL-encoded in the address and as the info node's attribute, and
            // the handler receives the LGHttpData.
            return urlSend("https://cgi.portal.example/tools/passremind.php?RemindPasswd&email=" + LGCommon.urlEncode( email ), p, onRemindQuery );
        }

        protected void onRemindQuery( LGEvent e )
        {
            // The reply is ignored if a logon has moved the state out of create, config or close
            // in the meantime.
            if ( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) return;

            LGHttpData http = (LGHttpData)e.m_data;
            if ( e.isError() )
            {
                logMsg( "remind password error = " + e.m_error );

                // The transport error code is passed on unchanged rather than being mapped to
                // errorUnknown.
                eventSend( eventRemind, this, e.m_error );
                return;
            }

            // Any non-error response counts as success; the reply body is not read.
            http.cancel();

            logMsg( "remind password ok" );

            eventSend( eventRemind, this, LGSession.errorNone );
        }

        //------------------------------------------------------------------ ssession

        public bool registerGalvira( string login, string password, string nick )
        {
            return registerGalviraQuery( login, password, nick );
        }

        protected bool registerGalviraQuery( string login, string password, string nick )
        {
            if ( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) return false;

            // Login and password must be non-empty; a null nick is accepted and stored as an empty
            // string.
            if ( login    == null || password == null ) return false;
            if ( login.Length < 1 || password.Length < 1 ) return false;

            m_guest          = null;
            m_quick          = null;
            m_secret         = null;
            m_gcid           = null;
            m_login          = login;
            m_password       = password;
            m_nick           = nick == null ? string.Empty : nick;

            // Without a valid config, the credentials are stored and a config query with open set
            // runs first. The method then returns true, and the register request is sent later
            // from onConfigQueryResult. If the config query cannot start, the stored credentials
            // are cleared again.
            if ( ! m_config.isValid() )
            {
                if ( ! configQuery( true ) )
                {
                    m_login = null;
                    m_password = null;
                    m_nick = null;
                    return false;
                }

                return true;
            }

            //------------------------
            m_state = stateRegisterGalviraQuery;

            logMsg( "open session..." );
            logMsg( "register new galvira user..." );

            // The session node carries the location and app identity that every logon request
            // sends, and the user node carries the URL-encoded credentials.
            LGData p = LGData.lgData( "data" );
            LGData s = p.nodeAdd( "session" );

            s.attrAdd( "language", m_location.m_language );
            s.attrAdd( "city",     m_location.m_city     );
            s.attrAdd( "name",     LGApplication.app().name()     );
            s.attrAdd( "url",      LGApplication.app().system()   );
            s.attrAdd( "code",     LGApplication.app().vendor()   );
            s.attrAdd( "friend",   LGApplication.app().friend()   );
            s.attrAdd( "project",  LGApplication.app().project()  );
            s.attrAdd( "country",  m_location.m_country  );
            s.attrAdd( "version",  LGApplication.app().version()  );

            LGData u = new LGData( "user" );
            u.attrAdd( "login",    LGCommon.urlEncode( m_login    ) );
            u.attrAdd( "password", LGCommon.urlEncode( m_password ) );
            u.attrAdd( "nick",     LGCommon.urlEncode( m_nick     ) );
            p.nodeAdd( u );

            p.nodeAdd( "code" );
            p.attrAdd( "code.check", "0" );
            p.attrAdd( "code.value", "0" );
            p.attrAdd( "code.hash",  "0" );

            // This is sent as a cmd_ctr proxy request; the handler reads the answer through msg()
            // on the same request object.
            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctr", "/session/user/register", p );
            r.cb( LGCallback.lgCallback( this, onRegisterGalviraQuery ) );
            return sendProxy( r );
        }

        protected void onRegisterGalviraQuery( LGEvent e )
        {
            // Two tracker events record the outcome with the transport error code before any state
            // check.
            LGApplication.app().tracker().gaTrackEvent("register_galvira",string.Empty,(int)e.m_error);
            LGApplication.app().tracker().gaTrackEvent("login_register",string.Empty,(int)e.m_error);
            // A reply outside stateRegisterGalviraQuery means the flow was interrupted, so the
            // session closes.
            if ( m_state != stateRegisterGalviraQuery )
            {
                logMsg( "register failed, invalid state" );

                close( errorUnknown );
                return;
            }

            // Transport errors (the event's error) and answer errors (the request's error) are
            // both reported as eventOpen with errorUnknown, and then the session closes.
            if ( e.isError() )
            {
                logMsg( "session open failed, register error = " + e.m_error );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            // e.m_data is the request that was sent, now carrying the answer.
            LGSessionRequest u = (LGSessionRequest)e.m_data;
            if ( u.isError() )
            {
                logMsg( "session open failed, register error = " + u.error() );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            // The sid, key, hsh and user id from the reply become the session identity used by
            // logout, wake, balance decoding and the photo addresses.
            m_sid    = u.msg().attrStr( "session.sid" );
            m_key    = u.msg().attrStr( "session.key" );
            m_hsh    = u.msg().attrStr( "session.hsh" );
            m_id     = u.msg().attrInt( "user.id"     );

            m_guest  = null;
            m_quick  = null;
            m_secret = null;
            m_gcid   = null;
            // The credentials are replaced with the server's decoded values, so later logons and
            // the saved account data use what the server returned.
            m_login  = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m_password= LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m_nick   = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );

            //------------------------
            SELSALIO.Models.LGMUser m = LGApplication.app().storage().me();
            // The stored current-user model gets the same values plus the profile fields.
            // user.place_city is read twice, as a string for m_city and as an int for m_cityGeo.
            // m_cityGeoName takes the _ru attribute only when the app language is ru, and the _en
            // one otherwise.
            m.m_login       = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m.m_password    = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m.m_nick        = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );
            m.m_enterFirst  = LGCommon.localDateTime( u.msg().attrStr( "user.register" ) );
            m.m_enterLast   = LGCommon.nowDateTime();
            m.m_gender      = u.msg().attrInt(  "user.gender"  );
            m.m_birthday    = u.msg().attrStr(  "user.birthday"  );
            m.m_avatar      = u.msg().attrInt(  "user.avatar"  );
            m.m_color       = u.msg().attrStr(  "user.color"  );
            m.m_status      = u.msg().attrInt(  "user.status"  );
            m.m_rating      = u.msg().attrInt(  "user.rating"  );
            m.m_language    = u.msg().attrInt(  "user.language" );
            m.m_languageGeo = u.msg().attrInt(  "user.place_language" );
            m.m_country     = u.msg().attrInt(  "user.country" );
            m.m_countryGeo  = u.msg().attrInt(  "user.place_country" );
            m.m_city        = u.msg().attrStr(  "user.place_city"  );
            m.m_cityGeo     = u.msg().attrInt(  "user.place_city"  );
            m.m_cityGeoName = LGApplication.app().isLanguage( "ru" ) ? LGCommon.urlDecode( u.msg().attrStr( "user.place_city_ru" ) ) : LGCommon.urlDecode( u.msg().attrStr( "user.place_city_en" ) );

            // Only the numeric user id is logged here, not the credentials.
            logMsg( "user = " + m_id );

            logMsg( "register galvira user ok" );

            // stateConnect must be set before connect, because onSocketConnect ignores connect
            // events in any other state.
            m_state = stateConnect;

            string handle = u.msg().attrStr( "location.handle" );
            string rname  = u.msg().attrStr( "location.room" );
            string tname  = u.msg().attrStr( "location.table" );

            // The navigation path is built from handle, room and table, each level added only if
            // every level before it is non-empty. Handle h, room r and an empty table give /h/r;
            // an empty handle gives an empty path even when a room is set. The path is used once
            // the session opens.
            m_locationServer = string.Empty;
            if ( handle != null && handle.Length > 0 )
            {
                m_locationServer = "/" + handle;
                if ( rname != null && rname.Length > 0 )
                {
                    m_locationServer = m_locationServer + "/" + rname;
                    if ( tname != null && tname.Length > 0 )
                    {
                        m_locationServer = m_locationServer + "/" + tname;
                    }
                }
            }

            // The socket goes to the active proxy's socket address and port. A false return closes
            // at once; otherwise the flow continues in onSocketConnect.
            if ( ! m_socket.connect( m_config.proxyActive().m_socketAddr, m_config.proxyActive().m_socketPort ) )
            {
                logMsg( "session open failed, cant open socket" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }
        }

        //------------------------------------------------------------------ ssession
        
        public bool loginGuest()
        {
            return loginGuestQuery();
        }

        protected bool loginGuestQuery()
        {
            if ( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) return false;

            // A guest logon sets m_guest to a fixed marker. Its user node carries an empty guest
            // attribute instead of credentials.
            m_guest          = "guest";
            m_quick          = null;
            m_secret         = null;
            m_gcid           = null;
            m_login          = null;
            m_password       = null;
            m_nick           = null;

            // This defers through configQuery the same way registerGalviraQuery does, clearing
            // only the guest marker if the config query cannot start.
            if ( ! m_config.isValid() )
            {
                if ( ! configQuery( true ) )
                {
                    m_guest = null;
                    return false;
                }

                return true;
            }

            //------------------------
            m_state = stateLoginGuestQuery;

            logMsg( "open session..." );
            logMsg( "login as guest..." );

            LGData p = new LGData( "data" );
            LGData s = new LGData( "session" );

            s.attrAdd( "language", m_location.m_language );
            s.attrAdd( "city",     m_location.m_city     );
            s.attrAdd( "name",     LGApplication.app().name()     );
            s.attrAdd( "url",      LGApplication.app().system()   );
            s.attrAdd( "code",     LGApplication.app().vendor()   );
            s.attrAdd( "friend",   LGApplication.app().friend()   );
            s.attrAdd( "project",  LGApplication.app().project()  );
            s.attrAdd( "country",  m_location.m_country  );
            s.attrAdd( "version",  LGApplication.app().version()  );
            p.nodeAdd( s );

            LGData u = new LGData( "user" );
            u.attrAdd( "guest", string.Empty );
            p.nodeAdd( u );

            // Guest, login, quick, gcid and secret logons all share the /session/user/logon path;
            // the server tells them apart by the attributes in the user node.
            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctr", "/session/user/logon", p );
            r.cb( LGCallback.lgCallback( this, onLoginGuestQuery ) );
            return sendProxy( r );
        }

        protected void onLoginGuestQuery( LGEvent e )
        {
            LGApplication.app().tracker().gaTrackEvent("login_guest",string.Empty,(int)e.m_error);
            // Unlike the register handler, an out-of-state reply here also sends eventOpen before
            // closing.
            if ( m_state != stateLoginGuestQuery )
            {
                logMsg( "login as guest failed, invalid state" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            if ( e.isError() )
            {
                logMsg( "session open failed, login as guest error = " + e.m_error );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            // The answer is read from msg() on the request that was sent.
            LGSessionRequest u = (LGSessionRequest)e.m_data;
            if ( u.isError() )
            {
                logMsg( "session open failed, login as guest error = " + u.error() );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            m_sid    = u.msg().attrStr( "session.sid" );
            m_key    = u.msg().attrStr( "session.key" );
            m_hsh    = u.msg().attrStr( "session.hsh" );
            m_id     = u.msg().attrInt( "user.id"     );

            // m_guest stays set, while login, password and nick take the decoded values the server
            // returned.
            m_guest  = "guest";
            m_quick  = null;
            m_secret = null;
            m_gcid   = null;
            m_login  = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m_password = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m_nick   = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );

            //------------------------
            SELSALIO.Models.LGMUser m = LGApplication.app().storage().me();
            m.m_login       = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m.m_password    = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m.m_nick        = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );
            m.m_enterFirst  = LGCommon.localDateTime( u.msg().attrStr( "user.register" ) );
            m.m_enterLast   = LGCommon.nowDateTime();
            m.m_gender      = u.msg().attrInt(  "user.gender"  );
            m.m_birthday    = u.msg().attrStr(  "user.birthday"  );
            m.m_avatar      = u.msg().attrInt(  "user.avatar"  );
            m.m_color       = u.msg().attrStr(  "user.color"  ) ;
            m.m_status      = u.msg().attrInt(  "user.status"  );
            m.m_rating      = u.msg().attrInt(  "user.rating"  );
            m.m_language    = u.msg().attrInt(  "user.language" );
            m.m_languageGeo = u.msg().attrInt(  "user.place_language" );
            m.m_country     = u.msg().attrInt(  "user.country" );
            m.m_countryGeo  = u.msg().attrInt(  "user.place_country" );
            m.m_city        = u.msg().attrStr(  "user.place_city"  );
            m.m_cityGeo     = u.msg().attrInt(  "user.place_city"  );
            m.m_cityGeoName = LGApplication.app().isLanguage( "ru" ) ? LGCommon.urlDecode( u.msg().attrStr( "user.place_city_ru" ) ) : LGCommon.urlDecode( u.msg().attrStr( "user.place_city_en" ) );

            logMsg( "user = " + m_id );

            logMsg( "login as guest ok" );

            // As after registering, stateConnect has to precede connect so the socket event is
            // accepted.
            m_state = stateConnect;

            string handle = u.msg().attrStr( "location.handle" );
            string rname  = u.msg().attrStr( "location.room" );
            string tname  = u.msg().attrStr( "location.table" );

            m_locationServer = string.Empty;
            if ( handle != null && handle.Length > 0 )
            {
                m_locationServer = "/" + handle;
                if ( rname != null && rname.Length > 0 )
                {
                    m_locationServer = m_locationServer + "/" + rname;
                    if ( tname != null && tname.Length > 0 )
                    {
                        m_locationServer = m_locationServer + "/" + tname;
                    }
                }
            }

            // A failed connect reports eventOpen and closes, as in the other logon handlers.
            if ( ! m_socket.connect( m_config.proxyActive().m_socketAddr, m_config.proxyActive().m_socketPort ) )
            {
                logMsg( "session open failed, cant open socket" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }
        }

        //------------------------------------------------------------------ ssession

        public bool loginGalvira( string login, string password )
        {
            return loginGalviraQuery( login, password );
        }

        protected bool loginGalviraQuery( string login, string password )
        {
            if ( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) return false;

            // Both login and password must be non-empty.
            if ( login == null || password == null ) return false;
            if ( login.Length < 1 || password.Length < 1 ) return false;

            m_guest          = null;
            m_quick          = null;
            m_secret         = null;
            m_gcid           = null;
            m_login          = login;
            m_password       = password;
            // nick is nulled here, so a deferred start in onConfigQueryResult lands on the login
            // branch instead of register.
            m_nick           = null;

            // If the config query cannot start, only login and password are cleared.
            if ( ! m_config.isValid() )
            {
                if ( ! configQuery( true ) )
                {
                    m_login = null;
                    m_password = null;
                    return false;
                }

                return true;
            }

            //------------------------
            m_state = stateLoginGalviraQuery;

            logMsg( "open session..." );
            logMsg( "login via galvira..." );

            LGData p = new LGData( "data" );
            LGData s = new LGData( "session" );
            s.attrAdd( "language", m_location.m_language );
            s.attrAdd( "city",     m_location.m_city     );
            s.attrAdd( "name",     LGApplication.app().name()     );
            s.attrAdd( "url",      LGApplication.app().system()   );
            s.attrAdd( "code",     LGApplication.app().vendor()   );
            s.attrAdd( "friend",   LGApplication.app().friend()   );
            s.attrAdd( "project",  LGApplication.app().project()  );
            s.attrAdd( "country",  m_location.m_country  );
            s.attrAdd( "version",  LGApplication.app().version()  );
            p.nodeAdd( s );

            LGData u = new LGData( "user" );
            u.attrAdd( "login",    LGCommon.urlEncode( m_login ) );
            u.attrAdd( "password", LGCommon.urlEncode( m_password ) );
            p.nodeAdd( u );

            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctr", "/session/user/logon", p );
            r.cb( LGCallback.lgCallback( this, onLoginGalviraQuery ) );
            return sendProxy( r );
        }

        /// <summary>
        /// The tracker records the outcome before the state check, so interrupted replies are
        /// counted too.
        /// </summary>
        protected void onLoginGalviraQuery( LGEvent e )
        {
            LGApplication.app().tracker().gaTrackEvent("login_galvira",string.Empty,(int)e.m_error);
            if ( m_state != stateLoginGalviraQuery )
            {
                logMsg( "login via galvira failed, invalid state" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            if ( e.isError() )
            {
                logMsg( "session open failed, login via galvira error = " + e.m_error );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            LGSessionRequest u = (LGSessionRequest)e.m_data;
            if ( u.isError() )
            {
                logMsg( "session open failed, login via galvira error = " + u.error() );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            m_sid    = u.msg().attrStr( "session.sid" );
            m_key    = u.msg().attrStr( "session.key" );
            m_hsh    = u.msg().attrStr( "session.hsh" );
            m_id     = u.msg().attrInt( "user.id"     );

            m_guest  = null;
            m_quick  = null;
            m_secret = null;
            m_gcid   = null;
            m_login  = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m_password = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m_nick   = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );
            
            //------------------------
            SELSALIO.Models.LGMUser m = LGApplication.app().storage().me();
            m.m_login       = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m.m_password    = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m.m_nick        = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );
            m.m_enterFirst  = LGCommon.localDateTime( u.msg().attrStr( "user.register" ) );
            m.m_enterLast   = LGCommon.nowDateTime();
            m.m_gender      = u.msg().attrInt(  "user.gender"  );
            m.m_birthday    = u.msg().attrStr(  "user.birthday"  );
            m.m_avatar      = u.msg().attrInt(  "user.avatar"  );
            m.m_color       = u.msg().attrStr(  "user.color"  );
            m.m_status      = u.msg().attrInt(  "user.status"  );
            m.m_rating      = u.msg().attrInt(  "user.rating"  );
            m.m_language    = u.msg().attrInt(  "user.language" );
            m.m_languageGeo = u.msg().attrInt(  "user.place_language" );
            m.m_country     = u.msg().attrInt(  "user.country" );
            m.m_countryGeo  = u.msg().attrInt(  "user.place_country" );
            m.m_city        = u.msg().attrStr(  "user.place_city"  );
            m.m_cityGeo     = u.msg().attrInt(  "user.place_city"  );
            m.m_cityGeoName = LGApplication.app().isLanguage( "ru" ) ? LGCommon.urlDecode( u.msg().attrStr( "user.place_city_ru" ) ) : LGCommon.urlDecode( u.msg().attrStr( "user.place_city_en" ) );

            logMsg( "user = " + m_id );

            logMsg( "login via galvira account ok" );

            // From here the flow is the same as for the other logon kinds: location path, socket
            // connect, then onSocketConnect.
            m_state = stateConnect;

            string handle = u.msg().attrStr( "location.handle" );
            string rname  = u.msg().attrStr( "location.room" );
            string tname  = u.msg().attrStr( "location.table" );

            m_locationServer = string.Empty;
            if ( handle != null && handle.Length > 0 )
            {
                m_locationServer = "/" + handle;
                if ( rname != null && rname.Length > 0 )
                {
                    m_locationServer = m_locationServer + "/" + rname;
                    if ( tname != null && tname.Length > 0 )
                    {
                        m_locationServer = m_locationServer + "/" + tname;
                    }
                }
            }

            if ( ! m_socket.connect( m_config.proxyActive().m_socketAddr, m_config.proxyActive().m_socketPort ) )
            {
                logMsg( "session open failed, cant open socket" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }
        }

        //------------------------------------------------------------------ ssession

        public bool loginQuick( string quick )
        {
            return loginQuickQuery( quick );
        }

        protected bool loginQuickQuery( string quick )
        {
            if ( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) return false;

            // A null or empty quick value is refused before any state changes.
            if ( quick == null ) return false;
            if ( quick.Length < 1 ) return false;

            // m_secret is not reset here. onConfigQueryResult still prefers quick, because it
            // tests quick before secret.
            m_guest          = null;
            m_quick          = quick;
            m_gcid           = null;
            m_login          = null;
            m_password       = null;
            m_nick           = null;

            if ( ! m_config.isValid() )
            {
                if ( ! configQuery( true ) )
                {
                    m_quick = null;
                    return false;
                }

                return true;
            }

            //------------------------
            m_state = stateLoginQuickQuery;

            logMsg( "open session..." );
            logMsg( "login quick..." );

            LGData p = new LGData( "data" );
            LGData s = new LGData( "session" );
            s.attrAdd( "language", m_location.m_language );
            s.attrAdd( "city",     m_location.m_city     );
            s.attrAdd( "name",     LGApplication.app().name()     );
            s.attrAdd( "url",      LGApplication.app().system()   );
            s.attrAdd( "code",     LGApplication.app().vendor()   );
            s.attrAdd( "friend",   LGApplication.app().friend()   );
            s.attrAdd( "project",  LGApplication.app().project()  );
            s.attrAdd( "country",  m_location.m_country  );
            s.attrAdd( "version",  LGApplication.app().version()  );
            p.nodeAdd( s );

            LGData u = new LGData( "user" );
            // Only the URL-encoded quick value goes in the user node.
            u.attrAdd( "quick", LGCommon.urlEncode( m_quick ) );
            p.nodeAdd( u );

            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctr", "/session/user/logon", p );
            r.cb( LGCallback.lgCallback( this, onLoginQuickQuery ) );
            return sendProxy( r );
        }

        protected void onLoginQuickQuery( LGEvent e )
        {
            LGApplication.app().tracker().gaTrackEvent("login_quick",string.Empty,(int)e.m_error);
            if ( m_state != stateLoginQuickQuery )
            {
                logMsg( "login quick failed, invalid state" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            if ( e.isError() )
            {
                logMsg( "session open failed, login quick error = " + e.m_error );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            LGSessionRequest u = (LGSessionRequest)e.m_data;
            if ( u.isError() )
            {
                logMsg( "session open failed, login quickv error = " + u.error() );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            m_sid    = u.msg().attrStr( "session.sid" );
            m_key    = u.msg().attrStr( "session.key" );
            m_hsh    = u.msg().attrStr( "session.hsh" );
            m_id     = u.msg().attrInt( "user.id"     );

            m_guest  = null;
            // The quick value is read back from u.cmd() and decoded, not taken from the reply
            // msg().
            m_quick  = LGCommon.urlDecode( u.cmd().attrStr( "user.quick" ) );
            m_gcid   = null;
            m_login  = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m_password = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m_nick   = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );

            //------------------------
            SELSALIO.Models.LGMUser m = LGApplication.app().storage().me();
            m.m_login       = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m.m_password    = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m.m_nick        = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );
            m.m_enterFirst  = LGCommon.localDateTime( u.msg().attrStr( "user.register" ) );
            m.m_enterLast   = LGCommon.nowDateTime();
            m.m_gender      = u.msg().attrInt(  "user.gender"  );
            m.m_birthday    = u.msg().attrStr(  "user.birthday"  );
            m.m_avatar      = u.msg().attrInt(  "user.avatar"  );
            m.m_color       = u.msg().attrStr(  "user.color"  );
            m.m_status      = u.msg().attrInt(  "user.status"  );
            m.m_rating      = u.msg().attrInt(  "user.rating"  );
            m.m_language    = u.msg().attrInt(  "user.language" );
            m.m_languageGeo = u.msg().attrInt(  "user.place_language" );
            m.m_country     = u.msg().attrInt(  "user.country" );
            m.m_countryGeo  = u.msg().attrInt(  "user.place_country" );
            m.m_city        = u.msg().attrStr(  "user.place_city"  );
            m.m_cityGeo     = u.msg().attrInt(  "user.place_city"  );
            m.m_cityGeoName = LGApplication.app().isLanguage( "ru" ) ? LGCommon.urlDecode( u.msg().attrStr( "user.place_city_ru" ) ) : LGCommon.urlDecode( u.msg().attrStr( "user.place_city_en" ) );

            logMsg( "user = " + m_id );

            logMsg( "login via galvira account ok" );

            // The state moves to stateConnect only after the identity and stored user have been
            // filled.
            m_state = stateConnect;

            string handle = u.msg().attrStr( "location.handle" );
            string rname  = u.msg().attrStr( "location.room" );
            string tname  = u.msg().attrStr( "location.table" );

            m_locationServer = string.Empty;
            if ( handle != null && handle.Length > 0 )
            {
                m_locationServer = "/" + handle;
                if ( rname != null && rname.Length > 0 )
                {
                    m_locationServer = m_locationServer + "/" + rname;
                    if ( tname != null && tname.Length > 0 )
                    {
                        m_locationServer = m_locationServer + "/" + tname;
                    }
                }
            }

            if ( ! m_socket.connect( m_config.proxyActive().m_socketAddr, m_config.proxyActive().m_socketPort ) )
            {
                logMsg( "session open failed, cant open socket" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }
        }

        //------------------------------------------------------------------ ssession

        public bool loginGamecenter( string quick, string gcid )
        {
            return loginGamecenterQuery( quick, gcid );
        }

        protected bool loginGamecenterQuery( string quick, string gcid )
        {
            if ( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) return false;

            // Both quick and gcid must be non-empty.
            if ( quick == null || gcid == null ) return false;
            if ( quick.Length < 1 || gcid.Length < 1 ) return false;

            m_guest          = null;
            m_quick          = quick;
            m_gcid           = gcid;
            m_login          = null;
            m_password       = null;
            m_nick           = null;

            // If the config query cannot start, quick and gcid are both cleared.
            if ( ! m_config.isValid() )
            {
                if ( ! configQuery( true ) )
                {
                    m_quick = null;
                    m_gcid = null;
                    return false;
                }

                return true;
            }

            // The gcid is sent as xorEncode2 with quick as the key, a dash before every 4
            // characters counted from the end ("xxxx-xxxx-xxxx").
            string enc      = LGCommon.xorEncode2( gcid, quick );

            // For a 10-character enc, i starts at 6 and one dash goes in, giving xxxxxx-xxxx. At 8
            // characters, i = 4 gives xxxx-xxxx, and at 4 or fewer no dash is added. Inserting at
            // i leaves the positions below i unchanged, which is why counting down works.
            for ( int i = enc.Length - 4; i >= 4; i -= 4 )
            {
            	enc = enc.Insert( i, "-" );
            }

            //------------------------
            m_state = stateLoginGamecenterQuery;

            logMsg( "open session..." );
            logMsg( "login via gc..." );

            LGData p = new LGData( "data" );
            LGData s = new LGData( "session" );
            s.attrAdd( "language", m_location.m_language );
            s.attrAdd( "city",     m_location.m_city     );
            s.attrAdd( "name",     LGApplication.app().name()     );
            s.attrAdd( "url",      LGApplication.app().system()   );
            s.attrAdd( "code",     LGApplication.app().vendor()   );
            s.attrAdd( "friend",   LGApplication.app().friend()   );
            s.attrAdd( "project",  LGApplication.app().project()  );
            s.attrAdd( "country",  m_location.m_country  );
            s.attrAdd( "version",  LGApplication.app().version()  );
            p.nodeAdd( s );

            LGData u = new LGData( "user" );
            u.attrAdd( "quick", LGCommon.urlEncode( m_quick ) );
            // The gcid is sent in its encoded, dashed form and then URL-encoded, while quick is
            // sent URL-encoded only.
            u.attrAdd( "gcid",  LGCommon.urlEncode( enc     ) );
            p.nodeAdd( u );

            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctr", "/session/user/logon", p );
            r.cb( LGCallback.lgCallback( this, onLoginGamecenterQuery ) );
            return sendProxy( r );
        }

        protected void onLoginGamecenterQuery( LGEvent e )
        {
            LGApplication.app().tracker().gaTrackEvent("login_gamecenter",string.Empty,(int)e.m_error);
            if ( m_state != stateLoginGamecenterQuery )
            {
                logMsg( "login via gc failed, invalid state" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            if ( e.isError() )
            {
                logMsg( "session open failed, login via gc error = " + e.m_error );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            LGSessionRequest u = (LGSessionRequest)e.m_data;
            if ( u.isError() )
            {
                logMsg( "session open failed, login via gc error = " + u.error() );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            m_sid    = u.msg().attrStr( "session.sid" );
            m_key    = u.msg().attrStr( "session.key" );
            m_hsh    = u.msg().attrStr( "session.hsh" );
            m_id     = u.msg().attrInt( "user.id"     );

            m_guest  = null;
            // Both quick and gcid are read through u.cmd() rather than from the reply msg().
            m_quick  = LGCommon.urlDecode( u.cmd().attrStr( "user.quick" ) );
            m_gcid   = LGCommon.urlDecode( u.cmd().attrStr( "user.gcid"  ) );
            m_login  = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m_password = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m_nick   = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );

            //------------------------
            SELSALIO.Models.LGMUser m = LGApplication.app().storage().me();
            m.m_login       = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m.m_password    = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m.m_nick        = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );
            m.m_enterFirst  = LGCommon.localDateTime( u.msg().attrStr( "user.register" ) );
            m.m_enterLast   = LGCommon.nowDateTime();
            m.m_gender      = u.msg().attrInt(  "user.gender"  );
            m.m_birthday    = u.msg().attrStr(  "user.birthday"  );
            m.m_avatar      = u.msg().attrInt(  "user.avatar"  );
            m.m_color       = u.msg().attrStr(  "user.color"  );
            m.m_status      = u.msg().attrInt(  "user.status"  );
            m.m_rating      = u.msg().attrInt(  "user.rating"  );
            m.m_language    = u.msg().attrInt(  "user.language" );
            m.m_languageGeo = u.msg().attrInt(  "user.place_language" );
            m.m_country     = u.msg().attrInt(  "user.country" );
            m.m_countryGeo  = u.msg().attrInt(  "user.place_country" );
            m.m_city        = u.msg().attrStr(  "user.place_city"  );
            m.m_cityGeo     = u.msg().attrInt(  "user.place_city"  );
            m.m_cityGeoName = LGApplication.app().isLanguage( "ru" ) ? LGCommon.urlDecode( u.msg().attrStr( "user.place_city_ru" ) ) : LGCommon.urlDecode( u.msg().attrStr( "user.place_city_en" ) );

            logMsg( "user = " + m_id );

            logMsg( "login via galvira account ok" );

            m_state = stateConnect;

            string handle = u.msg().attrStr( "location.handle" );
            string rname  = u.msg().attrStr( "location.room" );
            string tname  = u.msg().attrStr( "location.table" );

            m_locationServer = string.Empty;
            if ( handle != null && handle.Length > 0 )
            {
                m_locationServer = "/" + handle;
                if ( rname != null && rname.Length > 0 )
                {
                    m_locationServer = m_locationServer + "/" + rname;
                    if ( tname != null && tname.Length > 0 )
                    {
                        m_locationServer = m_locationServer + "/" + tname;
                    }
                }
            }

            if ( ! m_socket.connect( m_config.proxyActive().m_socketAddr, m_config.proxyActive().m_socketPort ) )
            {
                logMsg( "session open failed, cant open socket" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }
        }

        //------------------------------------------------------------------ ssession

        public bool loginSocial( string key )
        {
            return loginSocialQuery( key );
        }

        protected bool loginSocialQuery( string key )
        {
            if ( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) return false;

            // A null or empty key is refused before any state changes.
            if ( key == null ) return false;
            if ( key.Length < 1 ) return false;

            m_guest          = null;
            m_quick          = null;
            // A social logon stores its key in m_secret and runs under stateLoginExternalQuery.
            m_secret         = key;
            m_gcid           = null;
            m_login          = null;
            m_password       = null;
            m_nick           = null;

            if ( ! m_config.isValid() )
            {
                if ( ! configQuery( true ) )
                {
                    m_secret = null;
                    return false;
                }

                return true;
            }

            //------------------------
            m_state = stateLoginExternalQuery;

            logMsg( "open session..." );
            logMsg( "login external..." );

            LGData p = new LGData( "data" );
            LGData s = new LGData( "session" );
            s.attrAdd( "language", m_location.m_language );
            s.attrAdd( "city",     m_location.m_city     );
            s.attrAdd( "name",     LGApplication.app().name()     );
            s.attrAdd( "url",      LGApplication.app().system()   );
            s.attrAdd( "code",     LGApplication.app().vendor()   );
            s.attrAdd( "friend",   LGApplication.app().friend()   );
            s.attrAdd( "project",  LGApplication.app().project()  );
            s.attrAdd( "country",  m_location.m_country  );
            s.attrAdd( "version",  LGApplication.app().version()  );
            p.nodeAdd( s );

            LGData u = new LGData( "user" );
            // The key is sent URL-encoded as the user node's secret attribute.
            u.attrAdd( "secret", LGCommon.urlEncode( m_secret ) );
            p.nodeAdd( u );

            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctr", "/session/user/logon", p );
            r.cb( LGCallback.lgCallback( this, onLoginSocialQuery ) );
            return sendProxy( r );
        }

        protected void onLoginSocialQuery( LGEvent e )
        {
            LGApplication.app().tracker().gaTrackEvent("login_external",string.Empty,(int)e.m_error);
            // A reply outside stateLoginExternalQuery reports eventOpen and closes.
            if ( m_state != stateLoginExternalQuery )
            {
                logMsg( "login external failed, invalid state" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            if ( e.isError() )
            {
                logMsg( "session open failed, login external error = " + e.m_error );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            LGSessionRequest u = (LGSessionRequest)e.m_data;
            if ( u.isError() )
            {
                logMsg( "session open failed, login quickv error = " + u.error() );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            m_sid    = u.msg().attrStr( "session.sid" );
            m_key    = u.msg().attrStr( "session.key" );
            m_hsh    = u.msg().attrStr( "session.hsh" );
            m_id     = u.msg().attrInt( "user.id"     );

            m_guest  = null;
            // The secret is read back from u.cmd() and decoded, like quick in the quick logon.
            m_secret = LGCommon.urlDecode( u.cmd().attrStr( "user.secret" ) );
            m_quick  = null;
            m_gcid   = null;
            m_login  = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m_password = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m_nick   = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );

            //------------------------
            SELSALIO.Models.LGMUser m = LGApplication.app().storage().me();
            m.m_login       = LGCommon.urlDecode( u.msg().attrStr( "user.login"    ) );
            m.m_password    = LGCommon.urlDecode( u.msg().attrStr( "user.password" ) );
            m.m_nick        = LGCommon.urlDecode( u.msg().attrStr( "user.nick"     ) );
            m.m_enterFirst  = LGCommon.localDateTime( u.msg().attrStr( "user.register" ) );
            m.m_enterLast   = LGCommon.nowDateTime();
            m.m_gender      = u.msg().attrInt(  "user.gender"  );
            m.m_birthday    = u.msg().attrStr(  "user.birthday"  );
            m.m_avatar      = u.msg().attrInt(  "user.avatar"  );
            m.m_color       = u.msg().attrStr(  "user.color"  );
            m.m_status      = u.msg().attrInt(  "user.status"  );
            m.m_rating      = u.msg().attrInt(  "user.rating"  );
            m.m_language    = u.msg().attrInt(  "user.language" );
            m.m_languageGeo = u.msg().attrInt(  "user.place_language" );
            m.m_country     = u.msg().attrInt(  "user.country" );
            m.m_countryGeo  = u.msg().attrInt(  "user.place_country" );
            m.m_city        = u.msg().attrStr(  "user.place_city"  );
            m.m_cityGeo     = u.msg().attrInt(  "user.place_city"  );
            m.m_cityGeoName = LGApplication.app().isLanguage( "ru" ) ? LGCommon.urlDecode( u.msg().attrStr( "user.place_city_ru" ) ) : LGCommon.urlDecode( u.msg().attrStr( "user.place_city_en" ) );

            logMsg( "user = " + m_id );

            logMsg( "login via galvira account ok" );

            m_state = stateConnect;

            string handle = u.msg().attrStr( "location.handle" );
            string rname  = u.msg().attrStr( "location.room" );
            string tname  = u.msg().attrStr( "location.table" );

            m_locationServer = string.Empty;
            if ( handle != null && handle.Length > 0 )
            {
                m_locationServer = "/" + handle;
                if ( rname != null && rname.Length > 0 )
                {
                    m_locationServer = m_locationServer + "/" + rname;
                    if ( tname != null && tname.Length > 0 )
                    {
                        m_locationServer = m_locationServer + "/" + tname;
                    }
                }
            }

            if ( ! m_socket.connect( m_config.proxyActive().m_socketAddr, m_config.proxyActive().m_socketPort ) )
            {
                logMsg( "session open failed, cant open socket" );

                eventSend( eventOpen, this, errorUnknown );
                close( errorUnknown );
                return;
            }
        }

        //------------------------------------------------------------------ ssession

        public bool secretKey(String name, String token, String uid )
        {
            // This posts the social name, token, social id and project as a data node. It always
            // returns true, and the outcome arrives only as eventSecret.
            String url = "https://auth.portal.example/auth/index.php";
            
            LGData data  = LGData.lgData("data");
            data.nodeAdd("user");
            data.attrAdd("user.social", name);
            data.attrAdd("user.token", token);
            data.attrAdd("user.socid",uid);
            data.attrAdd("user.project", LGApplication.app().project());

            urlSend(url,data, onSecretKey);
            return true;
        }
        
        private void onSecretKey( LGEvent e )
        {
            LGApplication.log( "LGSession onSecretKey" );
            LGHttpData  http = e.m_data as LGHttpData;
            LGData   data  = http.responseData();

            // The social name is read back from the request data so that failures can name it:
            // failure events carry it as sender with errorUnknown, while success carries the
            // secret string itself as sender.
            LGData rd = http.requestData();
            String s = rd.attrStr("user.social");

            if ( e.isError() )
            {
                LGApplication.log( "LGSession onSecretKey error" );
                eventSend( eventSecret, s, errorUnknown );
                return;
            }
            
            String secret = string.Empty;
            // A missing body or an error reply counts as failure.
            if ( data == null || data.isError() )
            {
                LGApplication.log( "SESSION: secret key not found" );
                eventSend( eventSecret, s, errorUnknown );
                return;
            }

            // A missing or empty user.external_key also counts as failure.
            secret = data.attrStr( "user.external_key" );
            if(secret == null)
            {
                LGApplication.log( "SESSION: secret key not found" );
                eventSend( eventSecret, s, errorUnknown );
                return;
            }

            if ( secret.Length < 1 )
            {
                LGApplication.log( "SESSION: secret key not found" );
                eventSend( eventSecret, s, errorUnknown );
                return;
            }

            LGApplication.log( "LGSession onSecretKey social = " + s );

            eventSend( eventSecret, secret, errorNone);
        }
        //------------------------------------------------------------------ lgsession

        public bool isLogon()
        {
            // This is true from stateOpen up to, but not including, stateClose, and only with a
            // positive user id, so the sleep, wake and restore states count as logged on.
            return ( m_state >= stateOpen && m_state < stateClose && m_id > 0 );
        }

        //------------------------------------------------------------------ lgsession

        public bool logout()
        {
            return logoutQuery();
        }

        protected bool logoutQuery()
        {
            // Logout is refused unless isLogon holds.
            if ( ! isLogon() ) return false;

            logMsg( "logout user = " + m_id + "..." );

            // The request identifies the session by hsh, sid and key plus the user id, the same
            // way wakeQuery does.
            LGData p = LGData.lgData( "data" );
                   p.nodeAdd( "session" );
                   p.attrAdd( "session.hsh", m_hsh );
                   p.attrAdd( "session.sid", m_sid );
                   p.attrAdd( "session.key", m_key );
                   p.nodeAdd( "user" );
                   p.attrAddInt( "user.id", m_id );

            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctr", "/session/user/logout", p );
            r.cb( LGCallback.lgCallback( this, onLogoutQuery ) );
            return sendProxy( r );
        }

        protected void onLogoutQuery( LGEvent e )
        {
            LGApplication.app().tracker().gaTrackEvent("leave",string.Empty,(int)e.m_error);
            // Failures report eventLogout with errorUnknown and then close. Success closes with
            // errorNone, which from stateOpen sends eventClose.
            if ( e.isError() )
            {
                logMsg( "logout failed, logout error = " + e.m_error );

                eventSend( eventLogout, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            LGSessionRequest u = (LGSessionRequest)e.m_data;
            if ( u.isError() )
            {
                logMsg( "logout failed, login error = " + u.error() );

                eventSend( eventLogout, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            logMsg( "logout ok" );

            close();
        }

        //------------------------------------------------------------------ ssession

        protected bool serverQuery()
        {
            // This HTTP poll is used while the socket is down. One proxy request carries every
            // waiting server command, and its answer carries the server's replies and pushes.
            if ( m_state != stateOpen ) return false;
            long now = LGApplication.now();

            // queryStart means no poll has ever gone out, and queryWaste means one is outstanding
            // (sent, with no reply yet). queryNeed means requests are waiting and the last reply
            // is at least m_queryWait old.
            bool queryStart = m_querySend < 1 && m_queryRecv < 1;
            bool queryWaste = m_querySend > 0 && m_queryRecv < 1;
            bool queryNeed  = m_srvRequestWait.Count > 0 && m_queryRecv > 0 && ( now - m_queryRecv ) >= m_queryWait;
            // The very first poll always goes out. With requests waiting, a poll goes once the
            // last reply is old enough; otherwise one goes m_queryPeriod after the last reply, and
            // none goes while a poll is outstanding. For example, with the last reply at 10000 and
            // a request queued, now 10300 sends; with nothing queued, the next poll is at 12500.
            bool queryPing  = queryStart ? true : ( queryNeed && ! queryWaste ) ? true : ( ! queryWaste && ! queryStart ) ? ( ( m_queryRecv + m_queryPeriod ) <= now ) : false;

            if ( ! queryPing ) return true;

            // Clearing m_queryRecv marks the poll as outstanding until onServerQuery stamps the
            // reply time.
            m_querySend = LGApplication.now();
            m_queryRecv = 0;

            LGData p = LGData.lgData( "data" );
            LGData q = p.nodeAdd( "query" );
            q.attrAdd( "wait", m_queryWait );

            // Each waiting server request moves to the query queue, and its command node is copied
            // into the query node, so its answer completes it in order.
            while ( m_srvRequestWait.Count > 0 )
            {
                LGSessionRequest r = (LGSessionRequest)m_srvRequestWait.Dequeue();
                m_srvRequestQuery.Enqueue( r );
                q.nodeAdd( r.cmd() );
            }

            // The poll itself is a cmd_ctp proxy request, so it uses the HTTP pool and is released
            // in order with the other proxy requests.
            LGSessionRequest u = LGSessionRequest.lgRequest( "cmd_ctp", "/session/query", p );
            u.cb( LGCallback.lgCallback( this, onServerQuery ) );
            return sendProxy( u );
        }

        protected void onServerQuery( LGEvent e )
        {
            // The receive time is stamped before any check, so even a failed reply ends the
            // outstanding poll; a failure then closes the session.
            m_queryRecv = LGApplication.now();

            if ( e.isError() )
            {
                logMsg( "query failed - unknown error" );
                close( errorUnknown );
                return;
            }

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.msg().name() != "ok" )
            {
                logMsg( "query failed - answer error" );
                close( errorUnknown );
                return;
            }

            // Each child node of the ok answer becomes a request passed to onServerRecv, the same
            // entry point as socket traffic, so answers and pushes are handled the same way.
            for( int i = 0; i < r.msg().nodeCount(); ++i )
            {
                onServerRecv( LGEvent.lgEvent( string.Empty, 0, this, LGSessionRequest.lgRequest( r.msg().node( i ) ) ) );
            }
        }

        //------------------------------------------------------------------ ssession

        protected bool wakeQuery()
        {
            // This runs only from stateSleep. resume comes first, and the wake request is sent
            // later by onUpdate.
            if ( m_state != stateSleep ) return false;
            resume();

            m_state   = stateWakeQuery;

            eventSend( eventWakeTry, this, errorNone );
            logMsg( "wake query..." );

            // The session is identified by hsh, sid, key and user id, all kept through the sleep.
            LGData p = LGData.lgData( "data" );
                   p.nodeAdd( "session" );
                   p.attrAdd( "session.hsh", m_hsh );
                   p.attrAdd( "session.sid", m_sid );
                   p.attrAdd( "session.key", m_key );
                   p.nodeAdd( "user" );
                   p.attrAddInt( "user.id", m_id );

            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctr", "/session/user/wake", p );
            r.cb( LGCallback.lgCallback( this, onWakeQuery ) );
            return sendProxy( r );
        }

        protected void onWakeQuery( LGEvent e )
        {
            LGApplication.app().tracker().gaTrackEvent("wake",string.Empty,(int)e.m_error);
            // A reply after the state has moved on is ignored. An answer error means the session
            // can no longer be woken, so eventWake goes out with errorUnknown and close follows,
            // sending eventClose with errorNone from this state.
            if ( m_state != stateWakeQuery ) return;

            LGSessionRequest u = (LGSessionRequest)e.m_data;
            if ( u.isError() )
            {
                logMsg( "wake query failed, session has expired error = " + u.error() );

                eventSend( eventWake, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            logMsg( "wake query ok" );

            // stateWake lets onSocketConnect accept the reconnect and set m_wake, after which
            // balance and profile load as on a fresh open.
            m_state = stateWake;

            logMsg( "try to wake socket connection" );

            if ( ! m_socket.reconnect() )
            {
                logMsg( "session open failed, cant open socket" );

                eventSend( eventWake, this, errorUnknown );
                close( errorUnknown );
                return;
            }
        }

        //------------------------------------------------------------------ ssession

        protected bool sleepQuery()
        {
            // No sleep request is sent: onSleepQuery is called with null straight away, so a call
            // from stateOpen always ends in stateSleep.
            if ( m_state == stateSleep ) return true;

            if ( m_state != stateOpen ) return false;

            // The intermediate state has to be set, because onSleepQuery acts only in
            // stateSleepQuery.
            m_state   = stateSleepQuery;

            //------------------------
            eventSend( eventSleepTry, this, errorNone );
            logMsg( "sleep query..." );
            onSleepQuery( null );

            return true;
        }

        protected void onSleepQuery( LGEvent e )
        {
            if ( m_state != stateSleepQuery ) return;

            // A null event gives a null request, which proceeds to sleep; only a request carrying
            // an error closes the session.
            LGSessionRequest u = e == null ? null : (LGSessionRequest)e.m_data;
            if ( u == null )
            {
           	    //не будем закрывать сессиюм при отсутствии ответа - это плохо.
            }
            else if ( u.isError() )
            {
                logMsg( "sleep query failed, session has expired error = " + u.error() );

                eventSend( eventSleep, this, errorUnknown );
                close( errorUnknown );
                return;
            }

            // Reaching sleep sends eventSleep with errorNone and then pauses the object.
            logMsg( "sleep query ok" );

            m_state = stateSleep;

            logMsg( "now is sleeping" );

            eventSend( eventSleep, this, errorNone );

            //------------------------
            pause();
        }

        //------------------------------------------------------------------ gsession

        protected bool ping()
        {
            // A ping is sent only while open; the current time goes as timer.value through the
            // server pipeline.
            if ( m_state != stateOpen ) return false;
            logMsg( "ping server..." );

            long time = LGApplication.now();

            LGData p = LGData.lgData( "data" );
            p.nodeAdd( "timer" );
            p.attrAdd( "timer.value", time );

            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_cts", "/lobby/ping", p );
            r.cb( LGCallback.lgCallback( this, onPing ) );
            return sendServer( r );
        }

        protected void onPing( LGEvent e )
        {
            if ( e.isError() )
            {
                logMsg( "ping failed - unknown error" );

                close( errorUnknown );
                return;
            }

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            // onPing handles two cases. A server-pushed /lobby/ping arrives as cmd_stc and is
            // answered with a pong that echoes its timer value; a msg_stc is the answer to this
            // session's own ping. Anything else closes the session.
            if ( r.cmd().name() == "cmd_stc" )
            {
                logMsg( "ping from server ok" );

                LGData p = r.cmd();

                long time = p.attrLong( "timer.value" );

                pong( time );
            }
            else if ( r.cmd().name() == "msg_stc" )
            {
                logMsg( "ping server ok" );
            }
            else
            {
                logMsg( "ping failed - invalid packet" );

                close( errorUnknown );
                return;
            }
        }

        protected bool pong( long value )
        {
            // The echoed value is sent back unchanged as a long.
            if ( m_state != stateOpen ) return false;
            logMsg( "pong to server..." );

            LGData p = LGData.lgData( "data" );
            p.nodeAdd( "timer" );
            p.attrAddLong( "timer.value", value );

            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_cts", "/lobby/pong", p );
            r.cb( LGCallback.lgCallback( this, onPong ) );
            return sendServer( r );
        }

        protected void onPong( LGEvent e )
        {
            if ( e.isError() )
            {
                logMsg( "pong failed - unknown error" );

                close( errorUnknown );
                return;
            }

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            // An answer error closes the session, the same as a transport error.
            if ( r.isError() )
            {
                logMsg( "Spong failed - unknown error" );

                close( errorUnknown );
                return;
            }
 

            // timer.late from the pong answer is logged as the latency in milliseconds.
            long delay = r.msg().attrInt( "timer.late" );
            
            logMsg( "ping ok, latency = " + delay + "ms" );
        }
        
        //----------------------------balance

        public long balance()
        {
            return m_balance;
        }

        public long balance( bool query )
        {
            // With query set the request is only queued, so the value returned is still the old
            // balance; the new one arrives with eventBalance.
            if ( query )
            {
                balanceQuery();
            }

            return m_balance;
        }

        protected bool balanceQuery()
        {
            // Balance is accepted in stateBind during opening and in stateOpen for refreshes.
            if ( m_state != stateBind && m_state != stateOpen ) return false;

            logMsg( "balance query..." );

            LGData p = LGData.lgData( "data" );
            p.nodeAdd( "user" );
            p.attrAddInt( "user.id", m_id );

            // Balance goes through the server pipeline, so it waits for the socket or for an HTTP
            // poll.
            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_cts", "/bankerfun/balance_get", p );
            r.cb( LGCallback.lgCallback( this, onBalanceQuery ) );
            return sendServer( r );
        }

        protected void onBalanceQuery( LGEvent e )
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
                // The balance arrives encoded and is decoded with the session key; a failed answer
                // leaves the old value in place.
                m_balance = LGCommon.balanceDecode( r.msg().attrStr( "user.balance" ), m_key );

                logMsg( "balance query ok = " + m_balance );
            }

            //---------------
            if ( m_state != stateBind)
            {
            	// Outside the opening sequence the answer only refreshes the balance: eventBalance
            	// goes out with its error code, and an error closes the session.
            	LGApplication.app().manager().eventSend( this, eventBalance, this, r.error() );
            	if ( r.isError() )
            	{
                    logMsg( "balance query error = " + r.error() );
            		close( errorUnknown );
            		return;
            	}
            	return;
            }

            // During opening, an error aborts the open. Success moves to stateBalance and loads
            // the profile.
            if ( r.isError() )
            {
                logMsg( "open session failed - balance query error = " + r.error() );
                close( errorUnknown );
                return;
            }

            m_state = stateBalance;
            profileLoad();
        }

        //-------------------------------profile

        public bool profileLoad()
        {
            // The profile loads during opening (stateBalance) or as a refresh while open.
            if ( m_state != stateBalance && m_state != stateOpen ) return false;

            logMsg( "profile load..." );

            LGData p = LGData.lgData( "data" );
            p.nodeAdd( "user" );
            p.attrAddInt( "user.id", m_id );

            // The profile is fetched through the proxy, unlike the balance, which goes to the
            // server.
            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctp", "/session/user/profile/common/load", p );
            r.cb( LGCallback.lgCallback( this, onProfileLoad ) );
            return sendProxy( r );
        }

        private void onProfileLoad( LGEvent e )
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
                logMsg( "profile load ok" );

                // LGMUser.lgMe starts the avatar download, then the stored current user takes the
                // profile fields, read the same way as in the logon handlers.
                SELSALIO.Models.LGMUser m = SELSALIO.Models.LGMUser.lgMe( );
                m.avatarDownload( );

              SELSALIO.Models.LGMUser u = LGApplication.app().storage().me();
              u.m_login    = LGCommon.urlDecode( r.msg().attrStr( "user.login"    ) );
              u.m_password = LGCommon.urlDecode( r.msg().attrStr( "user.password" ) );
              u.m_nick     = LGCommon.urlDecode( r.msg().attrStr( "user.nick"     ) );
              u.m_enterFirst= LGCommon.localDateTime( r.msg().attrStr( "user.register" ) );
              u.m_enterLast  = LGCommon.nowDateTime();
              u.m_gender   = r.msg().attrInt(  "user.gender"  );
              u.m_birthday = r.msg().attrStr(  "user.birthday"  );
              u.m_avatar   = r.msg().attrInt(  "user.avatar"  );
              u.m_color    = r.msg().attrStr(  "user.color"  );
              u.m_status   = r.msg().attrInt(  "user.status"  );
              u.m_rating   = r.msg().attrInt(  "user.rating"  );
              u.m_language = r.msg().attrInt(  "user.language" );
              u.m_languageGeo = r.msg().attrInt(  "user.place_language" );
              u.m_country  = r.msg().attrInt(  "user.country" );
              u.m_countryGeo = r.msg().attrInt(  "user.place_country" );
              u.m_city     = r.msg().attrStr(  "user.place_city"  );
              u.m_cityGeo  = r.msg().attrInt(  "user.place_city"  );
              u.m_cityGeoName = LGApplication.app().isLanguage( "ru" ) ? LGCommon.urlDecode( r.msg().attrStr( "user.place_city_ru" ) ) : LGCommon.urlDecode( r.msg().attrStr( "user.place_city_en" ) );
            }

            //---------------
            if ( m_state != stateBalance)
            {
            	logMsg( "profile load error = " + r.error() );

            	// Outside the opening sequence, eventProfile carries the error code and an error
            	// closes the session.
            	LGApplication.app().manager().eventSend( this, eventProfile, this, r.error() );
            	if ( r.isError() )
            	{
            		close( errorUnknown );
            		return;
            	}
            	return;
            }

            // During opening, a profile error aborts the open.
            if ( r.isError() )
            {
                logMsg( "open session failed - profile load error = " + r.error() );
                close( errorUnknown );
                return;
            }

            // The open completes here. A wake sends eventWake and eventBalance and stops there. A
            // fresh open also saves the account with a last-entry time, sends eventOpen and
            // eventBalance, navigates to the location path from the logon reply and records an
            // enter event.
            m_state = stateOpen;

            if ( m_wake )
            {
                m_wake = false;

                logMsg( "wake session ok" );

                LGApplication.app().manager().eventSend( this, eventWake, this, LGSession.errorNone );
                LGApplication.app().manager().eventSend( this, eventBalance, this, LGSession.errorNone );
            }
            else
            {
                logMsg( "open session ok" );

                // The last-entry time is written in the format day.month.year hours:minutes.
                accountKeep( "last", LGCommon.nowDateTime().ToString( "dd.MM.yyyy HH:mm" ) );

                LGApplication.app().manager().eventSend( this, eventOpen,    this, LGSession.errorNone );
                LGApplication.app().manager().eventSend( this, eventBalance, this, LGSession.errorNone );

                //---------------
                LGApplication.app().navigator().location( m_locationServer );
                LGApplication.app().tracker().gaTrackEvent("enter",string.Empty,0);
            }
        }

        // The account is kept for LGSEnter and LGSLogonLast at the next start, with more named values.
        private void accountKeep( params string[] more )
        {
            // Nothing is written unless the application's remember setting is on.
            if ( ! LGApplication.app().remember() ) return;
            SELSALIO.Models.LGMUser me = LGApplication.app().storage().me();
            // The list alternates names and values, so more must have an even count, or saved[i +
            // 1] runs past the end. Each pair becomes a file under userData named by the name and
            // holding the value; for example, ("last", time) writes userData/login,
            // userData/password, userData/nick and userData/last.
            List<string> saved = new List<string> { "login", me.m_login, "password", me.m_password, "nick", me.m_nick };
            saved.AddRange( more );
            for ( int i = 0; i < saved.Count; i += 2 )
            {
                SELSALIO.Common.File.LGFileString f = new SELSALIO.Common.File.LGFileString();
                f.contentStringSet( saved[i + 1] );
                f.save( "userData/" + saved[i] );
            }
        }

        public bool profileSave( string login, string password, string nick, int gender, string birthday, int language, int country, int avatar, string color )
        {
            // Saving is refused unless isLogon holds.
            if ( ! isLogon() ) return false;

            // A non-null login needs at least 3 characters, and a non-null password or nick at
            // least 1; null means keep the stored value.
            if ( login    != null && login.Length    < 3 ) return false;
            if ( password != null && password.Length < 1 ) return false;
            if ( nick     != null && nick.Length     < 1 ) return false;

            SELSALIO.Models.LGMUser u = LGApplication.app().storage().me();

            logMsg( "profile save..." );

            LGData p = LGData.lgData( "data" );
            p.nodeAdd( "user" );
            // Missing fields fall back to the stored user. A gender outside 1 to 3, a language or
            // country at or below 0, a negative avatar or a null birthday keeps the current value,
            // and a null color uses the stored one or FFFFFF. For example, profileSave(null, null,
            // "abc", 0, null, 0, 0, -1, null) changes only the nick.
            p.attrAdd   ( "user.login",    login == null    ? LGCommon.urlEncode( u.m_login    ) : LGCommon.urlEncode( login    ) );
            p.attrAdd   ( "user.password", password == null ? LGCommon.urlEncode( u.m_password ) : LGCommon.urlEncode( password ) );
            p.attrAdd   ( "user.nick",     nick == null     ? LGCommon.urlEncode( u.m_nick     ) : LGCommon.urlEncode( nick     ) );
            p.attrAddInt( "user.gender",   gender <1 || gender > 3 ? u.m_gender : gender );
            p.attrAdd   ( "user.birthday", birthday == null ? u.m_birthday : birthday  );
            p.attrAddInt( "user.language", language <= 0      ? u.m_language : language );
            p.attrAddInt( "user.country",  country  <= 0      ? u.m_country  : country );
            p.attrAddInt( "user.avatar",   avatar < 0        ? u.m_avatar   : avatar );
            p.attrAdd   ( "user.color",    color == null      ? (u.m_color == null ? "FFFFFF" : u.m_color ) : color );

            // The save goes through the proxy as cmd_ctp, the same way the profile is loaded.
            LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctp", "/session/user/profile/common/save", p );
            r.cb( LGCallback.lgCallback( this, onProfileSave ) );
            return sendProxy( r );
        }

        private void onProfileSave( LGEvent e )
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            // On success, and only while still logged on, the session and the stored user take the
            // fields read from r.cmd().
            if ( r.isError() == false && isLogon() )
            {
                  m_login    = LGCommon.urlDecode( r.cmd().attrStr( "user.login"    ) );
                  m_password = LGCommon.urlDecode( r.cmd().attrStr( "user.password" ) );
                  m_nick     = LGCommon.urlDecode( r.cmd().attrStr( "user.nick"     ) );

                  SELSALIO.Models.LGMUser u = LGApplication.app().storage().me();
                  u.m_login    = LGCommon.urlDecode( r.cmd().attrStr( "user.login"    ) );
                  u.m_password = LGCommon.urlDecode( r.cmd().attrStr( "user.password" ) );
                  u.m_nick     = LGCommon.urlDecode( r.cmd().attrStr( "user.nick"     ) );
                  u.m_gender   = r.cmd().attrInt(  "user.gender"  );
                  u.m_birthday = r.cmd().attrStr(  "user.birthday"  );
                  u.m_language = r.cmd().attrInt(  "user.language" );
                  u.m_country  = r.cmd().attrInt(  "user.country" );
                  u.m_avatar   = r.cmd().attrInt(  "user.avatar"  );
                  u.m_color    = r.cmd().attrStr(  "user.color"  );
                  // accountKeep with no extra pairs rewrites only the login, password and nick
                  // files.
                  accountKeep();
            }

            // eventProfileSave goes out with the error code whether or not the save succeeded.
            LGApplication.app().manager().eventSend( this, eventProfileSave, this, r.error() );
        }

        //------------------------notify

        protected void onBalanceUpdate( LGEvent e )
        {
            // A pushed balance is read from the push's command data and decoded with the session
            // key, the same way as a queried balance.
            logMsg( "balance update notification" );

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
                m_balance = LGCommon.balanceDecode( r.cmd().attrStr( "user.balance" ), m_key );

                logMsg( "balance = " + m_balance );
            }

            // eventBalance carries the push's error code, and an error closes the session.
            LGApplication.app().manager().eventSend( this, eventBalance, this, r.error() );
            if ( r.isError() )
            {
                close( errorUnknown );
                return;
            }
        }

        protected void onRatingUpdate( LGEvent e )
        {
            logMsg( "rating update notification" );

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
              // A rating push updates the shared LGMUserStat from the command's user node.
              LGData n = r.cmd().node( "user" );
              SELSALIO.Models.LGMUserStat s = SELSALIO.Models.LGMUserStat.lgStat();
              s.update( n );
            }

            LGApplication.app().manager().eventSend( this, eventRating, this, r.error() );
            if ( r.isError() )
            {
                close( errorUnknown );
                return;
            }
        }

        //----------------------------moderation

        protected void onBan( LGEvent e )
        {
            // Moderation and chat pushes are not read here. Each is re-broadcast as its own event
            // with the error code, and an error closes the session. onBlock, onKill, onDrop,
            // onTimeout and onMessage below follow the same pattern.
            logMsg( "user ban/unban notification" );

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
            }

            LGApplication.app().manager().eventSend( this, eventBan, this, r.error() );
            if ( r.isError() )
            {
                close( errorUnknown );
                return;
            }
        }

        protected void onBlock( LGEvent e )
        {
            logMsg( "user block/unblock notification" );

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
            }

            LGApplication.app().manager().eventSend( this, eventBlock, this, r.error() );
            if ( r.isError() )
            {
                close( errorUnknown );
                return;
            }
        }

        protected void onKill( LGEvent e )
        {
            logMsg( "user kill notification" );

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
            }

            LGApplication.app().manager().eventSend( this, eventKill, this, r.error() );
            if ( r.isError() )
            {
                close( errorUnknown );
                return;
            }
        }

        protected void onDrop( LGEvent e )
        {
            logMsg( "user drop notification" );

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
            }

            LGApplication.app().manager().eventSend( this, eventDrop, this, r.error() );
            if ( r.isError() )
            {
                close( errorUnknown );
                return;
            }
        }

        protected void onTimeout( LGEvent e )
        {
            logMsg( "user timeout notification" );

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
            }

            LGApplication.app().manager().eventSend( this, eventTimeout, this, r.error() );
            if ( r.isError() )
            {
                close( errorUnknown );
                return;
            }
        }

        //----------------------------chat

        protected void onMessage( LGEvent e )
        {
            logMsg( "global message notification" );

            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if ( r.isOk() )
            {
            }

            LGApplication.app().manager().eventSend( this, eventMessage, this, r.error() );
            if ( r.isError() )
            {
                close( errorUnknown );
                return;
            }
        }


        private static string getDefaultPhotoUrlUpload(string key)
        {
            // The upload address is built with the key appended as a query parameter, without
            // encoding.
            return "https://img.portal.example/tools/adduserpic.php?AddUserpic&key=" + key
                    + "&type=0";
        }

        public string photoUrlUpload()
        {
            // This returns null unless logged on, so callers must check for null before using the
            // address.
            if (!isLogon())
            {
                return null;
            }

            return photoUrlUpload(m_key);
        }

        public string photoUrlUpload(String key)
        {
            return getDefaultPhotoUrlUpload(key);
        }

        public string photoUrlDel( string images )
        {
            // This returns null unless logged on; otherwise it builds the address with the session
            // key.
            if (!isLogon())
            {
                return null;
            }

            return photoUrlDel(m_key, images);
        }

        public string photoUrlDel(String key, String images)
        {
            return getDefaultPhotoUrlDel(key, images);
        }

        public static string getDefaultPhotoUrlDel(String key, String images)
        {
            // images is appended exactly as given, before the key, so any formatting or escaping
            // is up to the caller.
            return "https://img.portal.example/tools/adduserpic.php?DelUserpic&images="
                  + images + "&key=" + key;
        }
    }
}
