/*
 * Runs the login-and-password logon scene: text handlers keep the Login button enabled only while
 * both inputs hold text, and a tap or a finished edit stores the credentials on LGApplication and
 * starts loginGalvira. A false return hides the wait modal and opens LGSError at once. Otherwise
 * the result arrives through LGSession.eventOpen and is handled once by onSessionOpen. onEnter
 * subscribes the navbar back handler and onLeave releases the scene's subscriptions.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Assets;
using SELSALIO.Common.Navigator;

using SELSALIO.Session;



public class LGSLogon : LGNavigatorScene 
{
	public	LGSLogon	() : base()
	{
	}
	
	public void	prevwindow	()
	{
		// Each touch and text handler in this scene does nothing while canDoBack() is false.
		if (m_navigator.canDoBack()) {
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	public void	onRemindTouch	()
	{
		if (m_navigator.canDoBack()) {
			m_navigator.sceneLoadWithAnimForw("LGSRemind");
		}
	}
	
	public void	onInfoTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSLogon","onInfoTouch");
			m_navigator.sceneLoadWithAnimForw("LGSHelp");
		}
	}
	
	public void	onLogonTouch	()
	{
		if (m_navigator.canDoBack()) {
			string	login	= find<UIInput>("login").value;
			string	password	= find<UIInput>("password").value;
			LGApplication.log("LGSLogon","onLogonTouch");
			// Stricter than the button rule: login needs at least 4 characters, so with login
			// "abc" the button is enabled but a tap does nothing.
			if ((login.Length > 3) && (password.Length > 0)) {
				// Kept on the application so that LGSLogonLast can log in again with these values.
				LGApplication.app().m_login	= login;
				LGApplication.app().m_password	= password;
				// Subscribing before the call means an eventOpen raised while loginGalvira runs
				// still reaches onSessionOpen.
				eventSign(LGSession.eventOpen,onSessionOpen);
				LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
				if (!LGApplication.app().session().loginGalvira(login,password)) {
					// On a false return the error scene opens directly rather than through
					// onSessionOpen.
					LGApplication.app().modalmanager().modalWaitHide(false);
					m_navigator.sceneLoadWithAnimForw("LGSError");
				}
			}
		}
	}
	
	/// <summary>
	/// Enabled only while both fields are non-empty; onTextEditBegin and onTextEditEnd apply the
	/// same rule.
	/// </summary>
	public void	onTextEditChange	() 
	{
		if (m_navigator.canDoBack()) {
			if ((find<UIInput>("login").value.Length > 0) && (find<UIInput>("password").value.Length > 0)) {
				find<UIButton>("Login").isEnabled	= true;
			} else {
				find<UIButton>("Login").isEnabled	= false;
			}
		}
	}

	public void	onTextEditBegin	()
	{		
		if (m_navigator.canDoBack()) {
			if ((find<UIInput>("login").value.Length > 0) && (find<UIInput>("password").value.Length > 0)) {
				find<UIButton>("Login").isEnabled	= true;
			} else {
				find<UIButton>("Login").isEnabled	= false;
			}
		}
	}
	
	public	void	onTextEditEnd	() 
	{
		if (m_navigator.canDoBack()) {
			if ((find<UIInput>("login").value.Length > 0) && (find<UIInput>("password").value.Length > 0)) {
				find<UIButton>("Login").isEnabled	= true;
				// Finishing an edit with both fields filled submits straight away, and
				// onLogonTouch then applies its own length check.
				onLogonTouch();
			} else {
				find<UIButton>("Login").isEnabled	= false;
			}
		}
	}

	public override void	onDoubleHardBackButtonPress	()
	{
		Application.Quit();
	}
	
	public override void	onEventNavbarBackTouch	(object o)
	{
		LGEvent	e	= (LGEvent)o;
		// Only the navbar's back-touch event leads to sceneBack; other event names are ignored.
		if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch) {
			LGApplication.log("LGSBank Event",e.m_sender.ToString()+e.m_name);
			LGApplication.app().navigator().sceneBack();
		}
	}

private void	onSessionOpen	(LGEvent	e)
{
	logMsg("<size=20><color=red>EVENT onSessionOpen "+e.m_data.ToString()+"</color></size>");
	// Unsubscribing first makes this run once per attempt. Only an m_error above 0 opens LGSError,
	// so an error of 0 leaves the scene in place.
	eventUnsign(LGSession.eventOpen, onSessionOpen);
	LGApplication.app().modalmanager().modalWaitHide(true);
	if (e.m_error > 0) {
		m_navigator.sceneLoadWithAnimForw("LGSError");
	}
}
	protected override void	onCreate	()
	{
		LGApplication.log("<color=green>Create "+GetType().ToString()+"</color>");

		loadNavbar("LGVNavbar", true);
		var	navbar	= ((LGVNavBarLobby)m_navbar);
		navbar.caption		= localizable("enter.titleLogonLG","Logon GalviRa");
		navbar.backButtonVisible	= true;
		navbar.bankButtonVisible	= false;
		navbar.headerButtonVisible	= false;
		navbar.notificationButtonVisible	= false;
		navbar.optionButtonVisible	= false;

		find<UIButton>("Login").isEnabled	= false;
		find<LGVObject>("loginpassword").find<LGVObject>("login").find<UILabel>("label").text		= localizable("enter.login_login","e-mail or login");
		find<LGVObject>("loginpassword").find<LGVObject>("password").find<UILabel>("label").text	= localizable("enter.login_pass","password");
		find<UIButton>("Login").GetComponentInChildren<UILabel>().text		= localizable("enter.login_logon","Login");
		find<LGVObject>("remind").find<UILabel>("label").text	= localizable("enter.login_remind","Remind password");
		find<LGVObject>("info").find<UILabel>("label").text		= localizable("enter.information","Information");
	}
	
	protected override void	onEnter	()
	{
		LGApplication.log("<color=green>Enter "+GetType().ToString()+"</color>");
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
	}

	protected override void	onLeave	()
	{		
		LGApplication.log("<color=green>Leave "+GetType().ToString()+"</color>");
		// Passes this scene to the application's event manager to drop its subscriptions,
		// balancing the eventSign in onEnter that runs on every entry.
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	protected override void	onDestroy	()
	{
		LGApplication.log("<color=green>Destroy "+GetType().ToString()+"</color>");
	}
}
