using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Navigator;

using SELSALIO.Models;


/// <summary>
/// Takes the password of a private table (the context) and goes on to LGSGame with it; a wrong
/// password comes back here under LGSError (LGSGame.onTableJoin).
/// </summary>
public class LGSTablePassword : LGNavigatorScene 
{
	UIInput	m_password;

	public void	onEnterTouch	()
	{
		if (m_navigator.canDoBack()) {
			((LGMTable)m_context).m_password	= m_password.value;
			m_navigator.sceneLoadWithAnimForw("LGSGame", m_context);
		}
	}

	protected override void	onCreate	()
	{
		m_password	= find<UIInput>("password");
		loadNavbar("LGVNavbar", true);
		var	navbar	= ((LGVNavBarLobby)m_navbar);
		navbar.caption		= localizable("game.titleTablePassword","Table password");
		navbar.backButtonVisible	= true;
		navbar.bankButtonVisible	= false;
		navbar.headerButtonVisible	= false;
		navbar.notificationButtonVisible	= false;
		navbar.optionButtonVisible	= false;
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
