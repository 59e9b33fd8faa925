/*
 * Shows the rules screen as a scrollable block of localized text. onCreate sets up the navbar with
 * a localized title and creates an LGVList over the "Content" body, whose load callback ListLoaded
 * adds the text. onEnter subscribes to the navbar events, and onLeave drops every subscription
 * through eventUnsignAll.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Session;
using SELSALIO.Views.UI;
using SELSALIO.Models;
using SELSALIO.Game;

public class LGSRules : LGNavigatorScene
{
    public LGSRules() { }

    /// <summary>
    /// Goes back only when m_navigator.canDoBack() allows it.
    /// </summary>
    public void prevwindow()
    {
        if (m_navigator.canDoBack())
            LGApplication.app().navigator().sceneBack();
    }

    public void onInfoTouch()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.log("LGSRules", "onInfoTouch");
            m_navigator.sceneLoadWithAnimForw("LGSHelp");
        }
    }
   
    public override void onEventNavbarBackTouch(object o)
    {
        LGEvent e = (LGEvent)o;

        // Acts only when the event name matches the navbar's back event.
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
        {
            LGApplication.log("LGSRules Event", e.m_sender.ToString() + e.m_name);
            LGApplication.app().navigator().sceneBack();
        }
    }

    /// <summary>
    /// Loads the LGVRulesText prefab as a child of the scroll view, widens it to the body width and
    /// fills its label with the rules.text string. The scroll view is reset only after the text is
    /// set, so it is positioned against the filled content, and dragging is turned off when
    /// everything fits.
    /// </summary>
    protected void ListLoaded(LGEvent e)
    {
        UIScrollView scroll = this.find<UIScrollView>();
        GameObject prefab = UnityEngine.Resources.Load<GameObject>(LGApplication.getPathToPrefab("LGVRulesText"));
        GameObject go = NGUITools.AddChild(scroll.gameObject, prefab);
        UIWidget widget = go.GetComponent<UIWidget>();
        UILabel text = go.GetComponent<UILabel>();

        widget.width = m_body.width;
        text.text = localizable("rules.text", string.Empty);

        scroll.ResetPosition();
        scroll.disableDragIfFits = true;
    }

    protected override void onCreate()
    {
        LGApplication.log("<color=green>Create " + this.GetType().ToString() + "</color>");

        this.loadNavbar("LGVNavbar", true);

        LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
        navbar.caption = localizable("rules.titleRules", "Rules");
        navbar.backButtonVisible = true;
        navbar.bankButtonVisible = false;
        navbar.headerButtonVisible = false;
        navbar.notificationButtonVisible = true;
        navbar.optionButtonVisible = false;

        // The list is not kept; its loaded callback, ListLoaded, is where the text content gets
        // built.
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
    }

    protected override void onLeave()
    {
        LGApplication.log("<color=green>Leave " + this.GetType().ToString() + "</color>");

        LGApplication.app().manager().eventUnsignAll(this);
    }

    protected override void onDestroy()
    {
        LGApplication.log("<color=green>Destroy " + this.GetType().ToString() + "</color>");
    }
}
