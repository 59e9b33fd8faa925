/*
 * Stores an LGData as UTF-8 text made by its toString and parsed back with lgDataFromString. A
 * parse that yields null fails the load and keeps the previous content.
 */
using System.Text;

namespace SELSALIO.Common.File
{
    public class LGFileData : LGFile
    {
        protected LGData m_content;

        public LGData contentData()
        {
            return m_content;
        }

        public void contentDataSet(LGData d)
        {
            m_content = d;
        }

        protected override bool fromBytes(byte[] bytes)
        {
            LGData d = LGData.lgDataFromString(Encoding.UTF8.GetString(bytes));
            if (d == null)
                return false;
            m_content = d;
            return true;
        }

        protected override byte[] toBytes()
        {
            return Encoding.UTF8.GetBytes(m_content.toString());
        }
    }
}
