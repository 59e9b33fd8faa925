/*
 * Offers a one-tap logon with the login and password already stored on LGApplication, showing the
 * saved avatar, the nickname or login, and the m_last text. Enter starts loginGalvira behind a
 * wait modal. A false return opens LGSError at once; otherwise onSessionOpen handles
 * LGSession.eventOpen once. Leave simply goes back so another account can be used.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Assets;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.File;

using SELSALIO.Session;


public class LGSLogonLast : LGNavigatorScene 
{
	public	LGSLogonLast	() : base()
	{
	}
	
	public void	prevwindow	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	public void	onEnterTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSLogonLast","onEnterTouch");
			// Reads the values LGSLogon stores before its own loginGalvira call; nothing here
			// checks them.
			string	login	= LGApplication.app().m_login;
			string	password	= LGApplication.app().m_password;
 			// Subscribing before loginGalvira starts means an eventOpen raised during the call is
 			// still handled.
 			eventSign(LGSession.eventOpen,onSessionOpen);
			LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
			if (!LGApplication.app().session().loginGalvira(login,password)) {
				LGApplication.app().modalmanager().modalWaitHide(false);
				// On a false return the modal closes with false and the error scene opens
				// directly.
				m_navigator.sceneLoadWithAnimForw("LGSError");
			}
		}
	}
	
	public void	onLeaveTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	public void	onInfoTouch	()
	{
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSLogonLast","onInfoTouch");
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
		if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch) {
			LGApplication.log("LGSBank Event",e.m_sender.ToString()+e.m_name);
			LGApplication.app().navigator().sceneBack();
		}
	}

	private void	onSessionOpen	(LGEvent	e)
	{
		logMsg("<size=20><color=red>EVENT onSessionOpen "+e.m_data.ToString()+"</color></size>");
		// Unsubscribes itself so a later eventOpen is not handled twice; only an m_error above 0
		// opens LGSError.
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
		navbar.caption		= localizable("enter.titleLogonLast","Enter as...");
		// The navbar back button is hidden here, so leaving goes through onLeaveTouch, though
		// onEnter still signs the navbar back handler.
		navbar.backButtonVisible	= false;
		navbar.bankButtonVisible	= false;
		navbar.headerButtonVisible	= false;
		navbar.notificationButtonVisible	= false;
		navbar.optionButtonVisible	= false;

		find<LGVObject>("Enter").find<UILabel>("label").text	= localizable("enter.register_enter","Enter");
		find<LGVObject>("Leave").find<UILabel>("label").text	= localizable("enter.last_leave","Leave and use another account");
		find<LGVObject>("Info").find<UILabel>("label").text		= localizable("enter.information","Information");

		var	img	= find<UIWidget>("Ava");
		LGVImage.image(img);
		setSubviewHeight(find<UIWidget>().depth-1);
	}
	
	protected override void	onEnter	()
	{
		LGApplication.log("<color=green>Enter "+GetType().ToString()+"</color>");
		// The avatar is loaded from userData/avatar.png each time the scene is entered, not only
		// once in onCreate.
		var	ava	= new LGFileImage();
		ava.load("userData/avatar.png");
		find<LGVImage>().setImage(ava.contentImage());
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
		// Falls back to m_login only when m_nick is null; an empty nick is shown as it is.
		find<UISprite>("Nick").GetComponentInChildren<UILabel>().text	= (LGApplication.app().m_nick == null) ? (LGApplication.app().m_login) : (LGApplication.app().m_nick);
		// Needs at least 2 characters: a null or one-character m_last leaves the Date label
		// unchanged.
		if ((LGApplication.app().m_last != null) && (LGApplication.app().m_last.Length > 1)) {
			find<UISprite>("Date").GetComponentInChildren<UILabel>().text	= LGApplication.app().m_last;
		}
	}

	protected override void	onLeave	()
	{		
		LGApplication.log("<color=green>Leave "+GetType().ToString()+"</color>");
		// Uses the scene's own eventUnsignAll rather than the manager call the other logon scenes
		// make.
		eventUnsignAll();
	}
	
	protected override void	onDestroy	()
	{
		LGApplication.log("<color=green>Destroy "+GetType().ToString()+"</color>");
	}
}
