/*
 * Entry scene that lists the sign-in options; each button handler pushes a dedicated logon,
 * register or help scene through m_navigator. onCreate sets up a navbar that shows only a caption
 * and localizes every button label. It then chooses which buttons show from the gameCenter() auth
 * state and loads the saved nick, last, login and password from userData files into
 * LGApplication.app(). If the saved credentials are complete, the scene immediately replaces
 * itself with LGSLogonLast. onEnter subscribes to the navbar back event and refreshes the Last
 * button, and onLeave removes all subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Common.Localize;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Service;
using SELSALIO.Common.Authorization;

public class LGSEnter: LGNavigatorScene {
	public LGSEnter() {
	}

	/// <summary>
	/// Every touch handler here acts only when m_navigator.canDoBack() is true, so taps are ignored
	/// while the navigator cannot start a new transition. Each handler then pushes its named scene
	/// with a forward animation.
	/// </summary>
	public void onLoginTouch() {
		if(m_navigator.canDoBack()) {
			m_navigator.sceneLoadWithAnimForw("LGSLogon");
		}
	}

	
	public void onRegisterTouch() {
		if(m_navigator.canDoBack()) {
			m_navigator.sceneLoadWithAnimForw("LGSRegister");
		}
	}
	
	public void onSocialTouch() {
		if(m_navigator.canDoBack()) {
			LGApplication.log("LGSEnter","onSocialTouch");
			m_navigator.sceneLoadWithAnimForw("LGSLogonSocial");
		}
	}
	
	public void onQuickplayTouch() {
		if(m_navigator.canDoBack()) {
			m_navigator.sceneLoadWithAnimForw("LGSLogonQuick");
		}
	}
	
	public void onGamecenterTouch() {
		if(m_navigator.canDoBack()) {
			m_navigator.sceneLoadWithAnimForw("LGSLogonGame");
		}
	}
	public void onGooglePlayCenterTouch() {
		if(m_navigator.canDoBack()) {
			m_navigator.sceneLoadWithAnimForw("LGSLogonGooglePlay");
		}
	}
	public void onSmthCenterTouch() {
		if(m_navigator.canDoBack()) {
		}
	}
	
	public void onGuestTouch() {
		if(m_navigator.canDoBack()) {
			m_navigator.sceneLoadWithAnimForw("LGSLogonGuest");
		}
	}
	
	public void onLastTouch() {
		if(m_navigator.canDoBack()) {
			m_navigator.sceneLoadWithAnimForw("LGSLogonLast");
		}
	}
	public void onInfoTouch() {
		if(m_navigator.canDoBack()) {
			LGApplication.log("LGSEnter","onInfoTouch");
			m_navigator.sceneLoadWithAnimForw("LGSHelp");
		}
	}
	
	/// <summary>
	/// A double press of the hardware back button on this entry scene exits the application instead
	/// of navigating back.
	/// </summary>
	public override void onDoubleHardBackButtonPress() {
		Application.Quit();
	}
	
	/// <summary>
	/// Reacts only to events whose name equals the navbar's eventBackTouch, which onEnter
	/// subscribes to; any other event passed here is ignored.
	/// </summary>
	public override void onEventNavbarBackTouch(object o) {
		var e = (LGEvent)o;
		if(e.m_name==((LGVNavBarLobby)m_navbar).eventBackTouch) {
			LGApplication.log("LGSBank Event",e.m_sender.ToString()+e.m_name);
			LGApplication.app().navigator().sceneBack();	
		}
	}
	
	protected override void onCreate() {
		LGApplication.log("<color=green>Create "+this.GetType().ToString()+"</color>");
		// Removes the child named SplashForStan under the body's root. The scene hierarchy must
		// contain it, because Transform.Find returns null otherwise and reading gameObject then
		// throws.
		Destroy(this.m_body.root.transform.Find("SplashForStan").gameObject);
		
		loadNavbar("LGVNavbar",true);
		LGVNavBarLobby navbar = ((LGVNavBarLobby)m_navbar);
		navbar.caption = this.localizable("enter.titleAuth","Login via...");
		navbar.backButtonVisible = false;
		navbar.bankButtonVisible = false;
		navbar.headerButtonVisible = false;
		navbar.notificationButtonVisible = false;
		navbar.optionButtonVisible = false;
		
		this.find<LGVObject>("Login").find<UILabel>("label").text = this.localizable("enter.logonLG","GalviRa account");
		this.find<LGVObject>("Social").find<UILabel>("label").text = this.localizable("enter.logonSocial","Social network");
		this.find<LGVObject>("Register").find<UILabel>("label").text = this.localizable("enter.registerLG","Register new");
		this.find<LGVObject>("GameCenter").find<UILabel>("label").text = this.localizable("enter.logonGC","Play via Game Center");
		this.find<LGVObject>("GooglePlayCenter").find<UILabel>("label").text = this.localizable("enter.logonGC","Play via Game Center");
		this.find<LGVObject>("QuickPlay").find<UILabel>("label").text = this.localizable("enter.logonQuick","Quick play");
		this.find<LGVObject>("Guest").find<UILabel>("label").text  = this.localizable("enter.logonGuest","Logon as guest");
		this.find<LGVObject>("Last").find<UILabel>("label").text  = this.localizable("enter.logonLast","Use last account");
		this.find<LGVObject>("Info").find<UILabel>("label").text  = this.localizable("enter.information","Information");
	
		// Button visibility depends on the gameCenter() auth state. While auth is still
		// processing, only GameCenter and QuickPlay are hidden and the rest keep their prefab
		// state. Once auth has finished, success shows GooglePlayCenter and hides QuickPlay and
		// Guest, while failure shows QuickPlay and hides GooglePlayCenter.
		if (!LGApplication.app().gameCenter().isAuthProcessing())
		{
					if (LGApplication.app().gameCenter().isAuthOk())
					{
						this.find<UIButton>("GameCenter").gameObject.SetActive(false);
						this.find<UIButton>("QuickPlay").gameObject.SetActive(false);
						this.find<UIButton>("GooglePlayCenter").gameObject.SetActive(true);
						this.find<UIButton>("SmthCenter").gameObject.SetActive(false);
						this.find<UIButton>("Guest").gameObject.SetActive(false);
					}
					else
					{
						this.find<UIButton>("GameCenter").gameObject.SetActive(false);
						this.find<UIButton>("QuickPlay").gameObject.SetActive(true);
						this.find<UIButton>("GooglePlayCenter").gameObject.SetActive(false);
						this.find<UIButton>("SmthCenter").gameObject.SetActive(false);
						this.find<UIButton>("Guest").gameObject.SetActive(false);
					}
		}
		else
		{
			this.find<UIButton>("GameCenter").gameObject.SetActive(false);
			this.find<UIButton>("QuickPlay").gameObject.SetActive(false);
		}
			
		// Copies the saved nick and last values from userData files into the application object; a
		// failed load leaves the existing field untouched.
		LGFileString fileNick = new LGFileString(); 
		if(fileNick.load("userData/nick")) {
			string name = fileNick.contentString();
			LGApplication.app().m_nick = name;
		}
		
		LGFileString fileLast = new LGFileString(); 
		if(fileLast.load("userData/last")) {
			string sLast = fileLast.contentString();
			LGApplication.app().m_last = sLast;
		}
		
		LGFileString file = new LGFileString(); 
		if(file.load("userData/login")) {
			string sLogin = file.contentString();
			LGApplication.log(this.gameObject.name,"onEnter");
			LGApplication.app().m_login = sLogin;
			
			LGFileString filePass = new LGFileString(); 
			filePass.load("userData/password");
			string sPass = filePass.contentString();
			LGApplication.app().m_password = sPass;
			
			
			// Stored credentials count as complete when the password is non-empty and the login is
			// longer than two characters. For example, login "abc" with any password skips this
			// scene and loads LGSLogonLast without animation, while login "ab" hides the Last
			// button.
			if(sPass.Length>0&&sLogin.Length>2) {
				m_navigator.sceneLoadWithoutAnim("LGSLogonLast");
			} else {
				this.find<UIButton>("Last").gameObject.SetActive(false);
			}
		} else {
			this.find<UIButton>("Last").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Runs on every entry, including a return from a child scene, so the stored login and password
	/// are read again. The Last button then reflects the current files, using the same length rule
	/// as onCreate but without the automatic jump.
	/// </summary>
	protected override void onEnter() {
		this.find<UIWidget>("Content").alpha = 1.0f;
		LGApplication.log("<color=green>Enter "+this.GetType().ToString()+"</color>");
		this.eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch,this.onEventNavbarBackTouch);
		
		LGFileString file = new LGFileString(); 
		if(file.load("userData/login")) {
			string sLogin = file.contentString();
			LGApplication.log(this.gameObject.name,"onEnter");
			LGApplication.app().m_login = sLogin;
			
			LGFileString filePass = new LGFileString(); 
			filePass.load("userData/password");
			string sPass = filePass.contentString();
			LGApplication.app().m_password = sPass;


			if(sPass.Length>0&&sLogin.Length>2) {
				this.find<UIButton>("Last").gameObject.SetActive(true);
			} else {
				this.find<UIButton>("Last").gameObject.SetActive(false);
			}
		} else {
			this.find<UIButton>("Last").gameObject.SetActive(false);
		}
	}
	
	protected override void onLeave() {
		LGApplication.log("<color=green>Leave "+this.GetType().ToString()+"</color>");
		// Drops every event subscription this scene holds, balancing the eventSign made in
		// onEnter.
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	protected override void onDestroy() {
		LGApplication.log("<color=green>Destroy "+this.GetType().ToString()+"</color>");
	}
}
