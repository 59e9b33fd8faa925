/*
 * Error scene that shows one message under an error caption in a navbar with a visible back
 * button. Both the navbar back event, subscribed in onEnter and released in onLeave, and
 * prevwindow return to the previous scene.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Localize;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;

public class LGSError: LGNavigatorScene {
	public LGSError() {
	}

	/// <summary>
	/// Goes back only when no navigator animation is playing, so a tap during a transition is
	/// dropped.
	/// </summary>
	public void prevwindow() {
		if(m_navigator.noAnimPlaying) {
			LGApplication.app().navigator().sceneBack();
		}
	}
	public override void onEventNavbarBackTouch(object o) {
		var e = (LGEvent)o;
		if(e.m_name==((LGVNavBarLobby)m_navbar).eventBackTouch) {
			LGApplication.log("LGSError Event",e.m_sender.ToString()+e.m_name);
			LGApplication.app().navigator().sceneBack();	
		}
	}
	
	protected override void onCreate() {
		LGApplication.log("<color=green>Create "+this.GetType().ToString()+"</color>");
		
		loadNavbar("LGVNavbar",true);
		LGVNavBarLobby navbar = ((LGVNavBarLobby)m_navbar);
		navbar.caption = this.localizable("enter.titleError","Error");
		navbar.backButtonVisible = true;
		navbar.bankButtonVisible = false;
		navbar.headerButtonVisible = false;
		navbar.notificationButtonVisible = false;
		navbar.optionButtonVisible = false;
		
		// A string context is used as both the localization key and the fallback, so an
		// untranslated message still shows its raw text; for example, context "server down" with
		// no entry displays "server down". A null context or one of any other type shows the
		// generic error title.
		if(m_context!=null) {
			if(m_context.GetType()==typeof(string)) {
				this.find<UILabel>().text = this.localizable((string)this.m_context,(string) this.m_context);
			} else {
				this.find<UILabel>().text = this.localizable("enter.titleError","Error");
			}
		} else {
			this.find<UILabel>().text = this.localizable("enter.titleError","Error");
		}
	}
	
	protected override void onEnter() {
		LGApplication.log("<color=green>Enter "+this.GetType().ToString()+"</color>");
		this.eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch,this.onEventNavbarBackTouch);
	}
	
	protected override void onLeave() {
		LGApplication.log("<color=green>Leave "+this.GetType().ToString()+"</color>");
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	protected override void onDestroy() {
		LGApplication.log("<color=green>Destroy "+this.GetType().ToString()+"</color>");
	}
}
