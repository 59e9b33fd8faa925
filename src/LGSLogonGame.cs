/*
 * Runs the logon-via-game-service scene: the Enter button follows the Agree toggle. Enter starts
 * loginGamecenter with the application's vendor() and gcId() values while a wait modal shows. A
 * false return hides the modal and opens LGSError directly; otherwise LGSession.eventOpen delivers
 * the result to onSessionOpen, which unsubscribes itself. Rules and help open forward scenes.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Assets;
using SELSALIO.Common.Navigator;

using SELSALIO.Session;


public class LGSLogonGame : LGNavigatorScene 
{
	public	LGSLogonGame	() : base()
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
			// Enter mirrors the toggle, so it stays enabled only while the terms are agreed;
			// onCreate starts both off.
			if (find<LGVToggle>("Agree").check) {
				find<UIButton>("Enter").isEnabled	= true;
			} else {
				find<UIButton>("Enter").isEnabled	= false;
			}
			LGApplication.log("LGSLogonGame","onAgreeChange");
		}
	}
	
	public void	onRulesTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSLogonGame","onRulesTouch");
			m_navigator.sceneLoadWithAnimForw("LGSRules");
		}
	}

private void	onSessionOpen	(LGEvent	e)
{
	logMsg("<size=20><color=red>EVENT onSessionOpen "+e.m_data.ToString()+"</color></size>");
	// Removed before anything else so a later eventOpen does not reach this scene again. A
	// positive m_error opens LGSError, while 0 keeps the scene.
	eventUnsign(LGSession.eventOpen, onSessionOpen);
	LGApplication.app().modalmanager().modalWaitHide(true);
	if (e.m_error > 0) {
		m_navigator.sceneLoadWithAnimForw("LGSError");
	}
}
	public void	onEnterTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSLogonGame","onEnterTouch");
			eventSign(LGSession.eventOpen,onSessionOpen);
			// The wait modal stays up until onSessionOpen or the false branch below hides it.
			LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
			if (!LGApplication.app().session().loginGamecenter(LGApplication.app().vendor(),LGApplication.app().gcId())) {
				// The call was refused: the modal is hidden with false and the error scene opens
				// without waiting for eventOpen.
				LGApplication.app().modalmanager().modalWaitHide(false);
				m_navigator.sceneLoadWithAnimForw("LGSError");
			}
		}
	}
	
	public void	onInfoTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSLogonGame","onInfoTouch");
			m_navigator.sceneLoadWithAnimForw("LGSHelp");
		}
	}

	public override void	onDoubleHardBackButtonPress	()
	{
		Application.Quit();
	}
	
	public override void	onEventNavbarBackTouch	(object o)
	{
		LGEvent	e	= (LGEvent)o;
		// Only the navbar's back-touch event triggers sceneBack; any other name is ignored, and
		// canDoBack is not checked here.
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
		navbar.caption		= localizable("enter.titleLogonGame","Logon via Game Center");
		navbar.backButtonVisible	= true;
		navbar.bankButtonVisible	= false;
		navbar.headerButtonVisible	= false;
		navbar.notificationButtonVisible	= false;
		navbar.optionButtonVisible	= false;

		// Reset on each creation so the user must tick Agree before Enter becomes usable.
		find<LGVToggle>("Agree").check	= false;
		find<UIButton>("Enter").isEnabled	= false;
		find<LGVObject>("About").find<UILabel>("label").text	= localizable("enter.login_game_about","Use this way to enter every our app on all your devices.");
		find<LGVObject>("Agree").find<UILabel>("label").text	= localizable("enter.register_agree","I agree with the terms");
		find<LGVObject>("Rules").find<UILabel>("label").text	= localizable("enter.register_rules","Read rules");
		find<LGVObject>("Enter").find<UILabel>("label").text	= localizable("enter.register_enter","Enter");
		find<LGVObject>("Info").find<UILabel>("label").text		= localizable("enter.information","Information");
	}
	
	protected override void	onEnter	()
	{
		LGApplication.log("<color=green>Enter "+GetType().ToString()+"</color>");
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
	}

	protected override void	onLeave	()
	{		
		LGApplication.log("<color=green>Leave "+GetType().ToString()+"</color>");
		// Hands this scene to the event manager to drop its subscriptions; onEnter signs the
		// navbar handler again on each entry.
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	protected override void	onDestroy	()
	{
		LGApplication.log("<color=green>Destroy "+GetType().ToString()+"</color>");
	}
}
