/*
 * A repeating event: m_count sends are left, and zero or less means endless.
 */
namespace SELSALIO.Common.Events
{
    public class LGEventSchedule : LGEvent
    {
        public long m_count;
        public long m_period;
        public long m_next;
    }
}
