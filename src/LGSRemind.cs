/*
 * Runs one reminder request. The touch subscribes to the session's remind event, shows a wait
 * modal and calls remind with the e-mail input; onRemind unsubscribes, hides the modal and writes
 * the outcome into "result".
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;

using SELSALIO.Session;


/// <summary>
/// Asks the portal to send the password reminder to the e-mail input and tells in the "result"
/// label whether it was sent.
/// </summary>
public class LGSRemind : LGNavigatorScene 
{
	public void	onRemindTouch	()
	{
		if (m_navigator.canDoBack()) {
			// Subscribed before the call so the reply event finds its handler.
			eventSign(LGSession.eventRemind,onRemind);
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			// A false return means no request went out: the modal closes and LGSError is pushed,
			// while the subscription stays until onLeave.
			if (!LGApplication.app().session().remind(find<UIInput>("email").value)) {
				LGApplication.app().modalmanager().modalWaitHide(false);
				m_navigator.sceneLoadWithAnimForw("LGSError");
			}
		}
	}

	private void	onRemind	(LGEvent	e)
	{
		// Unsubscribing on each reply keeps a second touch from adding a second handler.
		eventUnsign(LGSession.eventRemind, onRemind);
		LGApplication.app().modalmanager().modalWaitHide(true);
		// Any error other than errorNone shows the failure text.
		find<UILabel>("result").text	= (e.m_error == LGSession.errorNone) ? localizable("enter.remind_ok","The reminder is sent") : localizable("enter.remind_error","The reminder is not sent");
	}

	protected override void	onCreate	()
	{
		loadNavbar("LGVNavbar", true);
		var	navbar	= ((LGVNavBarLobby)m_navbar);
		navbar.caption		= localizable("enter.login_remind","Remind password");
		navbar.backButtonVisible	= true;
		navbar.bankButtonVisible	= false;
		navbar.headerButtonVisible	= false;
		navbar.notificationButtonVisible	= false;
		navbar.optionButtonVisible	= false;

		find<LGVObject>("email").find<UILabel>("label").text	= localizable("enter.remind_email","e-mail");
		find<LGVObject>("Remind").find<UILabel>("label").text	= localizable("enter.login_remind","Remind password");
	}
	
	protected override void	onEnter	()
	{
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
	}

	protected override void	onLeave	()
	{		
		// Also removes a remind subscription whose reply never came.
		LGApplication.app().manager().eventUnsignAll(this);
	}
}
