/*
 * Stores a string as UTF-8 bytes. Loading always succeeds, and saving null content writes an empty
 * file.
 */
using System.Text;

namespace SELSALIO.Common.File
{
    public class LGFileString : LGFile
    {
        protected string m_content;

        public string contentString()
        {
            return m_content;
        }

        public void contentStringSet(string s)
        {
            m_content = s;
        }

        protected override bool fromBytes(byte[] bytes)
        {
            m_content = Encoding.UTF8.GetString(bytes);
            return true;
        }

        protected override byte[] toBytes()
        {
            return Encoding.UTF8.GetBytes(m_content ?? string.Empty);
        }
    }
}
