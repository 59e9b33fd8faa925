using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Session;
using SELSALIO.Models;

/// <summary>
/// A room's tables (the context, an LGMRoom), one LGVBigTable each in the grid "Tables". It enters the
/// room on the server with updates on, as LGSRoom does, follows its pushes and leaves it on exit.
/// </summary>
public class LGSQuick : LGNavigatorScene, ILGNavbarSegue
{
    LGMRoom m_room;
    UIGrid m_grid;
    Dictionary<int, LGVBigTable> m_views = new Dictionary<int, LGVBigTable>();
    /// <summary>
    /// Pushes are dropped until the room_enter reply; room_leave is sent once per room_enter.
    /// </summary>
    bool m_isInRoom;
    bool m_isInRoomYet;
    /// <summary>
    /// The scene open() pushes: set by the updateLocation* call a table view makes first.
    /// </summary>
    string m_location = "LGSGame";

    protected override void onCreate()
    {
        logMsg("<color=green>Create " + GetType().ToString() + "</color>");
        m_room = (LGMRoom)m_context;
        m_grid = find<UIGrid>("Tables");

        loadNavbar("LGVNavbar", true);
        LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
        navbar.caption = localizable("games." + m_room.m_handle, m_room.m_handle);
        navbar.backButtonVisible = true;
        navbar.bankButtonVisible = true;
        navbar.headerButtonVisible = false;
        navbar.notificationButtonVisible = true;
        navbar.optionButtonVisible = false;

        loadToolbar("LGVToolbar", false);
    }

    protected override void onEnter()
    {
        logMsg("<color=green>Enter " + GetType().ToString() + "</color>");
        m_isInRoom = false;
        m_room.clean();
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
        sendRoomEnter();

        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch, onEventNavbarBankTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch, onEventNavbarNotificationMailTouch);

        eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch, onEventHelpTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch, onEventProfileTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch, onEventBankTouch);
        eventSign(m_room.m_path + "/room_update", onRoomUpdate);
    }

    protected override void onLeave()
    {
        logMsg("<color=green>Leave " + GetType().ToString() + "</color>");
        m_isInRoom = false;
        sendRoomLeave();
        LGApplication.app().manager().eventUnsignAll(this);
    }

    #region UI actions

    /// <summary>
    /// The create entry: LGSGame creates a table of the room's game for an id of 0.
    /// </summary>
    public void onCreateTouch()
    {
        if (m_navigator.canDoBack())
        {
            LGMTable table = new LGMTable();
            table.m_handle = m_room.m_handle;
            table.m_room = m_room.m_id;
            m_navigator.sceneLoadWithAnimForw("LGSGame", table);
        }
    }

    public void onInfoTouch()
    {
        if (m_navigator.canDoBack())
            m_navigator.sceneLoadWithAnimForw("LGSHelp");
    }

    public void open(LGMTable table)
    {
        if (m_navigator.canDoBack())
            m_navigator.sceneLoadWithAnimForw(m_location, table);
    }

    public void updateLocationPlay() { m_location = "LGSGame"; }
    public void updateLocationPlayPass() { m_location = "LGSTablePassword"; }
    public void updateLocationWatch() { m_location = "LGSGame"; }
    public void updateLocationWatchPass() { m_location = "LGSTablePassword"; }

    #endregion

    #region server

    void sendRoomEnter()
    {
        m_isInRoomYet = true;

        LGData msg = new LGData("data");
        msg.nodeAdd("room");
        msg.attrAddInt("room.id", m_room.m_id);
        msg.attrAdd("room.handle", m_room.m_handle);
        msg.attrAdd("room.update", "on");

        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + msg.toPrettyString());
        LGApplication.app().session().sendServer("/lobby/room_enter", msg, this, onRoomEnter);
    }

    void sendRoomLeave()
    {
        if (m_isInRoomYet == false)
            return;

        LGData msg = new LGData("data");
        msg.nodeAdd("room");
        msg.attrAddInt("room.id", m_room.m_id);
        msg.attrAdd("room.handle", m_room.m_handle);
        msg.attrAdd("room.return", "1");

        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + msg.toPrettyString());
        LGApplication.app().session().sendServer("/lobby/room_leave", msg, null, null);
        m_isInRoomYet = false;
    }

    void onRoomEnter(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide(true);

        LGSessionRequest response = (LGSessionRequest)e.m_data;
        if (response.isError())
        {
            logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> errorHasOccured - " + response.error());
            return;
        }

        m_room.updateTableModelsByData(response.msg().node("tables"));
        m_isInRoom = true;

        foreach (LGVBigTable view in m_views.Values)
            NGUITools.Destroy(view.transform.parent.gameObject);
        m_views.Clear();
        foreach (LGMTable table in m_room.m_tables.Values)
            addTable(table);
    }

    /// <summary>
    /// The first child is the operation (table_add, table_update..., table_del), its first child the table.
    /// </summary>
    void onRoomUpdate(LGEvent e)
    {
        if (m_isInRoom == false)
            return;

        LGData msg = ((LGSessionRequest)e.m_data).cmd().node(0);
        LGData data = msg.node(0);
        int id = data.attrInt("id");

        if (msg.name() == "table_del")
        {
            m_room.m_tables.Remove(id);
            if (m_views.ContainsKey(id))
                m_views[id].table_type = LGVBigTable.tableType.Destroyed;
            return;
        }

        LGMTable table = m_room.updateTableModelByData(data);
        if (m_views.ContainsKey(id))
            StartCoroutine(show(m_views[id], table));
        else
            addTable(table);
    }

    #endregion

    #region views

    void addTable(LGMTable table)
    {
        UIWidget slot = NGUITools.AddWidget<UIWidget>(m_grid.gameObject);
        slot.width = m_body.width;
        slot.height = (int)m_grid.cellHeight;
        LGVBigTable view = LGVBigTable.table(slot, this);
        view.name = "Table" + table.m_id;
        view.table_type = LGVBigTable.tableType.Empty;
        m_views[table.m_id] = view;
        m_grid.Reposition();
        StartCoroutine(show(view, table));
    }

    /// <summary>
    /// A view finds its labels in its Start, a frame after it is made, so its table is set a frame later.
    /// </summary>
    IEnumerator show(LGVBigTable view, LGMTable table)
    {
        yield return null;
        if (view)
            view.setTableModel(table);
    }

    #endregion
}
