/*
 * Reads the client's language, city and country from a data node, turning missing attributes into
 * empty strings; a null node keeps earlier values and returns false.
 */
using SELSALIO.Common;

namespace SELSALIO.Session
{
    public class LGSessionLocation : LGObject
    {
        public string m_language = string.Empty;
        public string m_city     = string.Empty;
        public string m_country  = string.Empty;

        public bool fromData( LGData client )
        {
            if ( client == null ) return false;
            m_language = client.attrStr( "language" ) ?? string.Empty;
            m_city     = client.attrStr( "city" )     ?? string.Empty;
            m_country  = client.attrStr( "country" )  ?? string.Empty;
            return true;
        }
    }
}
