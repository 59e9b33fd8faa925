/*
 * Fatal error scene built like the error screen, but its navbar back button is hidden and a Close
 * button returns to the previous scene instead. onEnter subscribes to no events, and onLeave still
 * releases any subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Localize;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Html;

public class LGSFatal: LGNavigatorScene {
	public LGSFatal() {
	}

	public void prevwindow() {
		if(m_navigator.noAnimPlaying) {
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	/// <summary>
	/// Checks canDoBack before going back, whereas prevwindow checks noAnimPlaying.
	/// </summary>
	public void onCloseTouch() {
		if(m_navigator.canDoBack()) {
			LGApplication.log("LGSFatal","onCloseTouch");
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	protected override void onCreate() {
		LGApplication.log("<color=green>Create "+this.GetType().ToString()+"</color>");
		loadNavbar("LGVNavbar",true);

		this.find<LGVObject>("close").find<UILabel>().text = this.localizable("enter.buttonClose","Close");
		
		LGVNavBarLobby navbar = ((LGVNavBarLobby)m_navbar);
		navbar.caption = this.localizable("enter.titleFatal","Fatal Error");
		navbar.backButtonVisible = false;
		navbar.bankButtonVisible = false;
		navbar.headerButtonVisible = false;
		navbar.notificationButtonVisible = false;
		navbar.optionButtonVisible = false;

		// A string context is shown as a localized key with itself as the fallback, and any other
		// type shows the fatal error title. A null context leaves the label with whatever text the
		// prefab holds.
		if(m_context!=null) {
			if(m_context.GetType()==typeof(string)) {
				this.find<UILabel>().text = this.localizable((string)this.m_context,(string) this.m_context);
			} else {
				this.find<UILabel>().text = this.localizable("enter.titleFatal","Fatal Error");
			}
		}
	}
	
	protected override void onEnter() {
		LGApplication.log("<color=green>Enter "+this.GetType().ToString()+"</color>");
	}
	
	protected override void onLeave() {
		LGApplication.log("<color=green>Leave "+this.GetType().ToString()+"</color>");
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	protected override void onDestroy() {
		LGApplication.log("<color=green>Destroy "+this.GetType().ToString()+"</color>");
	}
}
