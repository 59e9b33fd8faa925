/*
 * Searches players and shows the matches as cards. onFindTouch trims the query, URL-encodes it and
 * sends it through the session proxy with a wait modal; onFind hides the modal, replaces the old
 * cards, writes the count and adds one LGVUser card per found id under m_body. The scene itself
 * keeps no other state.
 */
using System.Collections.Generic;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Models;
using SELSALIO.Session;

/// <summary>
/// Finds players by nick or id (the input "Query", Find) and lists them as LGVUser cards "user.ID";
/// touching a card opens LGSUserInfo. An empty query sends nothing.
/// </summary>
public class LGSUserFind : LGNavigatorScene
{
	/// <summary>
	/// The cards now shown, destroyed before each new result is drawn.
	/// </summary>
	protected List<GameObject> m_cards = new List<GameObject>();

	public void onFindTouch()
	{
		// Trimmed, so a query of spaces alone also sends nothing.
		string query = find<UIInput>("Query").value.Trim();
		if (query.Length == 0)
			return;
		LGData data = LGData.lgData("data");
		data.attrAdd("query.text", LGCommon.urlEncode(query));
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		// Goes by sendProxy, not sendServer, with onFind as the reply handler on this scene.
		LGApplication.app().session().sendProxy("/user/find", data, this, onFind);
	}

	private void onFind(LGEvent e)
	{
		// Hidden before the reply is read, so a failed search also closes the modal.
		LGApplication.app().modalmanager().modalWaitHide(true);
		LGSessionRequest r = (LGSessionRequest)e.m_data;
		foreach (GameObject card in m_cards)
			NGUITools.Destroy(card);
		m_cards.Clear();
		// A failed reply or a missing "users" node gives a count of 0, shown as "Found: 0" with no
		// cards.
		LGData users = r.isOk() ? r.msg().node("users") : null;
		int count = users == null ? 0 : users.nodeCount();
		find<UILabel>("Result").text = localizable("userfind.found", "Found: ") + count;
		for (int i = 0; i < count; i++)
		{
			// Only the id is read from each result; the card gets its data from the user model for
			// that id.
			LGMUser user = LGMUser.lgUser(users.node(i).attrInt("id"));
			GameObject go = NGUITools.AddChild(m_body.gameObject, Resources.Load(LGApplication.getPathToPrefab("User/LGVUser")) as GameObject);
			go.name = "user." + user.m_id;
			go.GetComponent<LGVUser>().setUser(user);
			m_cards.Add(go);
		}
	}

	protected override void onCreate()
	{
		loadNavbar("LGVNavbar", true);
		LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
		navbar.caption = localizable("userfind.titleUserFind", "Find User");
		navbar.backButtonVisible = true;
		navbar.bankButtonVisible = true;
		navbar.headerButtonVisible = false;
		navbar.notificationButtonVisible = true;
		navbar.optionButtonVisible = false;
		loadToolbar("LGVToolbar", false);
		// Cleared once when the scene is made; a query typed later stays when the scene is entered
		// again.
		find<UIInput>("Query").value = string.Empty;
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
	}

	protected override void onLeave()
	{
		LGApplication.app().manager().eventUnsignAll(this);
	}
}
