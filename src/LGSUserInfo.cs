/*
 * Shows one user's details inside a lobby navigator scene. onCreate sets up the navbar and toolbar
 * and starts an LGVList over "Content". Its callback, ListLoaded, creates the LGVUserInfo prefab
 * inside the scroll view and hands it the scene context as an LGMUser. onEnter subscribes the
 * navbar and toolbar touch events and reopens the content if it exists. onLeave drops those
 * subscriptions and closes the content. The touch handlers move back, to help, to the profile or
 * to the bank.
 */
using System;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Views.UI;
using SELSALIO.Models;

public class LGSUserInfo : SELSALIO.Common.Navigator.LGNavigatorScene
{
    private LGVUserInfo m_content;

    public LGSUserInfo()
	{
	}

	/// <summary>
	/// Goes back only when the navigator reports that a back step is possible; otherwise the touch
	/// does nothing.
	/// </summary>
	public void prevwindow()
	{
		if (m_navigator.canDoBack())
		{
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	/// <summary>
	/// Loading help is guarded by canDoBack, the same check prevwindow uses.
	/// </summary>
	public void onInfoTouch()
	{
		if(m_navigator.canDoBack())
		{
			LGApplication.log ("LGSProfile", "onInfoTouch");
			m_navigator.sceneLoadWithAnimForw("LGSHelp");
		}
	}	

	/// <summary>
	/// Acts only when the event name matches the navbar's back event, so other navbar events routed
	/// here are ignored.
	/// </summary>
	public override void onEventNavbarBackTouch(System.Object o)
	{
		LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
		{
			LGApplication.log ("LGSProfile Event", e.m_sender.ToString() + e.m_name);
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	public override void onEventProfileTouch(System.Object o)
	{
        LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventProfileTouch)
		{
			// Unlike the bank handler, this passes the scene itself along with the load call.
			m_navigator.sceneLoadWithAnimForw("LGSProfile", this);
			LGApplication.log ("LGSProfile Event", e.m_sender.ToString() + e.m_name);
		}
	}
	
	public override void onEventBankTouch(System.Object o)
	{
        LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventBankTouch)
		{
			m_navigator.sceneLoadWithAnimForw("LGSBank");
			LGApplication.log ("LGSProfile Event", e.m_sender.ToString() + e.m_name);
		}
	}

    protected void ListLoaded(LGEvent e)
    {
        // Puts the scroll view's panel one depth above this scene's panel, so the list draws over
        // the scene.
        this.find<UIScrollView>().GetComponent<UIPanel>().depth = this.GetComponent<UIPanel>().depth+1;
        GameObject prefab = Resources.Load(LGApplication.getPathToPrefab("LGVUserInfo")) as GameObject;
        GameObject content = NGUITools.AddChild(this.find<UIScrollView>().gameObject, prefab);
        UIWidget widget = content.GetComponent<UIWidget>();
        m_content = content.GetComponent<LGVUserInfo>();
        // Matches the content width to the body width.
        widget.width = m_body.width;
        this.find<UIScrollView>().ResetPosition();
        // The `as` cast leaves m_user null when the context is not an LGMUser.
        m_content.m_user  = m_context as LGMUser;
    }

	protected override void onCreate()
	{
		LGApplication.log("<color=green>Create " + this.GetType().ToString() + "</color>");

		loadNavbar("LGVNavbar", true);
		LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
		navbar.caption = this.localizable("userinfo.titleUserInfo", "User Info");
		navbar.backButtonVisible = true;
		navbar.bankButtonVisible = true;
		navbar.headerButtonVisible = false;
		navbar.notificationButtonVisible = true;
		navbar.optionButtonVisible = false;

        loadToolbar("LGVToolbar", false);
        // ListLoaded runs later as the callback, so m_content stays null until then; onEnter and
        // onLeave check for that.
        new LGVList(this, "Content", ListLoaded);
	}
	
	protected override void onEnter()
	{
		LGApplication.log("<color=green>Enter " + this.GetType().ToString() + "</color>");
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch, onEventNavbarBankTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventHeaderTouch, onEventNavbarHeaderTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch, onEventNavbarNotificationMailTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventOptionsTouch, onEventNavbarOptionsTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch, onEventHelpTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch, onEventProfileTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch, onEventBankTouch);

        if (m_content != null)
            m_content.reopen();
	}
	
	protected override void onLeave()
	{
		LGApplication.log("<color=green>Leave " + this.GetType().ToString() + "</color>");
        // Drops every event subscription this scene holds, undoing the eventSign calls made in
        // onEnter.
        LGApplication.app().manager().eventUnsignAll(this);
        if (m_content != null)
            m_content.close();
	}
	
	protected override void onDestroy()
	{
		LGApplication.log("<color=green>Destroy " + this.GetType().ToString() + "</color>");
	}
}
