/*
 * Base class for objects that run a periodic callback. start() records the start time, delay and
 * period, and each outside call to update() checks the run state and the elapsed time before it
 * invokes onUpdate. All times come from LGApplication.now(), and a zero timestamp means "not set",
 * so running means started, not stopped and not paused. pause() and resume() only set or clear the
 * pause stamp and call their hooks; they do not move the schedule.
 */
namespace SELSALIO.Common
{
    public class LGObjectUpdate : LGObject
    {
        protected object m_lock;

        /// <summary>
        /// Set by create() and destroy(). No timing logic here reads them.
        /// </summary>
        protected long m_timeCreate;
        protected long m_timeDestroy;

        protected long m_timeDelay;
        protected long m_timePeriod;

        protected long m_timeStart;
        protected long m_timeStop;
        protected long m_timePause;

        protected long m_timeLast;

        public LGObjectUpdate () : base ()
        {
            m_uniqueName = "object update";

            m_lock = null;

            m_timeCreate = 0;
            m_timeDestroy = 0;

            m_timeDelay = 0;
            m_timePeriod = 0;

            m_timeStart = 0;
            m_timePause = 0;
            m_timeStop = 0;
            
            m_timeLast = 0;
        }

        public override bool create ()
        {
            if (!base.create ())
            {
                return false;
            }

            m_timeCreate = LGApplication.now ();
            m_timeDestroy = 0;

            return true;
        }

        protected override bool onCreate ()
        {
            return true;
        }

        public override void destroy () 
        {
            base.destroy ();

            m_timeDestroy = LGApplication.now ();
        }

        protected override void onDestroy ()
        {
        }

        public bool isRun ()
        {
            // A start stamp of zero means the object was never started. Stop and pause stamps
            // below one mean not stopped and not paused.
            return m_timeStart > 0 && m_timeStop < 1 && m_timePause < 1;
        }

        public bool isPause ()
        {
            return m_timeStart > 0 && m_timeStop < 1 && m_timePause > 0;
        }

        public virtual bool start (long period)
        {
            return start (period, 0);
        }

        public virtual bool start (long period, long delay)
        {
            m_timeStart = LGApplication.now ();
            m_timePause = 0;
            m_timeStop = 0;

            // Because the last time is seeded with the start time, the first onUpdate waits a full
            // period as well as the delay.
            m_timeLast = m_timeStart;

            m_timeDelay = delay;
            m_timePeriod = period;

            return true;
        }

        public virtual void stop ()
        {
            m_timePause = 0;
            // Clearing the pause stamp makes isPause() false once stopped, so a later resume()
            // does nothing.
            m_timeStop = LGApplication.now ();
        }

        public virtual void pause ()
        {
            if (!isRun ())
            {
                return;
            }

            m_timePause = LGApplication.now ();

            onPause ();
        }

        protected virtual void onPause ()
        {
        }

        public virtual void resume ()
        {
            if (!isPause ())
            {
                return;
            }

            // onResume runs while the pause stamp is still set, so the hook still sees isPause()
            // as true.
            onResume ();

            // The time spent paused is not added back. If a period has passed since the last
            // callback, the next update() fires at once.
            m_timePause = 0;
        }

        protected virtual void onResume ()
        {
        }

        public virtual void update ()
        {
            long now = LGApplication.now ();
            
            // Same test as isRun().
            bool run = m_timeStart > 0 && m_timeStop < 1 && m_timePause < 1;
            if (!run)
            {
                return;
            }
            
            if ((m_timeStart + m_timeDelay) > now)
            {
                return;
            }

            // Example: with start 1000, delay 500 and period 200, a call at 1300 returns at the
            // delay check. At 1500 the last time is 1000, and 1000+200 has passed, so onUpdate
            // runs. The next callback is due at 1700.
            if (m_timeLast > 0 && (m_timeLast + m_timePeriod) > now)
            {
                return;
            }

            onUpdate (now);

            m_timeLast = now;
        }

        protected virtual void onUpdate (long now)
        {
        }
    }
}
