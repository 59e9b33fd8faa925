/*
 * Shows the lobby chat room. onEnter subscribes to the navbar, toolbar and "/chat/message" pushes,
 * then asks the server to enter the room; the enter reply rebuilds the list of message labels and
 * each later push appends one label. onSendTouch posts the input to "/chat/send" and clears it
 * without adding a label itself. onLeave sends "/chat/leave" and drops every subscription the
 * scene made.
 */
using System.Collections.Generic;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Session;

/// <summary>
/// The lobby chat, room "chat.1": its messages ("Message" labels, "nick: text"), the input "Text"
/// and Send. The scene is in the room while it is shown.
/// </summary>
public class LGSChat : LGNavigatorScene
{
	/// <summary>
	/// Shared by all instances; it is the room name in the enter, leave and send requests.
	/// </summary>
	public static string room = "chat.1";
	/// <summary>
	/// The label objects now shown, kept so a new enter reply can destroy them before rebuilding.
	/// </summary>
	protected List<GameObject> m_lines = new List<GameObject>();

	public void onSendTouch()
	{
		UIInput input = find<UIInput>("Text");
		// An empty input sends nothing; whitespace alone still counts as text here.
		if (input.value.Length == 0)
			return;
		LGData data = LGData.lgData("data");
		data.attrAdd("message.room", room);
		// The text goes out URL-encoded, and addLine decodes nick and text on the way back in.
		data.attrAdd("message.text", LGCommon.urlEncode(input.value));
		LGApplication.app().session().sendServer("/chat/send", data);
		input.value = string.Empty;
	}

	private void onRoomEnter(LGEvent e)
	{
		LGSessionRequest r = (LGSessionRequest)e.m_data;
		// Every old line goes first, so the enter reply replaces the list; a push handled before
		// this reply is wiped with the rest.
		foreach (GameObject line in m_lines)
			NGUITools.Destroy(line);
		m_lines.Clear();
		// A failed reply or one without a "messages" node leaves the list empty rather than
		// throwing.
		LGData messages = r.isOk() ? r.msg().node("messages") : null;
		for (int i = 0; messages != null && i < messages.nodeCount(); i++)
			addLine(messages.node(i));
	}

	private void onMessage(LGEvent e)
	{
		addLine(((LGSessionRequest)e.m_data).cmd().node("message"));
	}

	protected void addLine(LGData m)
	{
		// Each line is a new label under m_body, appended after the existing ones.
		UILabel label = NGUITools.AddChild<UILabel>(m_body.gameObject);
		label.name = "Message";
		label.text = LGCommon.urlDecode(m.attrStr("nick")) + ": " + LGCommon.urlDecode(m.attrStr("text"));
		m_lines.Add(label.gameObject);
	}

	protected void roomSend(string path, System.Action<LGEvent> cb)
	{
		LGData data = LGData.lgData("data");
		data.attrAdd("room.name", room);
		// The reply is routed to cb on this scene; a null cb, as in onLeave, expects no handling.
		LGApplication.app().session().sendServer(path, data, this, cb);
	}

	protected override void onCreate()
	{
		loadNavbar("LGVNavbar", true);
		LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
		navbar.caption = localizable("chat.titleChat", "Chat");
		navbar.backButtonVisible = true;
		navbar.bankButtonVisible = true;
		navbar.headerButtonVisible = false;
		navbar.notificationButtonVisible = true;
		navbar.optionButtonVisible = false;
		loadToolbar("LGVToolbar", false);
		find<UIInput>("Text").value = string.Empty;
	}

	protected override void onEnter()
	{
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch, onEventNavbarBankTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch, onEventNavbarNotificationMailTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch, onEventHelpTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch, onEventProfileTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch, onEventBankTouch);
		// Subscribed before the enter request so that pushes arriving around the reply are not
		// missed.
		eventSign("/chat/message", onMessage);
		roomSend("/chat/enter", onRoomEnter);
	}

	protected override void onLeave()
	{
		roomSend("/chat/leave", null);
		// Removes all of this scene's subscriptions, the message push included, so no label is
		// added after leaving.
		LGApplication.app().manager().eventUnsignAll(this);
	}
}
