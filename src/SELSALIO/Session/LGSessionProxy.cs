/*
 * Plain address record for one proxy: an HTTP address plus a socket host and port.
 */
namespace SELSALIO.Session
{
    public class LGSessionProxy
    {
        public string m_httpAddr;
        public string m_socketAddr;
        public int    m_socketPort;
    }
}
