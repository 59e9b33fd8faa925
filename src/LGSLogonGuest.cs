/*
 * Shows the guest logon scene: the Enter button is enabled only while the Agree toggle is checked,
 * and the Rules and Info items open forward scenes. Touch handlers do nothing while canDoBack() is
 * false. The navbar back event returns to the previous scene, and a double hardware back press
 * quits the application.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Assets;
using SELSALIO.Common.Navigator;




public class LGSLogonGuest : LGNavigatorScene 
{
	public	LGSLogonGuest	() : base()
	{
	}
	
	public void	prevwindow	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	public void	onAgreeChange	()
	{
		if (m_navigator.canDoBack()) {
			// Enter mirrors the toggle state; since onCreate resets the toggle, Enter starts
			// disabled.
			if (find<LGVToggle>("Agree").check) {
				find<UIButton>("Enter").isEnabled	= true;
			} else {
				find<UIButton>("Enter").isEnabled	= false;
			}
			LGApplication.log("LGSLogonGuest","onAgreeChange");
		}
	}
	
	public void	onRulesTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSLogonGuest","onRulesTouch");
			m_navigator.sceneLoadWithAnimForw("LGSRules");
		}
	}

	public void	onEnterTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSLogonGuest","onEnterTouch");
		}
	}
	
	public void	onInfoTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSLogonGuest","onInfoTouch");
			m_navigator.sceneLoadWithAnimForw("LGSHelp");
		}
	}

	public override void	onDoubleHardBackButtonPress	()
	{
		// Quits instead of going back, whatever canDoBack returns.
		Application.Quit();
	}
	
	public override void	onEventNavbarBackTouch	(object o)
	{
		LGEvent	e	= (LGEvent)o;
		// Only the navbar's back-touch event name leads to sceneBack. An argument that is not an
		// LGEvent makes the cast above throw InvalidCastException.
		if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch) {
			LGApplication.log("LGSBank Event",e.m_sender.ToString()+e.m_name);
			LGApplication.app().navigator().sceneBack();
		}
	}

	protected override void	onCreate	()
	{
		LGApplication.log("<color=green>Create "+GetType().ToString()+"</color>");

		loadNavbar("LGVNavbar", true);
		var	navbar	= ((LGVNavBarLobby)m_navbar);
		navbar.caption		= localizable("enter.titleLogonGuest","Logon as guest");
		navbar.backButtonVisible	= true;
		navbar.bankButtonVisible	= false;
		navbar.headerButtonVisible	= false;
		navbar.notificationButtonVisible	= false;
		navbar.optionButtonVisible	= false;

		// Cleared on creation so Enter stays disabled until Agree is ticked again.
		find<LGVToggle>("Agree").check	= false;
		find<UIButton>("Enter").isEnabled	= false;
		find<LGVObject>("About").find<UILabel>("label").text	= localizable("enter.login_guest_about","Use this way to take a look at our app without registration.");
		find<LGVObject>("Agree").find<UILabel>("label").text	= localizable("enter.register_agree","I agree with the terms");
		find<LGVObject>("Rules").find<UILabel>("label").text	= localizable("enter.register_rules","Read rules");
		find<LGVObject>("Enter").find<UILabel>("label").text	= localizable("enter.register_enter","Enter");
		find<LGVObject>("Info").find<UILabel>("label").text		= localizable("enter.information","Information");
	}
	
	protected override void	onEnter	()
	{
		LGApplication.log("<color=green>Enter "+GetType().ToString()+"</color>");
		// Signed on every entry; onLeave drops it again through the event manager.
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
	}

	protected override void	onLeave	()
	{		
		LGApplication.log("<color=green>Leave "+GetType().ToString()+"</color>");
		// Passes this scene so the manager can release the subscriptions it made, including the
		// navbar one.
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	protected override void	onDestroy	()
	{
		LGApplication.log("<color=green>Destroy "+GetType().ToString()+"</color>");
	}
}
