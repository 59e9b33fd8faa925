/*
 * Keeps one user's contact list in step with the server. reopen clears local state and opens the
 * list, info loads the contacts, and relation, ignore and send issue requests. Pushes under
 * "/contact/..." update the lists and turn into LGContactMessage notifications. Every outcome is
 * broadcast on one event name, with a message and an error code. Pushes only arrive after onCreate
 * has signed them, and userFromData is the single place that keeps m_usersOnline current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Session;

namespace SELSALIO.Common
{
    public class LGContact : LGObjectUpdate
    {
        /// <summary>
        /// Holds contacts in the order that info or pushes added them, without duplicates as judged
        /// by Equals.
        /// </summary>
        public ArrayList m_usersContact = new ArrayList();
        /// <summary>
        /// Holds users whose latest data said they were online; userFromData is the only method
        /// that changes it besides clearing.
        /// </summary>
        public ArrayList m_usersOnline = new ArrayList();
        /// <summary>
        /// Holds sent messages the server accepted, plus received text messages and gifts.
        /// </summary>
        public List<LGContactMessage> m_messages = new List<LGContactMessage>();
        protected int m_userId;
        /// <summary>
        /// The order matters: onPush turns a push name into a message type by adding its index here
        /// to typeUserContactAdd, so the types must follow each other in this same order.
        /// </summary>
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
            // One handler serves all ten push names, each signed under the "/contact/" prefix.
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
            // All three lists are emptied before the request goes out, so the contact list stays
            // empty until info is called, even after a successful open.
            m_usersContact.Clear();
            m_usersOnline.Clear();
            m_messages.Clear();
            LGData d = new LGData("data");
            d.attrAddInt("user.id", userId);
            LGApplication.app().session().sendServer("/contact/open", d, this, onOpen);
        }

        protected void onOpen(LGEvent e)
        {
            // typeOnline is broadcast whether or not the open succeeded; listeners must check the
            // error argument.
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
            // On failure, or when no "users" node exists, the previous list is kept, but the event
            // is still sent with the error.
            LGData users = r.isOk() ? r.msg().node("users") : null;
            if (users != null)
            {
                // The list is replaced rather than merged.
                m_usersContact.Clear();
                for (int i = 0; i < users.nodeCount(); i++)
                    m_usersContact.Add(userFromData(users.node(i)));
            }
            eventSend(eventName(), LGContactMessage.message(LGContactMessage.typeInfo()), r.error());
        }

        public void close()
        {
            m_usersContact.Clear();
            m_usersOnline.Clear();
            m_messages.Clear();
            eventSend(eventName(), LGContactMessage.message(LGContactMessage.typeOffline()), 0);
        }

        protected LGMUser userFromData(LGData u)
        {
            LGMUser user = LGMUser.lgUser(u.attrInt("id"));
            // Only attributes that are present overwrite fields, so a partial push keeps the
            // earlier relation, ignore flag and nick.
            if (u.isAttr("relation"))
                user.m_relation = u.attrInt("relation");
            if (u.isAttr("ignore"))
                user.m_ignore = u.attrBool("ignore");
            if (u.isAttr("nick"))
                user.m_nick = LGCommon.urlDecode(u.attrStr("nick"));
            // Removing the user first keeps at most one entry per user and drops users reported
            // offline.
            m_usersOnline.Remove(user);
            if (u.attrBool("online"))
                m_usersOnline.Add(user);
            return user;
        }

        // Friend, neutral or enemy adds the user or changes the relation; nobody deletes the user. The server pushes the change.
        public void relation(LGMUser user, int relation)
        {
            // relationNobody routes to "/contact/del". A user already in m_usersContact routes to
            // "change", and anyone else to "add". The local lists are left for the push to update.
            string op = relation == LGMUser.relationNobody ? "del" : m_usersContact.Contains(user) ? "change" : "add";
            LGData d = new LGData("data");
            d.attrAddInt("user.id", user.m_id);
            d.attrAddInt("user.relation", relation);
            LGApplication.app().session().sendServer("/contact/" + op, d, this, onAnswer);
        }

        public void ignore(LGMUser user, bool ignore)
        {
            LGData d = new LGData("data");
            d.attrAddInt("user.id", user.m_id);
            // Nothing changes locally; the matching push updates the lists.
            LGApplication.app().session().sendServer(ignore ? "/contact/ignore_add" : "/contact/ignore_del", d, this, onAnswer);
        }

        protected void onAnswer(LGEvent e)
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            // Only failures are broadcast here; a success shows up through the push that follows.
            if (r.isError())
                eventSend(eventName(), LGContactMessage.message(LGContactMessage.typeSend()), r.error());
        }

        // A message to the user; once the server took it, it is kept with the received ones.
        public void send(LGMUser user, string text)
        {
            LGData d = new LGData("data");
            d.attrAddInt("user.id", user.m_id);
            // The text is URL-encoded here, and onSend decodes the echoed command.
            d.attrAddStr("message.text", LGCommon.urlEncode(text));
            LGApplication.app().session().sendServer("/contact/message", d, this, onSend);
        }

        protected void onSend(LGEvent e)
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            // The message is built from the request's own command, so it carries the sent text
            // even when the server refused it. It is stored only on success but broadcast in both
            // cases.
            LGContactMessage message = LGContactMessage.message(LGContactMessage.typeSend(), LGMUser.lgUser(r.cmd().attrInt("user.id")), LGCommon.urlDecode(r.cmd().attrStr("message.text")));
            if (r.isOk())
                m_messages.Add(message);
            eventSend(eventName(), message, r.error());
        }

        protected void onPush(LGEvent e)
        {
            LGData cmd = ((LGSessionRequest)e.m_data).cmd();
            // Example: "/contact/ignore_add" is at index 3, so type is typeUserContactAdd() + 3.
            int type = LGContactMessage.typeUserContactAdd() + Array.IndexOf(m_pushes, e.m_name.Substring("/contact/".Length));
            // Every push goes through userFromData, which is how user_online and user_offline
            // update m_usersOnline.
            LGMUser user = userFromData(cmd.node("user"));
            // A user who writes or sends a present joins the list, as one added or ignored does.
            if ((type == LGContactMessage.typeUserContactAdd() || type == LGContactMessage.typeUserIgnoreAdd() || type == LGContactMessage.typeUserMessage() || type == LGContactMessage.typeUserGift()) && !m_usersContact.Contains(user))
                m_usersContact.Add(user);
            // Only contact_del removes a contact; change, ignore_del and the online pushes leave
            // m_usersContact as it is.
            if (type == LGContactMessage.typeUserContactDel())
                m_usersContact.Remove(user);

            LGData m = cmd.node("message");
            // The message runs from the pushing user to the own user, and a null from decoding
            // becomes an empty string.
            LGContactMessage message = LGContactMessage.message(type, user, LGMUser.lgMe(), m == null ? string.Empty : LGCommon.urlDecode(m.attrStr("text")) ?? string.Empty);
            // The relation and ignore flag are copied after userFromData applied the push.
            message.m_relation = user.m_relation;
            message.m_ignore = user.m_ignore;
            if (m != null)
            {
                // Gift, award and period are read whenever a message node exists, whatever the
                // push type.
                message.m_gift = m.attrInt("gift");
                message.m_award = m.attrInt("award");
                message.m_period = m.attrInt("period");
            }
            // Only text messages and gifts are stored; awards and contact changes are only
            // broadcast.
            if (type == LGContactMessage.typeUserMessage() || type == LGContactMessage.typeUserGift())
                m_messages.Add(message);
            // The user's m_notify flag is set for text messages only.
            if (type == LGContactMessage.typeUserMessage())
                user.m_notify = true;
            // A present or an award of the own user is fetched into its lists.
            if (type == LGContactMessage.typeUserGift())
            {
                LGMUserGift gift = LGMUserGift.gift(message.m_gift);
                // The gift joins the own user's list before queryInfo requests its details.
                LGMUser.lgMe().giftAdd(gift);
                gift.queryInfo();
            }
            if (type == LGContactMessage.typeUserAward())
                LGMUserAward.lgAward(message.m_award, LGMUser.lgMe()).queryInfo();
            // Pushes are always broadcast with error 0.
            eventSend(eventName(), message, 0);
        }
    }
}
