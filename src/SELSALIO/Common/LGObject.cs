/*
 * Base for the framework's objects. It gives each instance an id and a log name, and a
 * create/destroy lifecycle with virtual hooks. Its shortcuts forward localization to the
 * application's localizator and event scheduling, sending and subscription to the application's
 * manager, with this object as the owner.
 */
using System;
using UnityEngine;

using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	public class LGObject
	{
		protected int m_uniqueId;
        protected string m_uniqueName;
        protected bool m_create;
	    
	    public LGObject()
	    {
            m_uniqueId = LGObject.useNextId();
            m_uniqueName = "object (" + m_uniqueId + ")";
		    m_create = false;
	    }

        /// <summary>
        /// Shared counter behind every id drawn through useNextId.
        /// </summary>
        private static int m_idNext = 0;
        public static int useNextId()
        {
            // If the increment overflows past int.MaxValue, the counter is reset so ids restart at
            // 2; zero and negative ids are never returned.
            int id = ++m_idNext;
            if (id > 0)
                return id;
            m_idNext = 1;
            return ++m_idNext;
        }

        public string localizable(string name)
        {
            return LGApplication.app().localizator().text(name);
        }

        public string localizable(string name, string empty)
        {
            return LGApplication.app().localizator().text(name, empty);
        }

        public LGEventSchedule eventSchedule(string name, long count, long period, long delay, object data = null)
        {
            return LGApplication.app().manager().eventSchedule(this, name, count, period, delay, data);
        }
        public bool eventUnschedule(string name)
        {
            return LGApplication.app().manager().eventUnschedule(this, name);
        }
        public bool eventUnscheduleAll()
        {
            return LGApplication.app().manager().eventUnscheduleAll(this) > 0;
        }

        public LGEvent eventDelay(string name, object data, long error)
        {
            return LGApplication.app().manager().eventDelay(this, name, data, error);
        }

        public LGEvent eventSend(string name, object data, long error)
        {
            return LGApplication.app().manager().eventSend(this, name, data, error);
        }

        public bool eventSign(string name, Action<LGEvent> action)
        {
            return LGApplication.app().manager().eventSign(this, name, action);
        }
        public bool eventUnsign(string name, Action<LGEvent> action)
        {
            return LGApplication.app().manager().eventUnsign(this, name, action);
        }
        public bool eventUnsignAll()
        {
            return LGApplication.app().manager().eventUnsignAll(this) > 0;
        }
        
        public bool isCreate()
        {
            return m_create;
        }

        /// <summary>
        /// Marks the object created before onCreate runs, so the hook sees isCreate() as true. A
        /// second call returns false, and a failed onCreate clears the flag so create can be tried
        /// again.
        /// </summary>
        public virtual bool create()
        {
		    if(m_create) return false;
            m_create = true;
            if (!this.onCreate())
            {
                m_create = false;
                return false;
            }
            return true;
        }
	    
        protected virtual bool onCreate()
        {
            return true;
        }

        /// <summary>
        /// Runs onDestroy only for a created object and then clears the flag, so repeated calls do
        /// nothing.
        /// </summary>
        public virtual void destroy()
        {
            if (!m_create)
                return;
            this.onDestroy();
            m_create = false;
	    }

        protected virtual void onDestroy()
        {
        }

        protected void logMsg( string log )
        {
            LGApplication.log(m_uniqueName, log);
        }
	}
}
