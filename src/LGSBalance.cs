/*
 * Shows a low-balance notice with a top-up button and wires the lobby navbar and toolbar to other
 * scenes. onCreate builds the bars and the localized labels, onEnter subscribes the bar events,
 * and onLeave drops every subscription this scene holds, so the handlers fire only while the scene
 * is entered. Back returns to the previous scene, profile opens LGSProfile, and bank or top-up
 * opens LGSBank with a forward animation.
 */
using SELSALIO.Common.Navigator;
using SELSALIO.Common;
using SELSALIO.Common.LGV3D;
using SELSALIO.Common.UI;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;

public class LGSBalance: LGNavigatorScene
{
	public LGSBalance()
	{}

	public void prevwindow()
	{
		// Goes back only when no navigator animation is running, so a tap during a transition is
		// ignored.
		if(m_navigator.noAnimPlaying )
			LGApplication.app().navigator().sceneBack();
	}

	public override void onEventNavbarBackTouch( object o )
	{
		LGEvent e = (LGEvent)o;

		// Acts only when the event name matches the navbar's back event; any other event passes
		// through with no effect.
		if ( e.m_name == ( (LGVNavBarLobby) m_navbar ).eventBackTouch )
		{
			LGApplication.log( "LGSBalance Event", e.m_sender.ToString() + e.m_name );
			LGApplication.app().navigator().sceneBack();
		}
	}

	public override void onEventProfileTouch( object o )
	{
		LGEvent e = (LGEvent)o;

		if ( e.m_name == ( (LGVToolBarLobby) m_toolbar ).eventProfileTouch )
		{
			m_navigator.sceneLoadWithAnimForw("LGSProfile");
			LGApplication.log( "LGSQuick Event", e.m_sender.ToString() + e.m_name );
		}
	}


	/// <summary>
	/// Opens the bank for any event it receives, without the name check the other handlers make.
	/// </summary>
	public override void onEventBankTouch (object o)
	{
		m_navigator.sceneLoadWithAnimForw( "LGSBank" );
	}

	public void onTopUpTouch()
	{
		m_navigator.sceneLoadWithAnimForw( "LGSBank" );
	}
	
	protected override void onCreate( )
	{
		LGApplication.log( "<color=green>Create " + this.GetType().ToString() + "</color>");

		loadNavbar("LGVNavbar", true);

		// The cast assumes loadNavbar produced an LGVNavBarLobby; only the back and notification
		// buttons stay visible on this screen.
		LGVNavBarLobby f = (LGVNavBarLobby)m_navbar; 
		f.caption 					= localizable("enter.titleBalance", "Error");
		f.backButtonVisible 		= true;
		f.bankButtonVisible			= false;
		f.headerButtonVisible		= false;
		f.notificationButtonVisible	= true;
		f.optionButtonVisible 		= false;

		loadToolbar("LGVToolbar", false);

		find<UILabel>("View").text = localizable("balance.view", "Your game balance is lower than [ffff00]50.00[-]");
		find<UILabel>("Comment").text = localizable("balance.help" , "Tap this button or your " +
			"balance icon at the rigth bottom corner to get to the bank");
		find<UILabel>("TopUp").text = localizable("balance.topup_now", "Top-up");
	}

	protected override void onEnter( )
	{
		LGApplication.log( "<color=green>Enter " + this.GetType().ToString() + "</color>");

		eventSign( ( (LGVNavBarLobby) m_navbar ).eventBackTouch, onEventNavbarBackTouch );

		eventSign( ( (LGVNavBarLobby) m_navbar ).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch );
		eventSign( ( (LGVNavBarLobby) m_navbar ).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch );
		eventSign( ( (LGVNavBarLobby) m_navbar ).eventNotificationMailTouch, onEventNavbarNotificationMailTouch );
		eventSign( ( (LGVToolBarLobby) m_toolbar ).eventHelpTouch, onEventHelpTouch );
		eventSign( ( (LGVToolBarLobby) m_toolbar ).eventProfileTouch, onEventProfileTouch );
		eventSign( ( (LGVToolBarLobby) m_toolbar ).eventBankTouch, onEventBankTouch );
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
