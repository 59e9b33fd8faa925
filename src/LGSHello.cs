/*
 * Tells the player that their game balance is low and points them to the bank. onCreate sets up a
 * navbar with back and notification buttons, a toolbar, and three localized labels. onEnter signs
 * the back and toolbar events, and onLeave removes the manager subscriptions. The back control
 * returns to the previous scene, while the bank and top-up controls open LGSBank.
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


public class LGSHello : LGNavigatorScene
{
	
	public LGSHello() : base() {
	}

    /// <summary>
    /// Goes back only when no navigator animation is running, whereas the other scenes check
    /// canDoBack.
    /// </summary>
    public void prevwindow() {
        if (m_navigator.noAnimPlaying) {
            LGApplication.app().navigator().sceneBack();
        }
    }
    /// <summary>
    /// Steps back only for the navbar's back event name.
    /// </summary>
    public override void onEventNavbarBackTouch(object o) {
        LGEvent e = (LGEvent)o;
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch) {
			LGApplication.log("LGSHello Event" , e.m_sender.ToString() + e.m_name);
            LGApplication.app().navigator().sceneBack();
        }
    }
   
    public override void onEventProfileTouch(object o) {
        LGEvent e = (LGEvent)o;
        if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventProfileTouch) {
            m_navigator.sceneLoadWithAnimForw("LGSProfile");
            LGApplication.log("LGSQuick Event" , e.m_sender.ToString() + e.m_name);
        }
    }
   
    /// <summary>
    /// Opens the bank for any event, without the name check that the profile handler makes.
    /// </summary>
    public override void onEventBankTouch(object o) {
       	m_navigator.sceneLoadWithAnimForw("LGSBank");
    }

	/// <summary>
	/// The top-up button goes to the same bank scene as the toolbar's bank button.
	/// </summary>
	public void onTopUpTouch() {
		m_navigator.sceneLoadWithAnimForw("LGSBank");
	}
   
    override protected void onCreate() { 
		LGApplication.log("<color=green>Create " + GetType().ToString() + "</color>");
		loadNavbar("LGVNavbar" , true);
		LGVNavBarLobby nav = (LGVNavBarLobby)m_navbar;
		// If the key is missing, the caption falls back to "Error".
		nav.caption = localizable("enter.titleHello" , "Error");
		nav.backButtonVisible = true;
		nav.bankButtonVisible = false;
		nav.headerButtonVisible = false;
		nav.notificationButtonVisible = true;
		nav.optionButtonVisible = false;
		loadToolbar("LGVToolbar" , false); 
		UILabel uiview = this.find<UILabel>("View");
		// The fallback text contains NGUI colour markup, which the label renders as highlighted
		// text.
		uiview.text = localizable("hello.view" , "Your game balance is lower than [ffff00]50.00[-]");

		UILabel uihelp = this.find<UILabel>("Comment");
		uihelp.text = localizable("hello.help" , "Tap this button or your balance icon at the rigth bottom corner to get to the bank");

		UILabel uitopup = this.find<UILabel>("TopUp");
		uitopup.text = localizable("hello.topup_now" , "Top-up");
    }
    override protected void onEnter() {
		LGApplication.log("<color=green>Enter " + GetType().ToString() + "</color>");
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch , onEventNavbarBackTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch , onEventHelpTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch , onEventProfileTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch , onEventBankTouch);
     }

    override protected void onLeave() {
		LGApplication.log("<color=green>Leave " + GetType().ToString() + "</color>");
		LGApplication.app().manager().eventUnsignAll(this);
    }

	override protected void onDestroy() {
		LGApplication.log("<color=green>Destroy " + GetType().ToString() + "</color>");
	}
}
