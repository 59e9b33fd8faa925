/*
 * Routes named events from senders to handlers signed by an owner, and also holds delayed events
 * and repeating schedules that onUpdate sends. Each send works on a copy of the handler list, and
 * removed signs are marked dead. A handler may therefore sign or unsign others mid-send; a removed
 * handler is not called afterwards, and a newly signed one waits for the next send. Events delayed
 * during onUpdate wait for the following update, because the queue is swapped out before it is
 * sent.
 */
using System;
using System.Collections.Generic;

namespace SELSALIO.Common.Events
{
    public class LGEventManager : LGObjectUpdate
    {
        protected class LGEventSign
        {
            public object m_owner;
            public Action<LGEvent> m_action;
            /// <summary>
            /// Set when the sign is removed, so a list copy already taken by eventSend skips it.
            /// </summary>
            public bool m_dead;
        }

        protected Dictionary<string, List<LGEventSign>> m_signs = new Dictionary<string, List<LGEventSign>>();
        protected List<LGEvent> m_delayed = new List<LGEvent>();
        protected List<LGEventSchedule> m_schedules = new List<LGEventSchedule>();

        public LGEventManager()
        {
            m_uniqueName = "event manager";
        }

        public bool eventSign(object owner, string name, Action<LGEvent> action)
        {
            List<LGEventSign> list;
            if (!m_signs.TryGetValue(name, out list))
                m_signs[name] = list = new List<LGEventSign>();
            // The same owner with an equal delegate (same target and method) is a duplicate: the
            // call returns false and adds nothing.
            if (list.Exists(s => s.m_owner == owner && s.m_action == action))
                return false;
            list.Add(new LGEventSign { m_owner = owner, m_action = action });
            return true;
        }

        public bool eventUnsign(object owner, string name, Action<LGEvent> action)
        {
            List<LGEventSign> list;
            if (!m_signs.TryGetValue(name, out list))
                return false;
            int i = list.FindIndex(s => s.m_owner == owner && s.m_action == action);
            if (i < 0)
                return false;
            // Only one sign can match, because eventSign refuses duplicates.
            list[i].m_dead = true;
            list.RemoveAt(i);
            return true;
        }

        public int eventUnsignAll(object owner)
        {
            int count = 0;
            foreach (List<LGEventSign> list in m_signs.Values)
            {
                // Walks backwards so that RemoveAt does not shift entries still to be checked.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i].m_owner != owner)
                        continue;
                    list[i].m_dead = true;
                    list.RemoveAt(i);
                    count++;
                }
            }
            return count;
        }

        public LGEvent eventSend(object sender, string name, object data, long error)
        {
            return eventSend(LGEvent.lgEvent(name, error, sender, data));
        }

        public LGEvent eventSend(LGEvent e)
        {
            List<LGEventSign> list;
            // A null name, or one nobody has signed, is returned without being sent.
            if (e.m_name == null || !m_signs.TryGetValue(e.m_name, out list))
                return e;
            foreach (LGEventSign s in list.ToArray())
            {
                if (!s.m_dead)
                    s.m_action(e);
            }
            return e;
        }

        public LGEvent eventDelay(object sender, string name, object data, long error)
        {
            LGEvent e = LGEvent.lgEvent(name, error, sender, data);
            m_delayed.Add(e);
            return e;
        }

        public LGEventSchedule eventSchedule(object owner, string name, long count, long period, long delay, object data = null)
        {
            LGEventSchedule s = new LGEventSchedule();
            s.m_sender = owner;
            s.m_name = name;
            s.m_data = data;
            s.m_count = count;
            s.m_period = period;
            s.m_next = LGApplication.now() + delay;
            m_schedules.Add(s);
            return s;
        }

        public bool eventUnschedule(object owner, string name)
        {
            return m_schedules.RemoveAll(s => s.m_sender == owner && s.m_name == name) > 0;
        }

        public int eventUnscheduleAll(object owner)
        {
            return m_schedules.RemoveAll(s => s.m_sender == owner);
        }

        protected override void onUpdate(long now)
        {
            List<LGEvent> delayed = m_delayed;
            m_delayed = new List<LGEvent>();
            foreach (LGEvent e in delayed)
                eventSend(e);

            foreach (LGEventSchedule s in m_schedules.ToArray())
            {
                // Skips schedules that are not due yet, and ones a handler unscheduled earlier in
                // this pass.
                if (s.m_next > now || !m_schedules.Contains(s))
                    continue;
                // A count of 0 or less repeats without end. A positive count removes the schedule
                // once it reaches zero, and that last pass still sends: count 3 sends three times.
                if (s.m_count > 0 && --s.m_count == 0)
                    m_schedules.Remove(s);
                // A schedule that fell more than a period behind restarts one period from now,
                // without catching up. E.g. next 100, period 10, now 135: next becomes 110, which
                // is still due, so it is set to 145.
                s.m_next += s.m_period;
                if (s.m_next <= now)
                    s.m_next = now + s.m_period;
                // The schedule is itself the event, so handlers see its name, sender and data.
                eventSend(s);
            }
        }
    }
}
