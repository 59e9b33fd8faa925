/*
 * Wraps a receiver object with one of two delegate shapes: a plain object handler or an LGEvent
 * handler. The factories pick the constructor by delegate type, and each constructor stores only
 * its own delegate. The execute overloads then invoke whichever delegate is set with stored or
 * supplied data. Execution reports false instead of invoking when the receiver or both delegates
 * are null.
 */
using UnityEngine;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
    public class LGCallback : LGObject
    {
        /// <summary>
        /// Only checked for null before invoking; the delegates are called directly, not through
        /// it.
        /// </summary>
        public object                       m_receiver;
        
        public System.Action<object>        m_method;
        public System.Action<SELSALIO.Common.Events.LGEvent>
            m_action;
        public object                       m_data;
        
        protected LGCallback(object receiver, System.Action<SELSALIO.Common.Events.LGEvent> method, object data)
        {
            m_receiver = receiver;
            m_method = null;
            m_action = method;
            m_data = data;
        }
        protected LGCallback(object receiver, System.Action<object> method, object data)
        {
            m_receiver = receiver;
            m_method = method;
            m_action = null;
            m_data = data;
        }
        
        public static LGCallback lgCallback(object receiver, System.Action<SELSALIO.Common.Events.LGEvent> method)
        {
            return lgCallback(receiver, method, null);
        }
        public static LGCallback lgCallback(object receiver, System.Action<SELSALIO.Common.Events.LGEvent> method, object data)
        {
            return new LGCallback(receiver, method, data);
        }
        public static LGCallback lgCallback(object receiver, System.Action<object> method)
        {
            return lgCallback(receiver, method, null);
        }
        public static LGCallback lgCallback(object receiver, System.Action<object> method, object data)
        {
            return new LGCallback(receiver, method, data);
        }
        
        /// <summary>
        /// Replays the data stored at creation. On the LGEvent path the data is cast, so stored
        /// data of any other non-null type throws InvalidCastException.
        /// </summary>
        public bool execute()
        {
            if(m_receiver == null || (m_method == null && m_action == null))
                return false;
            
            if(m_method != null)
                m_method(m_data);
            else if(m_action != null)
                m_action((LGEvent)m_data);
            
            return true;
        }
        /// <summary>
        /// Uses the supplied data for this call only and leaves m_data unchanged.
        /// </summary>
        public bool execute(object data)
        {
            if(m_receiver == null || (m_method == null && m_action == null))
                return false;
            
            if(m_method != null)
                 m_method(data);
            else if(m_action != null)
                m_action((LGEvent)data);
            
            return true;
        }
        /// <summary>
        /// When store is true the data replaces m_data first, so a later execute() with no
        /// arguments replays it.
        /// </summary>
        public bool execute(string name, object data, bool store)
        {
            if(m_receiver == null || (m_method == null && m_action == null))
                return false;
            
            if(store)
                m_data = data;
            
            if(m_method != null)
                m_method(data);
            else if(m_action != null)
                m_action((LGEvent)data);
            
            return true;
        }
    }
}
