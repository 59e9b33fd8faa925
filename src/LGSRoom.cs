/*
 * Shows one game room as a grid of table cells and keeps the room's server session in step with
 * the scene lifecycle. onEnter resolves the room model from the scene context and shows a wait
 * modal. It then either builds the collection, whose load callback ListLoaded sends the first
 * request, or rebuilds the cells and sends the request directly. onRoomEnter and onRoomInfo fill
 * m_room.m_tables, and update rebuilds every cell. After that, pushed room_update events change
 * single cells through addTable, delTable and updateTable. m_isInRoom gates those pushes, and
 * m_isInRoomYet keeps room_leave to at most one send per room_enter.
 */
using System.Reflection;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Session;
using SELSALIO.Views.UI;
using SELSALIO.Models;
using SELSALIO.Game;

public class LGSRoom : LGNavigatorScene
{
    LGVCollection m_list;
    LGMRoom m_room;
    /// <summary>
    /// True only between a successful enter or info reply and the next onEnter or onLeave;
    /// onRoomUpdate drops every push while it is false.
    /// </summary>
    bool m_isInRoom;
    /// <summary>
    /// Set as soon as room_enter is sent, before the reply arrives, so sendRoomLeave still leaves a
    /// room whose enter is in flight; cleared once room_leave has been sent.
    /// </summary>
    bool m_isInRoomYet;

    /// <summary>
    /// Picks the request: 1 sends room_enter, any other value sends room_info2. onCreate turns 0
    /// into 1, onEnter and ListLoaded set it back to 1, and onDestroy resets it to 0.
    /// </summary>
    int m_segueWithServerNotification;

    public LGSRoom() { }

    protected override void onCreate()
    {
        this.logMsg("<color=green>Create " + this.GetType().ToString() + "</color>");
        if (this.m_room == null)
        {
            this.m_room = new LGMRoom();
        }

        if (this.m_segueWithServerNotification == 0)
        {
            this.m_segueWithServerNotification = 1;
        }

        m_isInRoom = false;
        m_isInRoomYet = false;

        // The navbar must be loaded here, because the cast to LGVNavBarLobby below and the event
        // subscriptions in onEnter both use m_navbar.
        this.loadNavbar("LGVNavbar", true);
        LGVNavBarLobby navbar = (LGVNavBarLobby)this.m_navbar;
        navbar.caption = "Главное меню";
        navbar.backButtonVisible = true;
        navbar.bankButtonVisible = true;
        navbar.headerButtonVisible = false;
        navbar.notificationButtonVisible = true;
        navbar.optionButtonVisible = false;

        this.loadToolbar("LGVToolbar", false);
    }

    protected override void onDestroy()
    {
        this.logMsg("<color=green>Destroy " + this.GetType().ToString() + "</color>");
        // If onLeave has already left the room, m_isInRoomYet is false and this sends nothing.
        sendRoomLeave();
        m_room.clean();
        m_list = null;

        m_isInRoom = false;
        m_isInRoomYet = false;
        // Zeroing the flag lets the next onCreate set it back to 1.
        m_segueWithServerNotification = 0;
    }

