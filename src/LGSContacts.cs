/*
 * Shows a contact view in the scene body, opened for the user passed in as the scene context, or
 * with no user when the context is null. onCreate builds the lobby navbar, the toolbar and the
 * view. onEnter signs the bar events to this scene's handlers and refreshes the view, and onLeave
 * hides any open picker modal and removes every subscription, so the handlers are live only
 * between entering and leaving. Each touch handler compares the event name with the bar's own
 * event name before acting, so a call for any other event does nothing.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Views.UI;
using SELSALIO.Models;

public class LGSContacts : LGNavigatorScene
{
  /// <summary>
  /// Created in onCreate and refreshed on enter and on wake; onEnter checks it before use, while
  /// onWake relies on onCreate having run first.
  /// </summary>
  LGVContact m_contactView;
  //--------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------
  //	Control Events
  //--------------------------------------------------------------------------------------------------
  public void onInfoTouch()
  {
    // Help opens only when the navigator reports a scene to go back to; otherwise the touch is
    // ignored.
    if (m_navigator.canDoBack())
    {
      LGApplication.log ("LGSProfile", "onInfoTouch");
      m_navigator.sceneLoadWithAnimForw("LGSHelp");
    } 
  }

  public override void onEventNavbarBackTouch(object o)
  {
    LGEvent e = o as LGEvent;
    if (e.m_name == (m_navbar as LGVNavBarLobby).eventBackTouch)
    {
      LGApplication.log ("LGSProfile Event", e.m_sender.ToString()+e.m_name);
      LGApplication.app().navigator().sceneBack();
    }
  }

  public override void onEventProfileTouch(object o)
  {
    LGEvent e = o as LGEvent;
    if (e.m_name == (m_toolbar as LGVToolBarLobby).eventProfileTouch)
    {
      // Passes this scene as context to the profile scene, unlike the bank navigation below.
      m_navigator.sceneLoadWithAnimForw("LGSProfile", this);
      LGApplication.log ("LGSProfile Event", e.m_sender.ToString()+e.m_name);
    }
  }

  public override void onEventBankTouch(object o)
  {
    LGEvent e = o as LGEvent;
    if (e.m_name == (m_toolbar as LGVToolBarLobby).eventBankTouch)
    {
      m_navigator.sceneLoadWithAnimForw("LGSBank");
      LGApplication.log ("LGSProfile Event", e.m_sender.ToString()+e.m_name);
    }
  }

  //--------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------
  // Scene Life Cycle
  protected override void onCreate()
  {
    LGApplication.log ("<color=green>Create "+GetType().ToString()+"</color>");
    // Clears the static mail-notification flag shared by all lobby navbars, and then the flag on
    // this navbar instance.
    LGVNavBarLobby.m_MailNotify = false;
    loadNavbar("LGVNavbar");
    LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
    navbar.m_needMailNotify = false;
    navbar.caption = localizable("contact.titleContact", "Contact");
    navbar.backButtonVisible = true;
    navbar.bankButtonVisible = true;
    navbar.headerButtonVisible = false;
    navbar.notificationButtonVisible = true;
    navbar.optionButtonVisible = false;
    loadToolbar("LGVToolbar", false);
    m_contactView = LGVContact.CreateContact(m_body);
    m_contactView.setSubviewHeight(m_body.depth);
    // The context is cast with 'as', so a non-null context of another type still reaches
    // open_contact(LGMUser) as null.
    if (null != m_context)
    {
      m_contactView.open_contact(m_context as LGMUser);
    }
    else
    {
      m_contactView.open_contact();
    }
  }

   public override void onEventNavbarNotificationMailTouch(object o)
   {
     // Resets the static mail flag, then asks the navbar to show its notifications.
     LGVNavBarLobby.m_MailNotify = false;
     (m_navbar as LGVNavBarLobby).showNotification ();
   }

  protected override void onEnter()
  {
    LGApplication.log ("<color=green>Enter "+GetType().ToString()+"</color>");

    // Subscriptions are made on every enter and removed together in onLeave, which keeps them
    // paired across repeated enter and leave cycles.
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
    if (m_contactView)
      m_contactView.UpdateContact();
  }

  protected override void onWake()
  {
    base.onWake();
    // Refreshes the contact data when the scene wakes, in addition to the refresh done on enter.
    m_contactView.UpdateContact();
  }

  protected override void onLeave()
  {
    LGApplication.log ("<color=green>Leave "+GetType().ToString()+"</color>");
    // Closes any open LGVPickerBase modal, such as one opened from the contact view, so it does
    // not remain shown after the scene is left.
    LGApplication.app().modalmanager().modalHide(typeof(LGVPickerBase), true);
    LGApplication.app().manager().eventUnsignAll(this);
  }

  protected override void onDestroy()
  {
    LGApplication.log ("<color=green>Destroy "+GetType().ToString()+"</color>");

  }
}
