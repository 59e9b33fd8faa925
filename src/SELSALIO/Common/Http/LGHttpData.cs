using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using SELSALIO.Common.Events;
using SELSALIO.Session;

namespace SELSALIO.Common.Http
{
    public class LGHttpData : LGObject
    {
        protected static HttpClient s_client = new HttpClient() { Timeout = TimeSpan.FromSeconds( 30 ) };

        protected Dictionary<string, string> m_headers = new Dictionary<string, string>();
        protected LGData m_request;
        protected byte[] m_response;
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
            send( url, null, error => cb( LGEvent.lgEvent( string.Empty, error, this, this ) ) );
        }

        public void queryData( string url, LGData data, Action<LGEvent> cb )
        {
            m_request = data;
            send( url, LGSessionPack.toXml( data ), error => cb( LGEvent.lgEvent( string.Empty, error, this, this ) ) );
        }

        public LGData responseData()
        {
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

        // GET (body null) or POST text/xml; done(error) runs on the main thread unless cancelled.
        protected void send( string url, string body, Action<long> done )
        {
            int query = ++m_query;
            m_response = null;
            url = UnityEngine.Engine.rewriteUrl( url );
            if ( url == null )
            {
                UnityEngine.Engine.post( () => { if ( query == m_query ) done( 1 ); } );
                return;
            }

            HttpRequestMessage m = new HttpRequestMessage( body == null ? HttpMethod.Get : HttpMethod.Post, url );
            foreach ( KeyValuePair<string, string> h in m_headers ) m.Headers.TryAddWithoutValidation( h.Key, h.Value );
            if ( body != null ) m.Content = new StringContent( body, Encoding.UTF8, "text/xml" );

            s_client.SendAsync( m ).ContinueWith( t =>
            {
                byte[] bytes = null;
                long error = 1;
                try
                {
                    HttpResponseMessage r = t.Result;
                    bytes = r.Content.ReadAsByteArrayAsync().Result;
                    error = (int)r.StatusCode >= 400 ? (int)r.StatusCode : 0;
                }
                catch ( Exception )
                {
                }
                UnityEngine.Engine.post( () =>
                {
                    if ( query != m_query ) return;
                    m_response = error == 0 ? bytes : null;
                    done( error );
                } );
            } );
        }
    }
}
