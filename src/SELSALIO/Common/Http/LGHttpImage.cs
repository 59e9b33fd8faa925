/*
 * Wraps the inherited raw response bytes in an LGImage, and returns an empty image when no
 * response bytes are stored.
 */
namespace SELSALIO.Common.Http
{
    public class LGHttpImage : LGHttpData
    {
        public LGImage responseImage()
        {
            LGImage image = new LGImage();
            if ( m_response != null ) image.fromByte( m_response );
            return image;
        }
    }
}
