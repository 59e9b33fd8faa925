/*
 * Builds contact messages that carry a numeric kind, the sending and receiving users, a relation,
 * an ignore flag, text, gift, award and period values, and a timestamp. The static type methods
 * return the fixed codes 1 to 14 that are meant for m_type. The message factory overloads all
 * chain toward the four-argument form. The bare form sets every field to an empty value, and the
 * four-argument form builds on it and stamps the current time. messageGift and messageAward build
 * on the four-argument form and then fill in their extra fields.
 */
using UnityEngine;

using SELSALIO.Models;
using SELSALIO.Common.Http;

namespace SELSALIO.Common
{
    public class LGContactMessage : LGObjectUpdate
    {
        /// <summary>
        /// Kind code, meant to hold one of the values returned by the type methods below; the bare
        /// factory leaves it at 0, which none of them return.
        /// </summary>
        public int m_type; 
        public LGMUser m_sender; 
        public LGMUser m_receiver;
        public int m_relation;
        public bool m_ignore;
        public string m_text;
        public int m_gift;
        public int m_award;
        public int m_period;
        public long m_time;
	    
	    public LGContactMessage()
	    {
	    }
		
	    public static int typeOnline()
	    {
		    return 1;
	    }
	    public static int typeOffline()
	    {
		    return 2;
	    }
	    public static int typeInfo()
	    {
		    return 3;
	    }
	    public static int typeSend()
	    {
		    return 4;
	    }
	    public static int typeUserContactAdd()
	    {
		    return 5;
	    }
	    public static int typeUserContactChange()
	    {
		    return 6;
	    }
	    public static int typeUserContactDel()
	    {
		    return 7;
	    }
	    public static int typeUserIgnoreAdd()
	    {
		    return 8;
	    }
	    public static int typeUserIgnoreDel()
	    {
		    return 9;
	    }
	    public static int typeUserOnline()
	    {
		    return 10;
	    }
	    public static int typeUserOffline()
	    {
		    return 11;
	    }
	    public static int typeUserMessage()
	    {
		    return 12;
	    }
	    public static int typeUserAward()
	    {
		    return 13;
	    }
	    public static int typeUserGift()
	    {
		    return 14;
	    }
	    
	    /// <summary>
	    /// Baseline factory: every field gets an empty value, the relation comes from
	    /// LGContact.relationNobody(), and the time is left at 0, so callers start from known
	    /// defaults.
	    /// </summary>
	    public static LGContactMessage message()
	    {
		    LGContactMessage message = new LGContactMessage();
		    message.m_type = 0;
		    message.m_sender = null;
		    message.m_receiver = null;
		    message.m_relation = LGContact.relationNobody();
		    message.m_ignore = false;
		    message.m_text = string.Empty;
		    message.m_time = 0;
		    message.m_award = 0;
		    message.m_gift = 0;
		    message.m_period = 0;
		    return message;
	    }
	    public static LGContactMessage message(int type)
	    {
		    // Sender and receiver stay null and the text is empty, but the time is still stamped
		    // because the call goes through the four-argument overload.
		    return message(type,null,null,string.Empty);
	    }
	    public static LGContactMessage message(int type, LGMUser receiver, string text)
	    {
		    // Fills the sender with LGMUser.lgMe(), so this overload builds messages sent by the
		    // local user.
		    return message(type,LGMUser.lgMe(),receiver,text);
	    }
	    public static LGContactMessage message(int type, LGMUser sender, LGMUser receiver, string text)
	    {
		    // Starting from the baseline keeps gift, award and period at 0 unless a wrapper sets
		    // them afterwards.
		    LGContactMessage message = LGContactMessage.message();
		    message.m_type = type;
		    message.m_sender = sender;
		    message.m_receiver = receiver;
		    message.m_relation = LGContact.relationNobody();
		    message.m_ignore = false;
		    message.m_text = text;
		    // The timestamp is taken from LGCommon.now() when the message object is built.
		    message.m_time = LGCommon.now();
		    return message;
	    }
	    public static LGContactMessage messageGift(int type, LGMUser sender, LGMUser receiver, string text, int gift, int period)
	    {
		    // Gift and period are written after the base factory runs, so m_award stays 0 on a
		    // gift message.
		    LGContactMessage message = LGContactMessage.message(type,sender,receiver,text);
		    message.m_gift = gift;
		    message.m_period = period;
		    return message;
	    }
	    public static LGContactMessage messageAward(int type, LGMUser sender, LGMUser receiver, string text, int award, int period)
	    {
		    // Award and period are written after the base factory runs, so m_gift stays 0 on an
		    // award message.
		    LGContactMessage message = LGContactMessage.message(type,sender,receiver,text);
		    message.m_award = award;
		    message.m_period = period;
		    return message;
	    }
    }
}
