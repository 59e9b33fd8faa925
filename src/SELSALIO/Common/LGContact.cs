using System;
using System.Collections;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Session;

namespace SELSALIO.Common
{
    public class LGContact : LGObjectUpdate
    {
        public ArrayList m_usersContact = new ArrayList();
        protected int m_userId;
        protected static string[] m_pushes = { "contact_add", "contact_change", "contact_del", "ignore_add", "ignore_del", "user_online", "user_offline", "user_message", "user_award", "user_gift" };

        public LGContact()
        {
            m_uniqueName = "contact";
        }

        public static int relationNobody()
        {
            return LGMUser.relationNobody;
        }

        public string eventName()
        {
            return "/event/contact/message";
        }

        protected override bool onCreate()
        {
            foreach (string push in m_pushes)
                eventSign("/contact/" + push, onPush);
            return true;
        }

        protected override void onDestroy()
        {
            eventUnsignAll();
        }

        public void reopen(int userId, bool b)
        {
            m_userId = userId;
            m_usersContact.Clear();
            LGData d = new LGData("data");
            d.attrAddInt("user.id", userId);
            LGApplication.app().session().sendServer("/contact/open", d, this, onOpen);
        }

        protected void onOpen(LGEvent e)
        {
            eventSend(eventName(), LGContactMessage.message(LGContactMessage.typeOnline()), ((LGSessionRequest)e.m_data).error());
        }

        public void info()
        {
            LGData d = new LGData("data");
            d.attrAddInt("user.id", m_userId);
            LGApplication.app().session().sendServer("/contact/info", d, this, onInfo);
        }

        protected void onInfo(LGEvent e)
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            LGData users = r.isOk() ? r.msg().node("users") : null;
            if (users != null)
            {
                m_usersContact.Clear();
                for (int i = 0; i < users.nodeCount(); i++)
                    m_usersContact.Add(userFromData(users.node(i)));
            }
            eventSend(eventName(), LGContactMessage.message(LGContactMessage.typeInfo()), r.error());
        }

        public void close()
        {
            m_usersContact.Clear();
            eventSend(eventName(), LGContactMessage.message(LGContactMessage.typeOffline()), 0);
        }

        protected LGMUser userFromData(LGData u)
        {
            LGMUser user = LGMUser.lgUser(u.attrInt("id"));
            if (u.isAttr("relation"))
                user.m_relation = u.attrInt("relation");
            if (u.isAttr("ignore"))
                user.m_ignore = u.attrBool("ignore");
            return user;
        }

        protected void onPush(LGEvent e)
        {
            LGData cmd = ((LGSessionRequest)e.m_data).cmd();
            int type = LGContactMessage.typeUserContactAdd() + Array.IndexOf(m_pushes, e.m_name.Substring("/contact/".Length));
            LGMUser user = userFromData(cmd.node("user"));
            if (type == LGContactMessage.typeUserContactAdd() && !m_usersContact.Contains(user))
                m_usersContact.Add(user);
            if (type == LGContactMessage.typeUserContactDel())
                m_usersContact.Remove(user);

            LGData m = cmd.node("message");
            LGContactMessage message = LGContactMessage.message(type, user, LGMUser.lgMe(), m == null ? string.Empty : LGCommon.urlDecode(m.attrStr("text")) ?? string.Empty);
            message.m_relation = user.m_relation;
            message.m_ignore = user.m_ignore;
            if (m != null)
            {
                message.m_gift = m.attrInt("gift");
                message.m_award = m.attrInt("award");
                message.m_period = m.attrInt("period");
            }
            eventSend(eventName(), message, 0);
        }
    }
}
