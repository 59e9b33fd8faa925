/*
 * Carries one notification: the name subscribers match on, the sender, a payload, and an error
 * code in which zero means success, as isError reads it.
 */
namespace SELSALIO.Common.Events
{
    public class LGEvent : LGObject
    {
        public string m_name;
        public object m_sender;
        public object m_data;
        public long m_error;

        public static LGEvent lgEvent(string name, long error, object sender, object data)
        {
            LGEvent e = new LGEvent();
            e.m_name = name;
            e.m_error = error;
            e.m_sender = sender;
            e.m_data = data;
            return e;
        }

        public bool isError()
        {
            return m_error != 0;
        }
    }
}
