/*
 * Runs one game table inside the lobby navigator. On entry the scene context is either a string,
 * which starts a quick game built locally, or an LGMTable. With a table, an id of 0 sends a
 * table_create request and any other id sends a table_join request, and the server reply hands the
 * table to the game adapter. On leave the adapter is either hidden, so a later onEnter can call
 * showGame, or destroyed, in which case the server is sent a single table_leave or lobby_return
 * message. m_isLeave stops that message from being sent twice.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Common.Modal;
using SELSALIO.Session;

using SELSALIO.Models;

using SELSALIO.Game;
using SELSALIO.Game.Common;

public class LGSGame : LGNavigatorScene {

	/// <summary>
	/// Set once a leave message has been sent or the server has dropped the table, so
	/// sendTableLeave and sendLobbyReturn do nothing afterwards; it is reset to false in onCreate
	/// and on each onEnter.
	/// </summary>
	bool m_isLeave = false;
	/// <summary>
	/// Chosen by table handle on the first onEnter and then kept, so a game that survived a hide is
	/// shown again rather than created anew.
	/// </summary>
	ILGAdapter m_adapter = null;

	/// <summary>
	/// Static, so it holds the table of the game scene entered last; all send methods read it and
	/// onTableCreater writes the server-assigned id into it.
	/// </summary>
	public static LGMTable table = null;

    public LGVBackground 	m_backload ;

	/// <summary>
	/// Keeps the loading background's x equal to the navbar's x while the scene moves, but only
	/// once onCreate has set moveWithParent.
	/// </summary>
	public override void onChangePosition(float tt) {
		if (m_backload != null && m_backload.moveWithParent) {
			Vector3 v = m_backload.transform.localPosition;
			v.x = (m_navbar.transform.localPosition.x);
			m_backload.transform.localPosition = v;
		}
	}
	public void prevwindow() {
		if (m_navigator.canDoBack()) {
			LGApplication.app().navigator().sceneBack();
		}
	}

    /// <summary>
    /// The hardware back button is passed to the adapter instead of navigating; with no adapter it
    /// does nothing.
    /// </summary>
    public override void	onHardBackButtonPress()	{
        if (m_adapter != null) {
            m_adapter.hardButtonPress();
        }
    }

    public override void	onDoubleHardBackButtonPress() {

    }

	public void onInfoTouch() {
		if (m_navigator.canDoBack()) {
			LGApplication.log("LGSGame" ,"onInfoTouch");
			m_navigator.sceneLoadWithAnimForw("LGSHelp");
		}
	}
	
	/// <summary>
	/// Reacts only when the event name matches the navbar back event, and destroys the adapter
	/// before stepping back.
	/// </summary>
	public override void onEventNavbarBackTouch(object o) {
		LGEvent e = (LGEvent)o;
		LGApplication.log("LGSGame Event" , e.m_sender.ToString() + e.m_name);
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch) {
            if (m_adapter != null) {
                m_adapter.destroy(true);
            }
            LGApplication.app().navigator().sceneBack();
			LGApplication.log("LGSGame Event" , e.m_sender.ToString() + e.m_name);
		}
	}
	public void goToBank() {
		m_navigator.sceneLoadWithAnimForw("LGSBank");
	}
	public override void onEventProfileTouch(object o) {
		LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventProfileTouch) {
			m_navigator.sceneLoadWithAnimForw("LGSProfile");
			LGApplication.log("LGSGame Event" , e.m_sender.ToString() + e.m_name);
		}
	}

	public override void onEventBankTouch(object o) {
		LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventBankTouch) {
			m_navigator.sceneLoadWithAnimForw("LGSBank");
			LGApplication.log("LGSGame Event" , e.m_sender.ToString() + e.m_name);
		}
	}


	/// <summary>
	/// Requests a new table for the room and handle, along with the client version of that game;
	/// the reply arrives in onTableCreater.
	/// </summary>
	public void sendTableCreate() {
		LGData m_send = new LGData("data");
		m_send.nodeAdd("table");
		m_send.attrAddInt("table.room" , LGSGame.table.m_room);
		m_send.attrAdd("table.handle" , LGSGame.table.m_handle);
		string version = LGGames.versionForGameWithName(LGSGame.table.m_handle);
		m_send.attrAdd("table.version" , version);
		LGApplication.app().session().sendServer("/lobby/table_create" , m_send , this , onTableCreater);
	}
	/// <summary>
	/// On error the navigator pops to LGSQuick and pushes LGSError. On success the server id is
	/// stored before createGame, and onLeave later sends table_leave only when this id is above 0.
	/// </summary>
	public void onTableCreater(object o) {
		LGEvent e = (LGEvent)o;
		LGSessionRequest response = (LGSessionRequest)e.m_data;
		if (response.isError()) {
			m_navigator.scenePopToAndPush(new string[] {"LGSQuick"} , "LGSError" , localizable("errors.error20002" , "Error"));
			return;
		}
		LGData tableData = response.msg().node("table");
		LGSGame.table.m_id = tableData.attrInt("id");
		bool canLoad = m_adapter.createGame(LGSGame.table , this);
		if (canLoad == false) {
		}
	}

	/// <summary>
	/// Joins an existing table by id. The watch flag is sent as "yes" or "no", and table.key is
	/// added only when the password is non-empty, so a table without a password sends no key.
	/// </summary>
	public void sendTableJoin() {
		LGData m_send = new LGData("data");
		m_send.nodeAdd("table");
		m_send.attrAddInt("table.id" , LGSGame.table.m_id);
		m_send.attrAddInt("table.room" , LGSGame.table.m_room);
		m_send.attrAdd("table.handle" , LGSGame.table.m_handle);
        if (!LGSGame.table.m_wantToWatch) {
            m_send.attrAdd("table.watch" , "no");
        }
        else {
            m_send.attrAdd("table.watch" , "yes");
        }
		if (LGSGame.table.m_password.Length > 0) {
			m_send.attrAdd("table.key" , LGSGame.table.m_password);
		}
		string version = LGGames.versionForGameWithName(LGSGame.table.m_handle);
		m_send.attrAdd("table.version" , version);
		LGApplication.app().session().sendServer("/lobby/table_join" , m_send , this , onTableJoin);
	}
	/// <summary>
	/// Any of three conditions counts as failure: a request error, a message error, or a first node
	/// named "error".
	/// </summary>
	public void onTableJoin(object o) {
		LGEvent e = (LGEvent)o;
		LGSessionRequest response = (LGSessionRequest)e.m_data;
        Debug.LogWarning("<color=#00ffff>onTableJoin 2 " + e.isError().ToString() + " | " + response.cmd().ToString() + " | " + response.msg().ToString() + "</color>");
		if (response.isError() || response.msg().isError() || response.msg().node(0).isName("error")) {
            Debug.LogWarning("<color=#00ffff>onTableJoin 2</color>");

            string[] names = {"LGSTablePassword","LGSQuick"};
            // Pops back to whichever of these two scenes it finds and pushes the error scene.
            m_navigator.scenePopToAndPush(names , "LGSError" , localizable("errors.error20002" , "Error"));
			return;
		}	
		bool canLoad = m_adapter.createGame(LGSGame.table , this);
		if (canLoad == false) {
		}
	}

	/// <summary>
	/// Sent without a reply callback. The flag is set after sending, so a repeated onLeave sends
	/// nothing more.
	/// </summary>
	public void sendTableLeave() {
		if (m_isLeave) {
			return ;
		}
		LGData m_send = new LGData("data");
		m_send.nodeAdd("table");
		m_send.attrAddInt("table.id" , LGSGame.table.m_id);
		m_send.attrAddInt("table.room" , LGSGame.table.m_room);
		m_send.attrAdd("table.handle" , LGSGame.table.m_handle);
		m_send.attrAdd("table.return" , "1");
		LGApplication.app().session().sendServer("/lobby/table_leave" , m_send);
		m_isLeave = true;
	}

	/// <summary>
	/// The table was dropped on the server side, so the scene is marked as left and no leave
	/// message follows; the adapter is destroyed with false, where user-initiated exits pass true.
	/// </summary>
	void onDrop(LGEvent e) {
		m_isLeave = true;
		if (m_adapter != null) {
			m_adapter.destroy(false);
		}
	}

	/// <summary>
	/// Used when there is no table id, for example a quick game. It asks for the lobby filtered to
	/// all currencies and all types.
	/// </summary>
	void sendLobbyReturn() {
		if (m_isLeave) {
			return ;
		}
		LGData m_send = new LGData("data");
		m_send.nodeAdd("room");
		m_send.attrAdd("room.currency", "all");
		m_send.attrAdd("room.type", "all");
		LGApplication.app().session().sendServer("/lobby/lobby_return" , m_send);
		m_isLeave = true;
	}

	/// <summary>
	/// Builds a navbar with a "Loading" caption, a toolbar, a loading background the width of the
	/// body, and a scroll view inside Content.
	/// </summary>
	override protected void onCreate() { 
		LGApplication.log("<color=green>Create " + GetType().ToString() + "</color>");
		loadNavbar("LGVNavbar" , true);
		LGVNavBarLobby nav = (LGVNavBarLobby)m_navbar;
		nav.caption = localizable("load.titleLoad" , "Loading");
		nav.backButtonVisible = true;
		nav.bankButtonVisible = true;
		nav.headerButtonVisible = true;
		nav.notificationButtonVisible = false;
		nav.optionButtonVisible = false;
		loadToolbar("LGVToolbar" , false);	


		m_backload = this.find<LGVBackground>("BGLoad");
		m_backload.moveWithParent = true;
		m_backload.width = m_body.width;
		Vector3 v = m_backload.transform.localPosition;
		v.x = m_navbar.transform.localPosition.x;
		m_backload.transform.localPosition = v;
		m_backload.gameObject.SetActive(true);

		UIWidget content = this.find<UIWidget>("Content");

		object line = Resources.Load(LGApplication.getPathToPrefab("LGVScroll"));
		GameObject regLine = NGUITools.AddChild(content.gameObject , (GameObject)line);
		LGVScrollView scroll = regLine.GetComponentInChildren<LGVScrollView>();
		scroll.init(content, 0);

		m_isLeave = false;
	}
	/// <summary>
	/// Resolves the context into the shared table, picks the adapter, then shows, creates, or
	/// requests the game before signing the navbar and toolbar handlers.
	/// </summary>
	override protected void onEnter() {
		LGApplication.log("<color=green>Enter " + GetType().ToString() + "</color>");

		object table = m_context;
        // Checks for an exact runtime type match with string; this flag also chooses the
        // quick-game branch further down.
        bool isContextString = (object.ReferenceEquals(table.GetType() , typeof(string)));
		if (isContextString) {
			table = new LGMTable((string)table); 
		}
		LGSGame.table = (LGMTable)table;

		if (m_adapter == null) {
			m_adapter = LGAdapterCreator.adapter(LGSGame.table.m_handle);
		}

		// The table_drop subscription is made through the app manager; onLeave removes it with
		// eventUnsignAll.
		LGApplication.app().manager().eventSign(this , "/lobby/table_drop" , onDrop);

		m_isLeave = false;
		if (m_adapter.isCreated()) {
			m_adapter.showGame();
		}
		else {
			if (isContextString) {
				// QUICK GAME
				bool canLoad = m_adapter.createGame(LGSGame.table , this);
				if (canLoad == false) {
				}
			}
			else {
				// An id of 0 means the table does not exist on the server yet.
				if (LGSGame.table.m_id == 0) {
					sendTableCreate();
				}
				else {
					sendTableJoin();
				}
			}
		}

		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch , onEventNavbarBackTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch , onEventNavbarBankTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventHeaderTouch , onEventNavbarHeaderTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch , onEventNavbarNotificationAwardTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch , onEventNavbarNotificationGiftTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch , onEventNavbarNotificationMailTouch);
		eventSign(((LGVNavBarLobby)m_navbar).eventOptionsTouch , onEventNavbarOptionsTouch);
        
		eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch , onEventHelpTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch , onEventProfileTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch , onEventBankTouch);
    }
    /// <summary>
    /// Removes the navbar handlers signed in onEnter and destroys the navbar object; the toolbar
    /// subscriptions are not touched.
    /// </summary>
    public void navbarLobbyOff() {
        eventUnsign(((LGVNavBarLobby)m_navbar).eventBackTouch , onEventNavbarBackTouch);
        eventUnsign(((LGVNavBarLobby)m_navbar).eventBankTouch , onEventNavbarBankTouch);
        eventUnsign(((LGVNavBarLobby)m_navbar).eventHeaderTouch , onEventNavbarHeaderTouch);
        eventUnsign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch , onEventNavbarNotificationAwardTouch);
        eventUnsign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch , onEventNavbarNotificationGiftTouch);
        eventUnsign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch , onEventNavbarNotificationMailTouch);
        eventUnsign(((LGVNavBarLobby)m_navbar).eventOptionsTouch , onEventNavbarOptionsTouch);
        NGUITools.Destroy(m_navbar.gameObject);
    }
    override protected void onLeave() {
		LGApplication.log("<color=green>Leave " + GetType().ToString() + "</color>");
		LGApplication.app().manager().eventUnsignAll(this);

        // Looks at the scene just below the top of the stack, so with three scenes this is index
        // 1. If that scene is this one, the game is only hidden; otherwise it is destroyed.
        LGNavigatorScene scene = m_navigator.sceneAt(m_navigator.sceneCount()-2);
        if (scene != this) {
            if (m_adapter != null) {
                m_adapter.destroy(true);
            }

            // Offline games are destroyed without any server message, and this return also skips
            // hiding the chat modal below.
            if (LGGames.isOfflineGame (LGSGame.table.m_handle) == true) {
				return ;
			}

            // A positive id means the server knows the table; otherwise the client returns to the
            // lobby.
            if (LGSGame.table.m_id > 0) {
                sendTableLeave();
            }
            else {
                sendLobbyReturn();
            }
        }
        else {
            if (m_adapter != null) {
                m_adapter.hideGame();
            }
        }
        LGApplication.app().modalmanager().modalHide(typeof(LGVGameChat) , true);

    }
    override protected void onDestroy() {
		LGApplication.log("<color=green>Destroy " + GetType().ToString() + "</color>");
        // Hides the wait modal that onWakeTry shows.
        LGApplication.app().modalmanager().modalWaitHide(true);
    }

    /// <summary>
    /// Before the game sleeps, starts the replace step of the game view's helper if an LGVGame is
    /// found.
    /// </summary>
    override protected void onSleepTry() {
        LGApplication.log("<color=green>Leave " + GetType().ToString() + "</color>");
        if (find<LGVGame>() != null) {
            find<LGVGame>().m_adapterHelper.startReplace();
        }
        m_adapter.sleepGame();
    }
    override protected void onWakeTry() {
        // The wait modal stays up until onWake fails or the scene is destroyed.
        LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
    }
    override protected void onWake() {
        LGApplication.log("<color=green>Leave " + GetType().ToString() + "</color>");
        // If the game cannot be woken, the scene steps back and the wait modal is removed.
        if (m_adapter.wakeGame() == false) {
            LGApplication.app().navigator().sceneBack();
            LGApplication.app().modalmanager().modalWaitHide(true);
        }
    }
}
