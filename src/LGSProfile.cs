/*
 * Shows the profile screen: a navbar with back, bank and notification buttons, a toolbar, and an
 * LGVProfile content view placed into the scroll view once the list named "Content" reports it has
 * loaded. Navbar and toolbar handlers are signed on each enter and released on leave. Once the
 * content view exists, it is reopened on enter and closed on leave.
 */
using SELSALIO.Common;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Views.UI;
using SELSALIO.Models;
using UnityEngine;

public class LGSProfile : LGNavigatorScene
{
    private LGVProfile m_content;

    #region КОМАНДЫ

    public LGSProfile() : base()
    {
    }

    public void prevwindow()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.app().navigator().sceneBack();
        }
    }


    public void onInfoTouch()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.log("LGSProfile", "onInfoTouch");
            m_navigator.sceneLoadWithAnimForw("LGSHelp");
        }
    }

    public override void onEventNavbarBackTouch(object o)
    {
        LGEvent e = (LGEvent)o;
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
        {
            LGApplication.log("LGSProfile Event", e.m_sender.ToString() + e.m_name);
            LGApplication.app().navigator().sceneBack();
        }
    }

    /// <summary>
    /// The toolbar bank event opens LGSBank; events with other names are ignored.
    /// </summary>
    public override void onEventBankTouch(object o)
    {
        LGEvent e = (LGEvent)o;
        if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventBankTouch)
        {
            m_navigator.sceneLoadWithAnimForw("LGSBank");
            LGApplication.log("LGSProfile Event", e.m_sender.ToString() + e.m_name);
        }
    }

    /// <summary>
    /// Instantiates the LGVProfile prefab under the scroll view, stretches it to the body width,
    /// resets scrolling, and sets m_parent and m_needOpen on the new view.
    /// </summary>
    protected void ListLoaded(LGEvent e)
    {
        GameObject prefab = Resources.Load(LGApplication.getPathToPrefab("LGVProfile")) as GameObject;
        GameObject content = NGUITools.AddChild(find<UIScrollView>().gameObject, prefab);
        UIWidget widget = content.GetComponent<UIWidget>();
        m_content = content.GetComponent<LGVProfile>();
        widget.width = m_body.width;
        find<UIScrollView>().ResetPosition();
        m_content.m_parent = this;
        m_content.m_needOpen = true;
    }

    #endregion
    #region СОБЫТИЯ

    protected override void onCreate()
    {
        LGApplication.log("<color=green>Create " + this.GetType().ToString() + "</color>");

        loadNavbar("LGVNavbar");
        var aNavbar = (LGVNavBarLobby)m_navbar;
        aNavbar.caption = localizable("profile.title_profile", "Profile");
        aNavbar.backButtonVisible = true;
        aNavbar.bankButtonVisible = true;
        aNavbar.headerButtonVisible = false;
        aNavbar.notificationButtonVisible = true;
        aNavbar.optionButtonVisible = false;

        loadToolbar("LGVToolbar", false);

        // The list object is not kept; its completion arrives through ListLoaded.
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

        // m_content stays null until ListLoaded has run, so an enter before that skips reopen.
        // Later enters reopen the view that onLeave closed.
        if (m_content != null)
            m_content.reopen();
    }

    protected override void onLeave()
    {
        LGApplication.log("<color=green>Leave " + this.GetType().ToString() + "</color>");
        // Pickers and wait modals are hidden on leaving, so none stay over the next scene.
        LGApplication.app().modalmanager().modalHide(typeof(LGVPickerBase), true);
        LGApplication.app().modalmanager().modalWaitHide(true);
        LGApplication.app().manager().eventUnsignAll(this);

        if (m_content != null)
            m_content.close();
    }

    protected override void onDestroy()
    {
        LGApplication.log("<color=green>Destroy " + this.GetType().ToString() + "</color>");
    }

    #endregion
}
