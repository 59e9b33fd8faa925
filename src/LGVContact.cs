/*
 * Shows contacts and their messages. CreateContact sizes the prefab to its parent and subscribes
 * the view to the contact event, so every contact change calls UpdateContact. UpdateContact
 * destroys the items drawn before and rebuilds cards and message lines from the contact store,
 * filtered by m_user. The send and relation buttons act only when a user is open.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

/// <summary>
/// The contacts of LGSContacts. Opened without a user: every contact as a card "user.ID" with its
/// state, then the messages and presents received. Opened with a user: that user's card, the
/// messages both ways, the input "Text" to write, and the relation buttons.
/// </summary>
public class LGVContact : LGVObject
{
	protected LGMUser m_user;
	/// <summary>
	/// Every card and message line drawn, destroyed at the start of each rebuild.
	/// </summary>
	protected List<GameObject> m_items = new List<GameObject>();

	public static LGVContact CreateContact(UIWidget parent)
	{
		GameObject go = NGUITools.AddChild(parent.gameObject, Resources.Load(LGApplication.getPathToPrefab("LGVContact")) as GameObject);
		UIWidget widget = go.GetComponent<UIWidget>();
		widget.width = parent.width;
		widget.height = parent.height;
		LGVContact view = go.GetComponent<LGVContact>();
		// The view subscribes itself here, so each view made this way rebuilds on contact events.
		view.eventSign(LGApplication.app().contact().eventName(), view.onContact);
		return view;
	}

	public void open_contact()
	{
		m_user = null;
		UpdateContact();
	}

	public void open_contact(LGMUser u)
	{
		m_user = u;
		UpdateContact();
	}

	void onContact(LGEvent e)
	{
		UpdateContact();
	}

	public void UpdateContact()
	{
		foreach (GameObject item in m_items)
			NGUITools.Destroy(item);
		m_items.Clear();
		LGContact contact = LGApplication.app().contact();
		// The text input is shown only when one user is open.
		find<UIInput>("Text").gameObject.SetActive(m_user != null);
		if (m_user != null)
		{
			// Opening a user clears its new-message flag, so its card does not show "new message".
			m_user.m_notify = false;
			card(m_user);
		}
		else
			foreach (LGMUser u in contact.m_usersContact)
				card(u);
		foreach (LGContactMessage m in contact.m_messages)
			if (m_user == null ? m.m_receiver == LGMUser.lgMe() : m.m_sender == m_user || m.m_receiver == m_user)
				line(m);
	}

	protected void card(LGMUser u)
	{
		GameObject go = NGUITools.AddChild(gameObject, Resources.Load(LGApplication.getPathToPrefab("User/LGVUser")) as GameObject);
		go.name = "user." + u.m_id;
		LGVUser view = go.GetComponent<LGVUser>();
		view.setUser(u);
		string state = LGVUserInfo.relationText(u);
		// State starts with the relation text and adds "online" and "new message" when they apply.
		if (LGApplication.app().contact().m_usersOnline.Contains(u))
			state += ", " + localizable("contact.online", "online");
		if (u.m_notify)
			state += ", " + localizable("contact.new", "new message");
		view.find<UILabel>("State").text = state;
		m_items.Add(go);
	}

	protected void line(LGContactMessage m)
	{
		string text = m.m_text;
		// For a gift with period 3 and text "hi" the line reads "present (3 days): hi"; an empty
		// text drops the colon part.
		if (m.m_type == LGContactMessage.typeUserGift())
			text = localizable("contact.present", "present") + " (" + m.m_period + " " + localizable("contact.days", "days") + ")" + (text.Length > 0 ? ": " + text : "");
		UILabel label = NGUITools.AddChild<UILabel>(gameObject);
		label.name = "Message";
		label.text = m.m_sender.m_nick + ": " + text;
		m_items.Add(label.gameObject);
	}

	public void onSendTouch()
	{
		UIInput input = find<UIInput>("Text");
		// Nothing is sent without an open user or with an empty input.
		if (m_user == null || input.value.Length == 0)
			return;
		LGApplication.app().contact().send(m_user, input.value);
		input.value = string.Empty;
	}

	public void onFriendTouch()
	{
		relation(LGMUser.relationFriend);
	}

	public void onNeutralTouch()
	{
		relation(LGMUser.relationNeutral);
	}

	public void onEnemyTouch()
	{
		relation(LGMUser.relationEnemy);
	}

	public void onDeleteTouch()
	{
		relation(LGMUser.relationNobody);
	}

	public void onIgnoreTouch()
	{
		if (m_user != null)
			LGApplication.app().contact().ignore(m_user, !m_user.m_ignore);
	}

	protected void relation(int r)
	{
		// Without an open user, the relation buttons do nothing.
		if (m_user != null)
			LGApplication.app().contact().relation(m_user, r);
	}
}
