/*
 * Base for a game at one table, driven by LGAdapterStandard through its root* calls. rootCreate
 * sets the adapter and calls create, which has to provide m_model and m_view, and then links the
 * two to each other and to this game. On each enter, enter reads run flags, convention and context
 * from the table's enter data. The model then enters in the given role, the places' clocks are set
 * and the subclass's on* hook runs. Later pushes follow the same path of model call, then hook.
 * The game's own requests (game*) go out through root.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game
{
    /// <summary>
    /// A game at a table. The adapter (root) tells it the table's news through the root* entry points; it
    /// keeps model, view and convention joined, turns the news into model calls and its own on* hooks,
    /// and sends the player's requests (game*) through root.
    /// </summary>
    public abstract class LGGameBase : LGObject
    {
        public LGAdapterStandard root;
        public LGSGame window;
        public LGMGame m_model;
        public LGVGame m_view;
        public LGMGameConvention m_convention;
        public LGVGameConvention m_conventionView;
        public LGMTable m_table;
        public int m_myId;
        public int m_myPlace;
        /// <summary>
        /// The waiter enters with 0, and the creator counts as a seated player.
        /// </summary>
        public int m_joinType;      // 1 seated player, 2 watcher who may take a seat
        public bool m_waiter;
        public bool m_replace;      // set before the app sleeps: the game is rebuilt from the table when it wakes
        protected bool m_gameRun;
        /// <summary>
        /// Set together from the enter data. Game begin sets only m_gameRun, while leaving, game
        /// end and destroy clear both.
        /// </summary>
        protected bool m_roundRun;

        public string gameHandle() { return root.m_name; }
        public int roomId() { return m_table.m_room; }
        public int gameId() { return m_table.gameId(); }
        public int gameTable() { return m_table.m_id; }
        /// <summary>
        /// Before a convention is known, the bet is the table's and the fee is 0.
        /// </summary>
        public int gameBet() { return m_convention != null ? m_convention.m_bet : m_table.m_bet; }
        public int gameFee() { return m_convention != null ? m_convention.m_fee : 0; }
        public bool isGameRun() { return m_gameRun; }
        public bool isRoundRun() { return onIsRoundRun(); }
        /// <summary>
        /// wakeGame reads this flag to rebuild the game instead of re-entering it.
        /// </summary>
        public void startReplace() { m_replace = true; }

        #region root
        public void rootView(LGSGame w)
        {
            window = w;
        }

        public void rootCreate(LGAdapterStandard adapter)
        {
            root = adapter;
            // root is already set, so create can reach the adapter. create must set m_model and
            // m_view, which the next lines use.
            create();
            m_model.m_adapterHelper = this;
            m_model.m_view = m_view;
            m_view.m_model = m_model;
            m_view.m_adapterHelper = this;
        }

        public void rootSleep() {}
        public void rootIntention(int intention) {}
        public void rootTop(LGMError error, LGData top) {}

        // The game stops running first: what its model still queues is dropped, not sent.
        public void rootDestroy(bool down)
        {
            m_gameRun = m_roundRun = false;
            destroy();
        }

        public void rootShow()
        {
            if (m_view != null) m_view.unHide();
        }

        public void rootHide()
        {
            if (m_view != null) m_view.hide();
        }

        public void rootHardButton()
        {
            // The adapter calls this only while a game exists, so the game always leaves by going
            // back a window.
            window.prevwindow();
        }

        public void rootError(LGMError error)
        {
            // Logs 0 when there is no error.
            logMsg("game error " + (error != null ? error.m_id : 0));
        }

        public void rootCreatorEnter(LGMTable table)
        {
            m_table = table;
            m_joinType = 1;
            m_myId = LGMUser.lgMe().m_id;
            // The creator takes place 1 with no model enter, and its hook gets no data.
            m_myPlace = 1;
            onEnterAsCreator(null, table, null);
        }

        public void rootCreatorLeave(LGMError error)
        {
            onLeaveAsCreator(error);
        }

        // data is the table's enter: <table><convention/></table><role/><context><data><users/><game run/></data></context>
        // (a distributed game's recovery data comes in the context's data: <data id><RecoverData/>...</data>)
        LGMGameContext enter(LGMTable table, LGData data, int joinType, bool waiter)
        {
            m_table = table;
            m_joinType = joinType;
            m_waiter = waiter;
            m_myId = LGMUser.lgMe().m_id;
            LGData context = data.node("context");
            // Only a run value of 1 counts as running, and it marks both the game and the round as
            // running.
            m_gameRun = m_roundRun = context.attrInt("data.game.run") == 1;
            // The hook's convention, null by default, becomes the model's. onAnalyseTableData's
            // default reads m_convention, so a game that keeps that default must return a
            // convention here.
            m_convention = onConventionReceive(data.node("table.convention"));
            m_model.m_convention = m_convention;
            LGMGameContext c = onContextReceive(context);
            // A context whose hook filled no data is loaded from the table and the context node. A
            // filled one only gets the table attached.
            if (c.m_data == null) c.load(table, context);
            else c.m_table = table;
            return c;
        }

        public virtual void rootPlayerEnter(LGMError error, LGMTable table, LGMPlace place, LGData data)
        {
            LGMGameContext c = enter(table, data, 1, false);
            m_myPlace = place.m_id;
            // The model enters before the clocks are set and before the game's hook runs, so the
            // hook sees a filled model with set clocks.
            m_model.enterAsPlayer(c);
            onAnalyseTableData(data.node("context"));
            onEnterAsPlayer(error, table, data.node("context"));
        }

        public virtual void rootPlayerLeave(LGMError error)
        {
            // With an error, only the hook is told, and the model and run flags stay. The adapter
            // always passes null.
            if (error == null)
            {
                m_gameRun = m_roundRun = false;
                m_model.leaveAsPlayer();
            }
            onLeaveAsPlayer(error);
        }

        public void rootWatcherEnter(LGMError error, LGMTable table, LGData data)
        {
            LGMGameContext c = enter(table, data, 2, false);
            m_myPlace = 0;
            m_model.enterAsWatcher(c);
            onAnalyseTableData(data.node("context"));
            onEnterAsWatcher(error, table, data.node("context"));
        }

        public void rootWatcherLeave(LGMError error)
        {
            if (error == null)
            {
                m_gameRun = m_roundRun = false;
                m_model.leaveAsWatcher();
            }
            onLeaveAsWatcher(error);
        }

        public void rootWaiterEnter(LGMError error, LGMTable table, LGData data)
        {
            LGMGameContext c = enter(table, data, 0, true);
            m_myPlace = 0;
            m_model.enterAsWaiter(c);
            onAnalyseTableData(data.node("context"));
            onEnterAsWaiter(error, table, data.node("context"));
        }

        public void rootWaiterLeave(LGMError error)
        {
            if (error == null)
            {
                m_gameRun = m_roundRun = false;
                m_model.leaveAsWaiter();
            }
            onLeaveAsWaiter(error);
        }

        public void rootPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order)
        {
            LGMGamePlace p = m_model.placeById(place.m_id);
            // The model's user is built from the id of the user the adapter put on the place. The
            // order is passed on unchanged, null from pushes.
            m_model.playerEnter(new LGMGameUser(place.m_user.m_id), p);
            m_model.placeOrder(order);
            onPlayerEnter(error, place.m_user, place);
        }

        public void rootPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order)
        {
            LGMGamePlace p = m_model.placeById(place.m_id);
            // The leaving user is read before the model drops it, so the hook learns who left. An
            // empty place is not left, but the hook still runs, with a null user.
            LGMUser user = p.m_user != null ? p.m_user.m_user : null;
            if (p.m_user != null) m_model.playerLeave(p.m_user, p);
            m_model.placeOrder(order);
            onPlayerLeave(error, user, place);
        }

        public void rootPlayerAddToPlace(LGMPlace place, Dictionary<int, int> order)
        {
            rootPlayerAdd(null, place, order);
        }

        public void rootPlayerDelFromPlace(LGMPlace place, Dictionary<int, int> order)
        {
            rootPlayerDel(null, place, order);
        }

        public void rootWaiterAdd(LGMUser waiter)
        {
            // Waiters and watchers are passed to the model as new game users made from the id
            // alone.
            m_model.waiterEnter(new LGMGameUser(waiter.m_id));
            onWaiterEnter(null, waiter);
        }

        public void rootWaiterDel(LGMUser waiter)
        {
            m_model.waiterLeave(new LGMGameUser(waiter.m_id));
            onWaiterLeave(null, waiter);
        }

        public void rootWatcherAdd(LGMUser watcher)
        {
            m_model.watcherEnter(new LGMGameUser(watcher.m_id));
            onWatcherEnter(null, watcher);
        }

        public void rootWatcherDel(LGMUser watcher)
        {
            m_model.watcherLeave(new LGMGameUser(watcher.m_id));
            onWatcherLeave(null, watcher);
        }

        public virtual void rootGameOffer(LGMError error)
        {
            m_model.gameBeginOffer();
            onGameBeginOffer(error);
        }

        public void rootGameAccept(LGMError error, LGMPlace place)
        {
            // An accept push always counts as a yes vote for the place.
            m_model.gameBeginVote(m_model.placeById(place.m_id), true);
            onGameBeginVote(error, place, true);
        }

        public virtual void rootGameBegin(LGMError error, LGData data)
        {
            // Only the game is marked running here; the round keeps its flag.
            m_gameRun = true;
            m_model.gameBegin(true);
            onGameBegin(error, data);
        }

        // <result><user id result cash/>...</result>: cash is the change of the user's balance
        public void rootGameEnd(LGData data)
        {
            m_gameRun = m_roundRun = false;
            LGMGameResult result = new LGMGameResult();
            // A result with no result node is passed on with no entries. A child <user id="5"
            // result="win" cash="-10"/> adds user 5 with a cash change of -10 and result "win".
            LGData users = data.node("result");
            for (int i = 0; users != null && i < users.nodeCount(); i++)
            {
                LGData u = users.node(i);
                result.add(LGMUser.lgUser(u.attrInt("id")), u.attrInt("cash"), u.attrInt("rating"), u.attrInt("rating"), u.attrStr("result"));
            }
            m_model.gameEnd(result);
            onGameEnd(null, data);
        }
        #endregion

        #region requests
        public void gameApplyConvention(LGMGameConvention convention)
        {
            root.gameApplyConvention(convention.saveConvention());
        }

        public void gamePlayerEnterToPlace()
        {
            // Asks for place id 0 rather than a particular place.
            root.gamePlaceEnter(0);
        }

        public void gamePlayerEnterToPlace(int pid)
        {
            root.gamePlaceEnter(pid);
        }

        public void gameWatcherEnter() { root.gameRequest("watch", null, true); }
        public void gameAccept() { root.gameRequest("accept", null, false); }
        /// <summary>
        /// Answered as an enter, so the user's new role is applied when the answer comes.
        /// </summary>
        public void gameDrop() { root.gameRequest("drop", null, true); }
        /// <summary>
        /// Draw and surrender are proposed with an empty result node.
        /// </summary>
        public void gameVotingDraw() { root.gameVotingDraw(new LGData("result")); }
        public void gameVotingSurrender() { root.gameVotingSurrender(new LGData("result")); }
        public void gameVotingAccept() { root.gameVotingAccept(); }
        public void gameVotingDecline() { root.gameVotingDecline(); }
        #endregion

        #region hooks
        protected virtual bool onIsRoundRun() { return m_roundRun; }

        // The convention's times are the places' clocks.
        protected virtual void onAnalyseTableData(LGData data)
        {
            // Every place gets the convention's times as both full and current. A convention of 30
            // turn seconds and 600 game seconds sets each clock to 30 and 600.
            foreach (LGMGamePlace p in m_model.m_places)
                root.gameSetUpTurnTimerAndGameTimer(m_convention.m_timeTurn, m_convention.m_timeGame, p.m_place);
        }

        protected virtual LGMGameConvention onConventionReceive(LGData data) { return null; }
        protected virtual LGMGameContext onContextReceive(LGData data) { return new LGMGameContext(); }
        protected virtual void onEnterAsCreator(LGMError error, LGMTable table, LGData data) {}
        protected virtual void onLeaveAsCreator(LGMError error) {}
        protected virtual void onEnterAsWaiter(LGMError error, LGMTable table, LGData data) {}
        protected virtual void onLeaveAsWaiter(LGMError error) {}
        protected virtual void onEnterAsPlayer(LGMError error, LGMTable table, LGData data) {}
        protected virtual void onLeaveAsPlayer(LGMError error) {}
        protected virtual void onEnterAsWatcher(LGMError error, LGMTable table, LGData data) {}
        protected virtual void onLeaveAsWatcher(LGMError error) {}
        protected virtual void onWaiterEnter(LGMError error, LGMUser user) {}
        protected virtual void onWaiterLeave(LGMError error, LGMUser user) {}
        protected virtual void onPlayerEnter(LGMError error, LGMUser user, LGMPlace place) {}
        protected virtual void onPlayerLeave(LGMError error, LGMUser user, LGMPlace place) {}
        protected virtual void onWatcherEnter(LGMError error, LGMUser user) {}
        protected virtual void onWatcherLeave(LGMError error, LGMUser user) {}
        protected virtual void onGameBeginOffer(LGMError error) {}
        protected virtual void onGameBeginVote(LGMError error, LGMPlace place, bool vote) {}
        protected virtual void onGameBegin(LGMError error, LGData data) {}
        protected virtual void onGameEnd(LGMError error, LGData data) {}
        #endregion
    }
}
