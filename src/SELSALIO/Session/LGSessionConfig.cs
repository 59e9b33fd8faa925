/*
 * Parses the server's proxy list and picks the active one: fromData keeps only proxy nodes with an
 * http address, a socket address and a positive port, and reports whether any survived.
 * proxySelect takes the first kept proxy, or null when none.
 */
using System.Collections;
using SELSALIO.Common;

namespace SELSALIO.Session
{
    public class LGSessionConfig : LGObject
    {
        protected ArrayList      m_proxies = new ArrayList();
        protected LGSessionProxy m_active;

        public bool isValid()
        {
            return m_proxies.Count > 0;
        }

        public bool fromData( LGData config )
        {
            m_proxies.Clear();
            m_active = null;
            // Clearing first means a null or rejected config leaves no stale proxies and no active
            // choice.
            if ( config == null ) return false;

            for ( int i = 0; i < config.nodeCount(); ++i )
            {
                LGData n = config.node( i );
                LGSessionProxy p = new LGSessionProxy();
                p.m_httpAddr   = n.attrStr( "http" );
                p.m_socketAddr = n.attrStr( "addr" );
                p.m_socketPort = n.attrInt( "port" );
                if ( n.isName( "proxy" ) && !string.IsNullOrEmpty( p.m_httpAddr ) && !string.IsNullOrEmpty( p.m_socketAddr ) && p.m_socketPort > 0 )
                    m_proxies.Add( p );
            }
            return isValid();
        }

        public void proxySelect()
        {
            m_active = m_proxies.Count > 0 ? (LGSessionProxy)m_proxies[ 0 ] : null;
        }

        public LGSessionProxy proxyActive()
        {
            return m_active;
        }
    }
}
