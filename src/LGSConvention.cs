/*
 * A navigator scene for creating a new game. It loads the lobby navbar and toolbar, then starts a
 * list whose load callback places the game-settings prefab inside the scene's scroll view. onEnter
 * signs the navbar and toolbar events to the scene's handlers, and onLeave removes all of them at
 * once. The navigation handlers act only when the event name matches the bar's own event, and then
 * step back or load the bank, profile or help scene.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Views.UI;

//--------------------------------------------------------------------------------------------------
//--------------------------------------------------------------------------------------------------
//	LGSConvention
//
//--------------------------------------------------------------------------------------------------
//--------------------------------------------------------------------------------------------------
public class LGSConvention : LGNavigatorScene
{
  //--------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------
  //	Control Events
  //--------------------------------------------------------------------------------------------------
  public override void onEventNavbarBackTouch(object o)
  {
    LGEvent e = o as LGEvent;
    // The cast assumes onCreate loaded an LGVNavBarLobby; with any other navbar type the cast
    // yields null.
    if (e.m_name == (m_navbar as LGVNavBarLobby).eventBackTouch)
    {
      LGApplication.log ("LGSConvention Event", e.m_sender.ToString()+e.m_name);
      LGApplication.app().navigator().sceneBack();
    }
  }

  public void onInfoTouch()
  {
    // Help opens only when canDoBack reports a previous scene; otherwise nothing happens.
    if (m_navigator.canDoBack())
    {
      LGApplication.log ("LGSConvention", "onInfoTouch");
      m_navigator.sceneLoadWithAnimForw("LGSHelp");
    }
  }

  public override void onEventBankTouch(object o)
  {
    LGEvent e = o as LGEvent;
    if (e.m_name == (m_toolbar as LGVToolBarLobby).eventBankTouch)
    {
      // The bank scene is loaded without passing this scene as context.
      m_navigator.sceneLoadWithAnimForw("LGSBank");
      LGApplication.log ("LGSConvention Event", e.m_sender.ToString()+e.m_name);
    }
  }

  public override void onEventProfileTouch(object o)
  {
    LGEvent e = o as LGEvent;
    if (e.m_name == (m_toolbar as LGVToolBarLobby).eventProfileTouch)
    {
      m_navigator.sceneLoadWithAnimForw("LGSProfile");
      LGApplication.log ("LGSBank Event", e.m_sender.ToString()+e.m_name);
    }
  }

  //--------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------
  //	Events Listener
  //--------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------
  protected void ListLoaded(LGEvent e)
  {
    // Callback passed to LGVList in onCreate. It loads the settings prefab from Resources, adds it
    // as a child of the first UIScrollView found in this scene, and stretches its widget to the
    // body width. It then resets the scroll view's position so that the view accounts for the new
    // content.
    GameObject listPrefap = Resources.Load (LGApplication.getPathToPrefab ("game/nardi/LGVNardidConvention")) as GameObject;
    GameObject listGO = NGUITools.AddChild (find<UIScrollView>().gameObject, listPrefap);
    UIWidget widget = listGO.GetComponent<UIWidget>();
    widget.width = m_body.width;
    find<UIScrollView>().ResetPosition();
  }

  //--------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------
  // Scene Life Cycle
  protected override void onCreate()
  {
    LGApplication.log ("<color=green>Create "+GetType().ToString()+"</color>");

    // The navbar has to be loaded before it is cast and configured below, and before onEnter signs
    // its events.
    loadNavbar("LGVNavbar");
    LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
    navbar.caption = localizable("convention.game_convention", "Create New Game");
    navbar.backButtonVisible = true;
    navbar.bankButtonVisible = true;
    navbar.headerButtonVisible = false;
    navbar.notificationButtonVisible = true;
    navbar.optionButtonVisible = false;

    loadToolbar("LGVToolbar", false);

    // The list is created for its side effects and is not kept in a field; its content arrives
    // through ListLoaded.
    new SELSALIO.Views.UI.LGVList (this, "Content", ListLoaded);
  }

  protected override void onEnter()
  {
    LGApplication.log ("<color=green>Enter "+GetType().ToString()+"</color>");

    // Subscriptions are made on each enter and are all removed in onLeave through eventUnsignAll.
    eventSign ((m_navbar as LGVNavBarLobby).eventBackTouch, onEventNavbarBackTouch);
    eventSign ((m_navbar as LGVNavBarLobby).eventBankTouch, onEventNavbarBankTouch);
    eventSign ((m_navbar as LGVNavBarLobby).eventHeaderTouch, onEventNavbarHeaderTouch);
    eventSign ((m_navbar as LGVNavBarLobby).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch);
    eventSign ((m_navbar as LGVNavBarLobby).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch);
    eventSign ((m_navbar as LGVNavBarLobby).eventNotificationMailTouch, onEventNavbarNotificationMailTouch);
    eventSign ((m_navbar as LGVNavBarLobby).eventOptionsTouch, onEventNavbarOptionsTouch);
    eventSign ((m_toolbar as LGVToolBarLobby).eventHelpTouch, onEventHelpTouch);
    eventSign ((m_toolbar as LGVToolBarLobby).eventProfileTouch, onEventProfileTouch);
    eventSign ((m_toolbar as LGVToolBarLobby).eventBankTouch, onEventBankTouch);

  }

  protected override void onLeave()
  {
    LGApplication.log ("<color=green>Leave "+GetType().ToString()+"</color>");

    // Removes every handler this scene signed in onEnter, so the scene no longer reacts to bar
    // touches after it is left.
    LGApplication.app().manager().eventUnsignAll(this);
  }

  protected override void onDestroy()
  {
    LGApplication.log ("<color=green>Destroy "+GetType().ToString()+"</color>");

  }
}
