/*
 * Runs the lobby scene: onCreate builds a column of category cells (or, with bigSize off, a 3x3
 * grid), each named after a server point path and wired to a touch handler that loads another
 * scene through m_navigator. gameList asks the server for counters of the listed paths, and both
 * onGameList and the pushed /lobby/lobby_update handler split the reply into name:count entries
 * that updateInfo writes into the cell of that name. onEnter and afterEnter subscribe to events,
 * onLeave and onSleepTry drop every subscription, and onWake resubscribes the full set and
 * requests counts again. m_left marks a return so that afterEnter re-requests counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Modal;
using SELSALIO.Session;
using SELSALIO.Models;
using SELSALIO.Views.UI;

public class LGSLobby : LGNavigatorScene {

    private List<GameObject> cels;
    /// <summary>
    /// Static, so it is shared by every lobby instance; onSchedule advances it on each call and
    /// acts only on the call that finds it equal to 2.
    /// </summary>
    private static int g_index = 1;

    private LGVList m_list = null;
    /// <summary>
    /// Set in onLeave and not cleared in this class; afterEnter reads it to tell a return apart
    /// from the first entry.
    /// </summary>
    private bool m_left;

    /// <summary>
    /// Both this helper and onInfoTouch do nothing while a transition animation is running, so a
    /// tap during a scene change is dropped rather than queued.
    /// </summary>
    public void prevwindow()  {
        if (m_navigator.noAnimPlaying) LGApplication.app().navigator().sceneBack();
    }

    public void onInfoTouch()  {
        if (m_navigator.noAnimPlaying)  {
			LGApplication.log("LGSLobby","onInfoTouch");
            m_navigator.sceneLoadWithAnimForw("LGSHelp");
        }
    }

    /// <summary>
    /// Navigates only if the event's name equals the toolbar's profile event name; any other event
    /// passed here is ignored.
    /// </summary>
    public override void onEventProfileTouch(object o) {
        LGEvent e = (LGEvent)o;
        if((e.m_name == ((LGVToolBarLobby)m_toolbar).eventProfileTouch))
        {
            m_navigator.sceneLoadWithAnimForw("LGSProfile");
            LGApplication.log("LGSLobby Event", e.m_sender.ToString() + e.m_name);
        }
    }

	/// <summary>
	/// Applies the same name check as onEventProfileTouch, against the toolbar's bank event, before
	/// loading the bank scene.
	/// </summary>
	public override void onEventBankTouch(object o) {
		LGEvent e = (LGEvent)o;
		if((e.m_name == ((LGVToolBarLobby)m_toolbar).eventBankTouch))
		{
            m_navigator.sceneLoadWithAnimForw("LGSBank");
			LGApplication.log("LGSLobby Event", e.m_sender.ToString() + e.m_name);
		}
	}
	
	private void onSchedule(LGEvent e)
	{
			// The post-increment compares the old value. Starting from 1, the first call moves it
			// to 2 and does nothing. The second call matches and leaves 3, and the title's
			// pre-increment makes it 4, so the cell reads "4". Later calls see values above 2 and
			// never match again.
			if(g_index++ == 2)
			{
				// beginModify and endModify bracket both insertions so the list handles them as
				// one change.
				m_list.beginModify();
				LGVListSectionHeader header = LGVListSectionHeader.create(m_list);
				header.setTitle ("Section 1");
				m_list.addFirst(header);
				LGVLobbyCell cell = LGVLobbyCell.create(m_list);
				cell.setTitle(""+ ++g_index);
				m_list.addLast(cell);
				m_list.endModify();
			}
	}

    /// <summary>
    /// The cell argument is not read. Every selected lobby cell opens the same category, built here
    /// with two rooms and handed to the LGSCategory scene.
    /// </summary>
    public void open(LGVLobbyCell cell)  {
        LGMCategory c = new LGMCategory("CategoryNardi", 16);
        c.roomAdd(new LGMRoom("nardid.1"));
        c.roomAdd(new LGMRoom("nardik.1"));
        
        m_navigator.sceneLoadWithAnimForw("LGSCategory", c);
    }

    protected void ListLoaded(LGEvent e)  {
		// "Section 1" goes to the front and "Section 0" to the end, so every item added afterwards
		// with addLast lands below "Section 0".
		LGVListSectionHeader header = LGVListSectionHeader.create(m_list);
        header.setTitle ("Section 1");
        m_list.addFirst(header);
        header = LGVListSectionHeader.create(m_list);
		header.setTitle ("Section 0");
        m_list.addLast(header);
        // Adds four bank buy cells, each made from an LGMBuy with a title and a numeric id passed
        // to LGVBankBuyCell.create.
        LGMBuy item1 = new LGMBuy();
        item1.m_title = "Game";
        item1.m_id = 3;
        LGVBankBuyCell cell1 = LGVBankBuyCell.create(m_list, item1);
        m_list.addLast(cell1);
        LGMBuy item11 = new LGMBuy();
        item11.m_title = "Bank";
        item11.m_id = 2;
        LGVBankBuyCell cell11 = LGVBankBuyCell.create(m_list, item11);
        m_list.addLast(cell11);
        LGMBuy item4 = new LGMBuy();
        item4.m_title = "Profile";
        item4.m_id = 4;
        LGVBankBuyCell cell4 = LGVBankBuyCell.create(m_list, item4);
        m_list.addLast(cell4);
        LGMBuy item2 = new LGMBuy();
        item2.m_title = "Help";
        item2.m_id = 1;
        LGVBankBuyCell cell2 = LGVBankBuyCell.create(m_list, item2);
        m_list.addLast(cell2);
        // Each lobby cell gets m_parent set to this scene because LGVLobbyCell.onSelect calls
        // m_parent.open, so the cell needs it before it can be selected.
        LGVLobbyCell cell = LGVLobbyCell.create(m_list);
		  cell.setTitle("qwertu");
	      cell.m_parent = this;
        m_list.addLast(cell); 
		LGVLobbyCell lobbyCell1 = LGVLobbyCell.create(m_list);
		  lobbyCell1.setTitle("Nardi");
	      lobbyCell1.m_parent = this;
        m_list.addLast(lobbyCell1); 
        LGVLobbyCell lobbyCell2 = LGVLobbyCell.create(m_list);
		  lobbyCell2.setTitle("kljjlk");
	      lobbyCell2.m_parent = this;
        m_list.addLast(lobbyCell2); 
        LGVLobbyCell cell3 = LGVLobbyCell.create(m_list);
		  cell3.setTitle("po[[kl");
	      cell3.m_parent = this;
        m_list.addLast(cell3); 
		// Animation and paging are switched on only after all items are in place.
		m_list.animationOn();
		m_list.pagingOn();
    }

    public void onChatTouch()  {
        m_navigator.sceneLoadWithAnimForw("LGSChat");
    }

    /// <summary>
    /// Each quick-game handler loads LGSQuick with a room whose path is also listed in gameList and
    /// used as a cell name in onCreate.
    /// </summary>
    public void onNardidTouch() {
        m_navigator.sceneLoadWithAnimForw("LGSQuick", new LGMRoom("nardid.1"));
    }
    public void onDurakPodkidnoyTouch() {
        m_navigator.sceneLoadWithAnimForw("LGSQuick", new LGMRoom("durak2_podkidnoy.1"));
    }
    public void onDurakDozavalaTouch() {
        m_navigator.sceneLoadWithAnimForw("LGSQuick", new LGMRoom("durak2_dozavala.1"));
    }
    public void onDurakTeamsTouch() {
        m_navigator.sceneLoadWithAnimForw("LGSQuick", new LGMRoom("durak2_teams.1"));
    }
    public void onDurakTeamsPTouch() {
        m_navigator.sceneLoadWithAnimForw("LGSQuick", new LGMRoom("durak2_teams_p.1"));
    }
    public void onDurakPerevodnoyTouch() {
        m_navigator.sceneLoadWithAnimForw("LGSQuick", new LGMRoom("durak2_perevodnoy.1"));
    }

    public void onUserFindTouch() {
        m_navigator.sceneLoadWithAnimForw("LGSUserFind");
    }
    
    public void onContactsTouch() {
        m_navigator.sceneLoadWithAnimForw("LGSContacts");
    }

    public void onBankTouch() {
        m_navigator.sceneLoadWithAnimForw("LGSBank");
    }
    
    /// <summary>
    /// A single back press asks for confirmation through the exit modal; its title and button
    /// captions come from localizable keys with English text alongside each key.
    /// </summary>
    public override void onHardBackButtonPress()  {
        LGVExitGame modal = LGApplication.app().modalmanager().modalShow("LGVModalExit", true) as LGVExitGame;
        modal.setTitleCaption(localizable("quick.ModalExitTitle", "Exit game?"));
        modal.setButtonNoCaption(localizable("quick.ModalExitNo", "No"));
        modal.setButtonYesCaption(localizable("quick.ModalExitYes", "Yes"));
    }

    public override void onDoubleHardBackButtonPress()
    {
        // A double back press skips the modal and quits the application at once.
        Application.Quit();
    }

    protected void gameList()
    {
        // Sends semicolon-separated point paths as the point.path attribute, and the reply is
        // routed to onGameList. Paths with no matching cell, such as the durak ones in the big
        // layout, are skipped later by updateInfo.
        string gl = "chat.1;nardid.1;durak2_dozavala.1;durak2_podkidnoy.1;durak2_teams.1;durak2_perevodnoy.1;durak2_teams_p.1";
        LGData data = LGData.lgData("data");
        data.nodeAdd("point");
        data.attrAdd("point.path", gl);
        LGApplication.app().session().sendServer("/lobby/point_info", data, this, onGameList);
    }

    /// <summary>
    /// Handles server pushes subscribed under /lobby/lobby_update. Unlike onGameList, it reads
    /// handle_set.point.info from the command, not point.info from the message. On an error it
    /// returns without hiding the wait modal.
    /// </summary>
    public void onGameListUpdate(LGEvent e) {
        LGSessionRequest req = (LGSessionRequest)(e.m_data);
        if (req.isError())
        {
            return;
        }
        string ul = req.cmd().attrStr("handle_set.point.info");
        string[] rooms = ul.Split(';');
        LGApplication.app().modalmanager().modalWaitHide(false); //close any visible "wait" modal dialog
        updateInfo(rooms);
    }

    /// <summary>
    /// Handles the reply to the gameList request. Example: "chat.1:12;nardid.1:3" splits into two
    /// entries and sets the counts 12 and 3 on the cells with those names.
    /// </summary>
    public void onGameList(object o) {
        LGEvent e = (LGEvent)o;
        LGSessionRequest req = (LGSessionRequest)(e.m_data);
        if (req.isError())
        {
            return;
        }
        string ul = req.msg().attrStr("point.info");
        string[] rooms = ul.Split(';');
        LGApplication.app().modalmanager().modalWaitHide(false); //close any visible "wait" modal dialog
        updateInfo(rooms);
    }

    /// <summary>
    /// The event argument is not read, which lets afterEnter call this with null to refresh the
    /// contact counter. The count is the size of the contact list's m_usersContact collection.
    /// </summary>
    public void onContactEvent(LGEvent e)
    {
        LGVCategoryCollectionCell c = find<LGVCategoryCollectionCell>("contact.1");
        if (c != null)
        {
            c.setCount(LGApplication.app().contact().m_usersContact.Count.ToString());
        }
    }

    /// <summary>
    /// Each entry must contain a colon: the text before the first colon picks the cell by object
    /// name, and the rest becomes its count as a string. Names without a cell are ignored.
    /// </summary>
    protected void updateInfo(string[] rooms)
    {
        foreach (string i in rooms)
        {
            LGVCategoryCollectionCell c = find<LGVCategoryCollectionCell>(i.Substring(0, i.IndexOf(':')));
            if (c != null)
            {
                c.setCount(i.Substring(i.IndexOf(':') + 1));
            }
        }
    }

    protected override void onSleepTry()
    {
        // Dropping all subscriptions here means onWake must register every handler again, which it
        // does.
        eventUnsignAll();

    }

    protected override void onWakeTry()
    {
        // The wait modal stays up until onWake hides it or a game-list reply arrives.
        LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
    }

    protected override void onWake()
    {
        LGApplication.app().modalmanager().modalWaitHide(true);
        logMsg("LGSQUICK ON WAKE TRUE!!!!!!!!");
        // Resubscribes the same events as onEnter plus afterEnter, then asks for fresh counts,
        // since no pushes were handled while unsubscribed.
        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch, onEventNavbarBankTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventHeaderTouch, onEventNavbarHeaderTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch, onEventNavbarNotificationMailTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventOptionsTouch, onEventNavbarOptionsTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch, onEventProfileTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch, onEventHelpTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch, onEventBankTouch);
        eventSign("/lobby/lobby_update", onGameListUpdate);
        eventSign(LGApplication.app().contact().eventName(), onContactEvent);
        gameList();
    }

    protected LGVCategoryCollectionCell createCategoryCollectionCell(UIWidget parent)
    {
        LGVCategoryCollectionCell c = LGVCategoryCollectionCell.categoryTCollectionCell(parent);        
        UIWidget w = c.GetComponent<UIWidget>();
        // The full-size cell is made 20 units narrower than the body; for example, a 720-wide body
        // gives a 700-wide cell.
        w.width = m_body.width - 20;
        return c;
    }

    protected LGVCategoryCollectionCell createCategoryCollectionMiniCell(UIWidget parent)
    {
        // The mini cell keeps its own size, and the grid layout copies its width and height onto
        // the container.
        return LGVCategoryCollectionCell.categoryCollectionCell(parent);
    }

    protected override void onCreate() {
        
        // Fixed to true, so the five-row layout is built; the else branch holds a nine-cell 3x3
        // grid.
        bool bigSize = true;

        LGApplication.log("<color=green>Create " + GetType().ToString() + "</color>");       

        loadNavbar("LGVNavbar", true);
        LGVNavBarLobby nb = (LGVNavBarLobby)m_navbar;
        nb.caption = localizable("lobby.titleLobby", "Main menu");
        nb.backButtonVisible = false;
        nb.bankButtonVisible = true;
        nb.headerButtonVisible = false;
        nb.notificationButtonVisible = true;
        nb.optionButtonVisible = false;
        
        loadToolbar("LGVToolbar", false);

        // Anchors are refreshed before layout so the body's width and height read below reflect
        // them.
        m_body.ResetAndUpdateAnchors();

        if (bigSize)
        {

            // Each category cell sits inside a plain container widget. The container takes the
            // cell's height and gets an LGVObject, and it is the containers that are positioned.
            UIWidget cellChat = NGUITools.AddWidget< UIWidget>(m_body.gameObject);
            UIWidget cellBalance = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cellNardid = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cellUser = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cellContact = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            LGVCategoryCollectionCell cChat = createCategoryCollectionCell(cellChat);
            LGVCategoryCollectionCell cBalance = createCategoryCollectionCell(cellBalance);
            LGVCategoryCollectionCell cNardid = createCategoryCollectionCell(cellNardid);
            LGVCategoryCollectionCell cUser = createCategoryCollectionCell(cellUser);
            LGVCategoryCollectionCell cContact = createCategoryCollectionCell(cellContact);

            cellChat.height = cChat.GetComponent<UIWidget>().height;
            cellBalance.height = cBalance.GetComponent<UIWidget>().height;
            cellNardid.height = cNardid.GetComponent<UIWidget>().height;
            cellUser.height = cUser.GetComponent<UIWidget>().height;
            cellContact.height = cContact.GetComponent<UIWidget>().height;

            cellChat.gameObject.AddComponent<LGVObject>();
            cellBalance.gameObject.AddComponent<LGVObject>();
            cellNardid.gameObject.AddComponent<LGVObject>();
            cellUser.gameObject.AddComponent<LGVObject>();
            cellContact.gameObject.AddComponent<LGVObject>();

            // Vertical spacing for five rows: dd splits the leftover height into eight gaps with
            // integer division, and dh is one row step. Example: a body of 900 and cells of 100
            // give dd = (900 - 500) / 8 = 50 and dh = 150, so rows sit at y 300, 150, 0, -150 and
            // -300.
            int dd = (m_body.height - (cellChat.height * 5)) / 8;
            int dh = dd + cellChat.height;

            // From top to bottom the order is Balance, Long backgammon, Chat, Contacts and Find
            // User, with Chat at the centre.
            cellChat.transform.localPosition = new Vector3(0, 0, 0);
            cellBalance.transform.localPosition = new Vector3(0, dh * 2, 0);
            cellNardid.transform.localPosition = new Vector3(0, dh, 0);
            cellUser.transform.localPosition = new Vector3(0, (-dh * 2), 0);
            cellContact.transform.localPosition = new Vector3(0, (-dh), 0);

            // Only cells with a counter start at "0"; the other two hide their info icon instead.
            cChat.setCount("0");
            cBalance.displayIconInfo(false);
            cNardid.setCount("0");
            cUser.displayIconInfo(false);
            cContact.setCount("0");

            // These object names are what updateInfo and onContactEvent search for; among the
            // cells built here, only these three carry such names.
            cChat.gameObject.name = "chat.1";
            cNardid.gameObject.name = "nardid.1";
            cContact.gameObject.name = "contact.1";

            cChat.setName(localizable("lobby.Chat", "Chat"));
            cBalance.setName(localizable("lobby.Balance", "Balance Top Up"));
            cNardid.setName(localizable("games.nardid", "Long backgammon"));
            cUser.setName(localizable("lobby.UserFind", "Find User"));
            cContact.setName(localizable("lobby.Contacts", "Contacts"));

            cChat.setSprite("ui_icon_category_5");
            cBalance.setSprite("ui_icon_category_2");
            cNardid.setSprite("ui_icon_category_16");
            cUser.setSprite("ui_icon_category_3");
            cContact.setSprite("ui_icon_category_4");

            cChat.setDelegate(onChatTouch);
            cBalance.setDelegate(onBankTouch);
            cNardid.setDelegate(onNardidTouch);
            cUser.setDelegate(onUserFindTouch);
            cContact.setDelegate(onContactsTouch);
        }
        else
        {
            UIWidget cell0 = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cell1 = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cell2 = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cell3 = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cell4 = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cell5 = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cell6 = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cell7 = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            UIWidget cell8 = NGUITools.AddWidget<UIWidget>(m_body.gameObject);
            LGVCategoryCollectionCell cc0 = createCategoryCollectionMiniCell(cell0);
            LGVCategoryCollectionCell cc1 = createCategoryCollectionMiniCell(cell1);
            LGVCategoryCollectionCell cc2 = createCategoryCollectionMiniCell(cell2);
            LGVCategoryCollectionCell cc3 = createCategoryCollectionMiniCell(cell3);
            LGVCategoryCollectionCell cc4 = createCategoryCollectionMiniCell(cell4);
            LGVCategoryCollectionCell cc5 = createCategoryCollectionMiniCell(cell5);
            LGVCategoryCollectionCell cc6 = createCategoryCollectionMiniCell(cell6);
            LGVCategoryCollectionCell cc7 = createCategoryCollectionMiniCell(cell7);
            LGVCategoryCollectionCell cc8 = createCategoryCollectionMiniCell(cell8);

            cell0.height = cc0.GetComponent<UIWidget>().height;
            cell1.height = cc1.GetComponent<UIWidget>().height;
            cell2.height = cc2.GetComponent<UIWidget>().height;
            cell3.height = cc3.GetComponent<UIWidget>().height;
            cell4.height = cc4.GetComponent<UIWidget>().height;
            cell5.height = cc5.GetComponent<UIWidget>().height;
            cell6.height = cc6.GetComponent<UIWidget>().height;
            cell7.height = cc7.GetComponent<UIWidget>().height;
            cell8.height = cc8.GetComponent<UIWidget>().height;

            cell0.width = cc0.GetComponent<UIWidget>().width;
            cell1.width = cc1.GetComponent<UIWidget>().width;
            cell2.width = cc2.GetComponent<UIWidget>().width;
            cell3.width = cc3.GetComponent<UIWidget>().width;
            cell4.width = cc4.GetComponent<UIWidget>().width;
            cell5.width = cc5.GetComponent<UIWidget>().width;
            cell6.width = cc6.GetComponent<UIWidget>().width;
            cell7.width = cc7.GetComponent<UIWidget>().width;
            cell8.width = cc8.GetComponent<UIWidget>().width;

            cell0.gameObject.AddComponent<LGVObject>();
            cell1.gameObject.AddComponent<LGVObject>();
            cell2.gameObject.AddComponent<LGVObject>();
            cell3.gameObject.AddComponent<LGVObject>();
            cell4.gameObject.AddComponent<LGVObject>();
            cell5.gameObject.AddComponent<LGVObject>();
            cell6.gameObject.AddComponent<LGVObject>();
            cell7.gameObject.AddComponent<LGVObject>();
            cell8.gameObject.AddComponent<LGVObject>();

            // Grid spacing on both axes uses the same scheme, with three cells and six gaps.
            // Example: a body 600 wide with cells 150 wide gives yd = (600 - 450) / 6 = 25 and yh
            // = 175, so columns sit at x -175, 0 and 175.
            int dd = (m_body.height - (cell0.height * 3)) / 6;
            int dh = dd + cell0.height;

            int yd = (m_body.width - (cell0.width * 3)) / 6;
            int yh = yd + cell0.width;

            cell0.transform.localPosition = new Vector3(-yh, (dh), 0);
            cell1.transform.localPosition = new Vector3(0, (dh), 0);
            cell2.transform.localPosition = new Vector3(yh, (dh), 0);
            cell3.transform.localPosition = new Vector3(-yh, 0, 0);
            cell4.transform.localPosition = new Vector3(0, 0, 0);
            cell5.transform.localPosition = new Vector3(yh, 0, 0);
            cell6.transform.localPosition = new Vector3(-yh, (-dh), 0);
            cell7.transform.localPosition = new Vector3(0, (-dh), 0);
            cell8.transform.localPosition = new Vector3(yh, (-dh), 0);

            cc0.displayIconInfo(false);
            cc1.displayIconInfo(false);
            cc2.setCount("0");
            cc3.setCount("0");
            cc4.setCount("0");
            cc5.setCount("0");
            cc6.setCount("0");
            cc7.setCount("0");
            cc8.setCount("0");

            // cc0 and cc1 are left unnamed, in line with their showing no counter.
            cc2.gameObject.name = "contact.1";
            cc3.gameObject.name = "chat.1";
            cc4.gameObject.name = "durak2_podkidnoy.1";
            cc5.gameObject.name = "durak2_teams.1";
            cc6.gameObject.name = "durak2_dozavala.1";
            cc7.gameObject.name = "durak2_perevodnoy.1";
            cc8.gameObject.name = "durak2_teams_p.1";

            cc0.setName(localizable("lobby.Balance", "Balance Top Up"));
            cc1.setName(localizable("lobby.UserFind", "Find User"));
            cc2.setName(localizable("lobby.Contacts", "Contacts"));
            cc3.setName(localizable("lobby.Chat", "Chat"));
            cc4.setName(localizable("games.durak2_podkidnoy", "Durak Throw-In"));
            cc5.setName(localizable("games.durak2_teams", "Durak Throw-In 2х2"));
            cc6.setName(localizable("games.durak2_dozavala", "Durak Pile-Up"));
            cc7.setName(localizable("games.durak2_perevodnoy", "Durak Passing"));
            cc8.setName(localizable("games.durak2_teams_p", "Durak Passing 2х2"));

            cc0.setSprite("ui_icon_category_2");
            cc1.setSprite("ui_icon_category_3");
            cc2.setSprite("ui_icon_category_4");
            cc3.setSprite("ui_icon_category_5");
            cc4.setSprite("ui_icon_category_27");
            cc5.setSprite("ui_icon_category_28");
            cc6.setSprite("ui_icon_category_25");
            cc7.setSprite("ui_icon_category_26");
            cc8.setSprite("ui_icon_category_29");

            cc0.setDelegate(onBankTouch);
            cc1.setDelegate(onUserFindTouch);
            cc2.setDelegate(onContactsTouch);
            cc3.setDelegate(onChatTouch);
            cc4.setDelegate(onDurakPodkidnoyTouch);
            cc5.setDelegate(onDurakTeamsTouch);
            cc6.setDelegate(onDurakDozavalaTouch);
            cc7.setDelegate(onDurakPerevodnoyTouch);
            cc8.setDelegate(onDurakTeamsPTouch);
        }
        // Makes the first counter request; afterEnter repeats it only after the scene has been
        // left and entered again.
        gameList();
        m_body.GetComponent<LGVObject>().setSubviewHeight(m_body.depth);
    }

    protected override void onEnter() {
        LGApplication.log("<color=green>Enter " + GetType().ToString() + "</color>");

        // Only UI events are subscribed here; server and contact events wait for afterEnter.
        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch, onEventNavbarBankTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventHeaderTouch, onEventNavbarHeaderTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch, onEventNavbarNotificationMailTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventOptionsTouch, onEventNavbarOptionsTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch, onEventProfileTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch, onEventHelpTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch, onEventBankTouch);
    }

    protected override void afterEnter() {
        eventSign("/lobby/lobby_update", onGameListUpdate);
        eventSign(LGApplication.app().contact().eventName(), onContactEvent);
        // Counters pushed while another scene was on top were missed: ask again on a return (onCreate asks first).
        if (m_left) gameList();
        // Called directly so the contact count is filled in on entry without waiting for a contact
        // event.
        onContactEvent(null);
    }

    protected override void onLeave() {
        LGApplication.log("<color=green>Leave " + GetType().ToString() + "</color>");
        // Unsubscribes from everything, including the server push and contact events added in
        // afterEnter.
        eventUnsignAll();
        m_needEnter = true;
        // Read by afterEnter on the next entry to request counts again.
        m_left = true;
    }

    protected override void onDestroy() {
        LGApplication.log("<color=green>Destroy " + GetType().ToString() + "</color>");
    }
} 
