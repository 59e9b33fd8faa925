/*
 * Stores a texture as JPEG at quality 90. Loading decodes into a new texture, whose 2×2 size
 * LoadImage replaces. If decoding fails, the old content is kept.
 */
using UnityEngine;

namespace SELSALIO.Common.File
{
    public class LGFileImage : LGFile
    {
        protected Texture2D m_content;

        public Texture2D contentImage()
        {
            return m_content;
        }

        public void contentImageSet(Texture2D t)
        {
            m_content = t;
        }

        protected override bool fromBytes(byte[] bytes)
        {
            Texture2D t = new Texture2D(2, 2);
            if (!t.LoadImage(bytes))
                return false;
            m_content = t;
            return true;
        }

        protected override byte[] toBytes()
        {
            return m_content.EncodeToJPG(90);
        }
    }
}