    protected override void onEnter()
    {
        logMsg("<color=green>Enter " + GetType().ToString() + "</color>");

        setTitle("Комната");

        // The context is either a room model or a room path string; for a path, a fresh model is
        // built with only m_path set.
        m_room = m_context as LGMRoom;
        
        if (m_room == null) 
        {
            m_room = new LGMRoom();
            m_room.m_path = m_context as string;    
        }
        

        // For an unsupported game the method returns before the wait modal, any server request and
        // all event subscriptions, so the title stays "Комната".
        if (!LGGames.isSupportedGame(m_room.m_handle))
        {
            this.logMsg(MethodBase.GetCurrentMethod().Name + " Game is not supported!"); 
            return;
        }
        
        m_isInRoom = false;

        // Before a room_enter the old table models are cleared, so the reply fills an empty room.
        if (this.m_segueWithServerNotification == 1)
        {
            this.m_room.clean();
        }

        this.setTitle(m_room.m_name);

        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        if (m_list == null)
        {
            // Example: a pad with a long screen gets 2 + 1 + 1 = 4 columns, while a plain phone
            // keeps 2.
            int columnCount = 2;
            if (LGApplication.app().isPad())
                columnCount++;

            if (LGApplication.app().isLong())
                columnCount++;

            // On first entry only the collection is created, and ListLoaded sends the request once
            // it has loaded, so the reply handlers that rebuild m_list run after it exists.
            m_list = new LGVCollection(this, "Collection", this.ListLoaded, columnCount, LGVGrid.Arrangement.Horizontal);
        }

        else
        {
            if (m_segueWithServerNotification == 1)
            {
                // A returning scene rebuilds the cells from the model at once, before the server
                // answers.
                update(false);
            }

            if (m_segueWithServerNotification == 1)
            {
                this.sendRoomEnter();
            }
            else
            {
                this.sendRoomInfo();
            }
        }

        this.m_segueWithServerNotification = 1;

        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch, onEventNavbarBankTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventHeaderTouch, onEventNavbarHeaderTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch, onEventNavbarNotificationMailTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventOptionsTouch, onEventNavbarOptionsTouch);

        eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch, onEventHelpTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch, onEventProfileTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch, onEventBankTouch);
        // Room pushes are keyed by the room path; onLeave removes this subscription together with
        // the others through eventUnsignAll.
        LGApplication.app().manager().eventSign(this, m_room.m_path + "/room_update", onRoomUpdate);
    }

    protected override void onLeave()
    {
        logMsg("<color=green>Leave " + GetType().ToString() + "</color>");
        m_isInRoom = false;

        close();

        // room_leave goes out only when the flag is 1, the same case in which onEnter sends
        // room_enter.
        if (this.m_segueWithServerNotification == 1) 
        {
            sendRoomLeave();
        }

        LGApplication.app().manager().eventUnsignAll(this);
    }

    #region UI actions
    protected void setTitle(string title)
    {
        LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
        navbar.caption = title;
    }

    public void prevwindow()
    {
        if (m_navigator.noAnimPlaying)
            LGApplication.app().navigator().sceneBack();
    }
    public void onInfoTouch()
    {
        if (m_navigator.noAnimPlaying)
        {
            LGApplication.log("LGSRoom", "onInfoTouch");
            m_navigator.sceneLoadWithAnimForw("LGSHelp");
        }
    }

    /// <summary>
    /// Acts only when the event name matches the navbar's back event, then steps the navigator
    /// back.
    /// </summary>
    public override void onEventNavbarBackTouch(object o)
    {
        LGEvent e = (LGEvent)o;

        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
        {
            LGApplication.log("LGSRoom Event", e.m_sender.ToString() + e.m_name);
            LGApplication.app().navigator().sceneBack();
        }
    }

    public override void onEventProfileTouch(object o)
    {
        LGEvent e = (LGEvent)o;

        if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventProfileTouch)
        {
            m_navigator.sceneLoadWithAnimForw("LGSNotAvailable");

            LGApplication.log("LGSRoom Event", e.m_sender.ToString() + e.m_name);
        }
    }

    public override void onEventBankTouch(object o)
    {
        LGEvent e = (LGEvent)o;

        if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventBankTouch)
        {
            m_navigator.sceneLoadWithAnimForw("LGSBank");

            LGApplication.log("LGSRoom Event", e.m_sender.ToString() + e.m_name);
        }
    }

    #endregion

    #region helpers

    /// <summary>
    /// Load callback of the collection created in onEnter; it sends the first room request, then
    /// turns on animation and paging.
    /// </summary>
    protected void ListLoaded(LGEvent e) 
    {
        if (m_segueWithServerNotification == 1)
        {
            sendRoomEnter();
        }
        else
        {
            sendRoomInfo();
        }
        
        m_segueWithServerNotification = 1;
        m_list.animationOn();
        m_list.pagingOn();
        m_list.beginModify();
        m_list.endModify();
    }

    void tableList()
    {
    }

    #endregion

    #region server

    /// <summary>
    /// Asks to join the room with live updates on and with the server version LGGames gives for the
    /// room's game; the reply goes to onRoomEnter.
    /// </summary>
    void sendRoomEnter()
    {
        m_isInRoomYet = true;

        LGData msg = new LGData("data");
        msg.nodeAdd("room");
        msg.attrAddInt("room.id", m_room.m_id);
        msg.attrAdd("room.handle", m_room.m_handle);
        msg.attrAdd("room.update", "on");
        
        string version = LGGames.serverVersionForGameWithName(m_room.m_handle);
        msg.attrAdd("room.version", version);

        logMsg("<color=green><b>"+MethodBase.GetCurrentMethod().Name+"</b></color> " + msg.toPrettyString());
        LGApplication.app().session().sendServer("/lobby/room_enter", msg, this, onRoomEnter);
    }

    /// <summary>
    /// Asks for room data by id and handle only; the reply goes to onRoomInfo, which reads the
    /// tables under room.tables.
    /// </summary>
    void sendRoomInfo()
    {
        LGData msg = new LGData("data");
        msg.nodeAdd("room");
        msg.attrAddInt("room.id", m_room.m_id);
        msg.attrAdd("room.handle", m_room.m_handle);
        
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + msg.toPrettyString());
        LGApplication.app().session().sendServer("/lobby/room_info2", msg, this, onRoomInfo);
    }

    /// <summary>
    /// Does nothing unless a room_enter has been sent since the last leave. The request has no
    /// callback, and clearing m_isInRoomYet afterwards stops onLeave and onDestroy from both
    /// sending it.
    /// </summary>
    void sendRoomLeave()
    {
        if (m_isInRoomYet == false)
        {
            return;
        }

        LGData msg = new LGData("data");
        msg.nodeAdd("room");
        msg.attrAddInt("room.id", this.m_room.m_id);
        msg.attrAdd("room.handle", this.m_room.m_handle);
        msg.attrAdd("room.return", "1");

        this.logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + msg.toPrettyString());
        LGApplication.app().session().sendServer("/lobby/room_leave", msg, null, null);

        m_isInRoomYet = false;
    }

    /// <summary>
    /// On error the code is logged and m_isInRoom stays false, so later pushes are ignored. On
    /// success, the tables under the reply's tables node update the model and every cell is
    /// rebuilt.
    /// </summary>
    void onRoomEnter(object o)
    {
        LGEvent e = (LGEvent)o;
        LGApplication.app().modalmanager().modalWaitHide(true);

        LGSessionRequest response = (LGSessionRequest)e.m_data;
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + response.msg().toPrettyString());
        if (response.isError()) 
        {
            int error = response.msg().attrInt("error.code");
            logMsg("<color=red><b>"+MethodBase.GetCurrentMethod().Name+"</b></color> errorHasOccured - "+error);
            return;
        }

        LGData tables = response.msg().node("tables");
        m_room.updateTableModelsByData(tables);

        m_isInRoom = true;
        m_isInRoomYet = true;

        update(true);

        restore();
    }

    void onRoomInfo(object o)
    {
        LGEvent e = (LGEvent)o;
        // The list is rebuilt from the current model before the reply is checked, and rebuilt
        // again after the tables are applied.
        update(false);

        LGApplication.app().modalmanager().modalWaitHide(true);

        LGSessionRequest response = (LGSessionRequest)e.m_data;
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + response.msg().toPrettyString());
        if (response.isError())
        {
            logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> errorHasOccured - " + response.error());
            return;
        }

        LGData tables = response.msg().node("room.tables");
        m_room.updateTableModelsByData(tables);

        m_isInRoom = true;
        update(true);

        restore();
    }

    /// <summary>
    /// Applies one pushed command. The command is the first child of the request's cmd node, and
    /// its first child is the table. There are four cases: an unknown table being deleted returns
    /// at once; an unknown table being updated gets a new cell; a known table being deleted leaves
    /// both the model and the list; a known table being updated has its cell refreshed.
    /// </summary>
    void onRoomUpdate(object o)
    {
        LGEvent e = (LGEvent)o;

        if (m_isInRoom == false)
        {
            return;
        }

        LGSessionRequest response = (LGSessionRequest)e.m_data;
        LGData msg = response.cmd();
        msg = msg.node(0);
        string cmd = msg.name();

        // table_add, like any command but table_del, updates the table or adds it when new.
        LGData table = msg.node(0);
        int id = table.attrInt("id");
        LGMTable tab = m_room.m_tables[id]; // таблица в озу
        bool tabIsExist = tab != null; // существует ли таблица
        bool deleteTable = false; //удаление таблицы

        if (cmd == "table_del")
        {
            deleteTable = true;
        }

        if (tabIsExist == false && deleteTable == true)
        {
            // делать нечего - таблицы нет - а ее пытаются удалить
            return;
        }

        if (deleteTable == true)
        {
            // удаляем
            m_room.m_tables.Remove(id);
        }
        else 
        {
            //обновляем и если не было то создаем
            tab = m_room.updateTableModelByData(table);
        }

        if (tabIsExist == false)
        {
            addTable(tab);
        }
        else
        {
            if (deleteTable == true)
            {
                // tab still holds the model taken before Remove, so its id finds the matching
                // cell.
                delTable(tab);
            }
            else
            {
                updateTable(tab);
            }
        }
    }

    /// <summary>
    /// Deselects the tapped cell, then moves forward to LGSGame, passing the cell's table.
    /// </summary>
    public void open(LGVRoomTableCell cell)
    {
        m_list.deselectCell();
        m_navigator.sceneLoadWithAnimForw("LGSGame", cell.m_table);
    }

    /// <summary>
    /// Removes cells from the end until the collection is empty, then adds one cell per table in
    /// the order m_room.m_tables.Values yields them, all inside one beginModify/endModify pair.
    /// </summary>
    void update(bool force) 
    {
        m_list.beginModify();

        while (m_list.count() > 0)
        {
            m_list.removeLast();
        }

        foreach (LGMTable table in m_room.m_tables.Values)
        {
            LGVRoomTableCell cell = LGVRoomTableCell.create(m_list);
            cell.setTable(table);
            cell.m_parent = this;
            m_list.addLast(cell);
        }

        m_list.endModify();
    }

    void restore()
    {
    }
    
    void addTable(LGMTable table)
    {
        LGVRoomTableCell cell = LGVRoomTableCell.create(m_list);
        cell.setTable(table);
        cell.m_parent = this;
        m_list.addLast(cell);
    }

    /// <summary>
    /// Linear search by table id. Only the first matching cell is removed, and nothing happens when
    /// no cell matches.
    /// </summary>
    void delTable(LGMTable table)
    {
        for (int i = 0; i < m_list.count(); i++)
        {
            LGVRoomTableCell cell = m_list.cellAt(i) as LGVRoomTableCell;
            if (cell.m_table.m_id == table.m_id)
            {
                m_list.remove(i);
                break;
            }
        }
    }

    /// <summary>
    /// Same search as delTable; the matching cell takes the new model and redraws its labels.
    /// </summary>
    void updateTable(LGMTable table)
    {
        for (int i = 0; i < m_list.count(); i++)
        {
            LGVRoomTableCell cell = m_list.cellAt(i) as LGVRoomTableCell;
            if (cell.m_table.m_id == table.m_id)
            {
                cell.setTable(table);
                break;
            }
        }
    }

    void close()
    {

    }
    #endregion
}
