/*
 * Makes one HTTP request at a time and keeps its raw response body for later parsing. query sends
 * a GET; queryData serializes an LGData with LGSessionPack.toXml and POSTs it. Both report to a
 * callback whose event carries this object as sender and data, so the handler reads the body
 * through responseData. Each send bumps a counter captured by its callback, so a newer request or
 * cancel makes an older answer vanish without any callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using SELSALIO.Common.Events;
using SELSALIO.Session;

namespace SELSALIO.Common.Http
{
    public class LGHttpData : LGObject
    {
        protected Dictionary<string, string> m_headers = new Dictionary<string, string>();
        protected LGData m_request;
        protected byte[] m_response;
        /// <summary>
        /// Number of the latest request. A response whose captured number differs is dropped.
        /// </summary>
        protected int    m_query;

        public void headerAddStandart()
        {
            m_headers[ "User-Agent" ]    = "LGClient/1.0";
            m_headers[ "Accept" ]        = "text/xml";
            m_headers[ "Cache-Control" ] = "no-cache";
            m_headers[ "Pragma" ]        = "no-cache";
        }

        public void query( string url, Action<LGEvent> cb )
        {
            m_request = null;
            // The event has an empty name; it is not broadcast but passed straight to cb.
            send( url, null, error => cb( LGEvent.lgEvent( string.Empty, error, this, this ) ) );
        }

        public void queryData( string url, LGData data, Action<LGEvent> cb )
        {
            m_request = data;
            send( url, LGSessionPack.toXml( data ), error => cb( LGEvent.lgEvent( string.Empty, error, this, this ) ) );
        }

        public LGData responseData()
        {
            // Null while a request is pending or after it failed, because send clears the body
            // first and only a success sets it.
            return m_response == null ? null : LGData.lgDataFromString( Encoding.UTF8.GetString( m_response ) );
        }

        public LGData requestData()
        {
            return m_request;
        }

        public void cancel()
        {
            ++m_query;
        }

        // GET (body null) or POST text/xml through BestHTTP, as LGImage; done(error) runs on the main thread unless
        // cancelled. An HTTP status from 400 on is the error.
        protected void send( string url, string body, Action<long> done )
        {
            int query = ++m_query;
            m_response = null;
            HTTPRequest request = new HTTPRequest( new Uri( url ), body == null ? HTTPMethods.Get : HTTPMethods.Post, ( r, response ) =>
            {
                if ( query != m_query ) return;
                // No response at all gives error 1. A 404 status gives error 404, and a 200 gives
                // 0.
                long error = response == null ? 1 : response.StatusCode >= 400 ? response.StatusCode : 0;
                m_response = error == 0 ? response.Data : null;
                done( error );
            } );
            foreach ( KeyValuePair<string, string> h in m_headers ) request.AddHeader( h.Key, h.Value );
            if ( body != null )
            {
                request.AddHeader( "Content-Type", "text/xml; charset=utf-8" );
                request.RawData = Encoding.UTF8.GetBytes( body );
            }
            request.Send();
        }
    }
}
