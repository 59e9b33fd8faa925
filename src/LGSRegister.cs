using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;

using SELSALIO.Session;


/// <summary>
/// Registers a new GalviRa account from the login, password and nick inputs; on success the
/// session opens and the navigator moves on to the lobby, as after LGSLogon.
/// </summary>
public class LGSRegister : LGNavigatorScene 
{
	public void	onRegisterTouch	()
	{
		if (m_navigator.canDoBack()) {
			string	login	= find<UIInput>("login").value;
			string	password	= find<UIInput>("password").value;
			string	nick	= find<UIInput>("nick").value;
			LGApplication.log("LGSRegister","onRegisterTouch");
			// LGSLogon's rule: a login that it would not send is not registered, so the account can log on again.
			if ((login.Length <= 3) || (password.Length == 0)) {
				return;
			}
			LGApplication.app().m_login	= login;
			LGApplication.app().m_password	= password;
			eventSign(LGSession.eventOpen,onSessionOpen);
			LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
			if (!LGApplication.app().session().registerGalvira(login,password,nick)) {
				LGApplication.app().modalmanager().modalWaitHide(false);
				m_navigator.sceneLoadWithAnimForw("LGSError");
			}
		}
	}

	private void	onSessionOpen	(LGEvent	e)
	{
		eventUnsign(LGSession.eventOpen, onSessionOpen);
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (e.m_error > 0) {
			m_navigator.sceneLoadWithAnimForw("LGSError");
		}
	}

	protected override void	onCreate	()
	{
		loadNavbar("LGVNavbar", true);
		var	navbar	= ((LGVNavBarLobby)m_navbar);
		navbar.caption		= localizable("enter.titleRegister","Register");
		navbar.backButtonVisible	= true;
		navbar.bankButtonVisible	= false;
		navbar.headerButtonVisible	= false;
		navbar.notificationButtonVisible	= false;
		navbar.optionButtonVisible	= false;

		find<LGVObject>("login").find<UILabel>("label").text	= localizable("enter.login_login","e-mail or login");
		find<LGVObject>("password").find<UILabel>("label").text	= localizable("enter.login_pass","password");
		find<LGVObject>("nick").find<UILabel>("label").text	= localizable("enter.register_nick","nick");
		find<LGVObject>("Register").find<UILabel>("label").text	= localizable("enter.registerLG","Register new");
	}
	
	protected override void	onEnter	()
	{
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
	}

	protected override void	onLeave	()
	{		
		LGApplication.app().manager().eventUnsignAll(this);
	}
}
