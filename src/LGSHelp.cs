/*
 * Shows a single localized help text in a scrolling list. onCreate configures the navbar and
 * starts an LGVList on Content with ListLoaded as the callback. ListLoaded then adds one text line
 * from a prefab, sized to the body width. onEnter signs all navbar events, and onLeave removes the
 * manager subscriptions.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Modal;
using SELSALIO.Common.Events;

using SELSALIO.Models;

using LG.Managers;
using LG.Services;
using SELSALIO.Session;

using SELSALIO.Views.UI;

public class LGSHelp : LGNavigatorScene
{
	
	public LGSHelp() : base() {}

    public void prevwindow() {
        if (m_navigator.canDoBack())
            LGApplication.app().navigator().sceneBack();
    }
	/// <summary>
	/// Only logs, and only when back navigation is possible; no scene is opened.
	/// </summary>
	public void onInfoTouch() {
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSRules" ,"onInfoTouch");
		}
	}
	public override void onEventNavbarBackTouch(object o) {
		LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch) {
			LGApplication.log("LGSRules Event" , e.m_sender.ToString() + e.m_name);
			LGApplication.app().navigator().sceneBack();
		}
	}	

	/// <summary>
	/// The bank button is logged but opens nothing here.
	/// </summary>
	public override void onEventNavbarBankTouch(object o) {
		LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBankTouch) {
			LGApplication.log(name + " Event" , e.m_sender.ToString() + e.m_name);
		}
	}	

	/// <summary>
	/// Called by LGVList once Content is ready; the event argument is not read. It uses the first
	/// UIScrollView found in the scene.
	/// </summary>
	protected void ListLoaded(LGEvent e) {
		UIScrollView view = this.find<UIScrollView>();
		GameObject prefab = Resources.Load(LGApplication.getPathToPrefab("LGVRulesText")) as GameObject;
		GameObject line = NGUITools.AddChild(view.gameObject , prefab);
		UIWidget lineWidget = line.GetComponent<UIWidget>();
		UILabel lineText = line.GetComponent<UILabel>();
		// Setting the width to the body width makes the label wrap at the screen width; the text
		// falls back to empty if the key is missing.
		lineWidget.width = m_body.width;
		lineText.text = localizable("help.text" , string.Empty);
		// Resets the scroll position after the line is added, so the view starts at the beginning,
		// and text that fits cannot be dragged.
		view.ResetPosition();
        view.disableDragIfFits = true;
	}

	override protected void onCreate() { 
		LGApplication.log("<color=green>Create " + GetType().ToString() + "</color>");
		loadNavbar("LGVNavbar" , true);
		LGVNavBarLobby nav = (LGVNavBarLobby)m_navbar;
		nav.caption = localizable("help.titleHelp" , "Help");
		nav.backButtonVisible = true;
		nav.bankButtonVisible = false;
		nav.headerButtonVisible = false;
		nav.notificationButtonVisible = true;
		nav.optionButtonVisible = false;
		// The list is created for its callback only; the instance is not stored.
		new LGVList(this , "Content" , ListLoaded);
	}

	override protected void onEnter() {
		LGApplication.log("<color=green>Enter " + GetType().ToString() + "</color>");
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch , onEventNavbarBackTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch , onEventNavbarBankTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventHeaderTouch , onEventNavbarHeaderTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch , onEventNavbarNotificationAwardTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch , onEventNavbarNotificationGiftTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch , onEventNavbarNotificationMailTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventOptionsTouch , onEventNavbarOptionsTouch);
	}

    override protected void onLeave() {
		LGApplication.log("<color=green>Leave " + GetType().ToString() + "</color>");
		LGApplication.app().manager().eventUnsignAll(this);
    }

	override protected void onDestroy() {
		LGApplication.log("<color=green>Destroy " + GetType().ToString() + "</color>");
	}
}
