/*
 * Runs one game at one table as the glue between the session and an LGGameBase game. It builds the
 * game, subscribes to the table's pushes under "/name/room/table/", and sends an enter request.
 * Each answer that carries the user's role calls the old role's leave and then the new role's
 * enter on the game. Each push goes to the game's root* calls. Requests go out as /table/op with
 * the table's id, room and handle. A one-second schedule counts down the places' clocks. It also
 * holds at most one command chain's outstanding suggestion in m_chain.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Session;
using SELSALIO.Game.Common;

namespace SELSALIO.Game
{
    /// <summary>
    /// The root of a game at a table: it creates the game (LGGames.createGame), asks the server what the
    /// user is at the table (/table/enter), hands the table's pushes (/handle/room/table/event) to the
    /// game's root* calls, sends the game's requests (/table/op) and keeps the places' clocks.
    /// </summary>
    public class LGAdapterStandard : LGObject, ILGAdapter
    {
        /// <summary>
        /// Each name is subscribed under m_path, and onPush gets the name back by cutting m_path
        /// off the event's name. With handle "chess", room 3 and table 17, the event
        /// "/chess/3/17/turn_make" becomes "turn_make".
        /// </summary>
        static readonly string[] s_pushes = { "player_add", "player_del", "watcher_add", "watcher_del", "game_offer",
            "game_accept", "game_begin", "round_begin", "turn_offer", "turn_make", "round_end", "game_end", "chat",
            "receive", "voting_start", "voting_accept", "voting_decline", "voting_close", "voting_drop", "voting_custom",
            "recover_saved", "error" };

        /// <summary>
        /// Sent with this adapter as its data after each chat line is added to m_chat, so a
        /// listener can read the new line from there.
        /// </summary>
        public static string eventChat = "/event/game/chat";

        public string m_name;
        public List<string> m_chat = new List<string>();
        LGGameBase m_game;
        LGSGame m_window;
        LGMTable m_table;
        /// <summary>
        /// "creator", "player" or "watcher" once an enter answer has come, and empty before that or
        /// after leaving. onPush ignores every push except chat unless this is player or watcher.
        /// </summary>
        string m_role = string.Empty;
        string m_path;
        /// <summary>
        /// The command chain whose suggestion is waiting for the server's voting_custom answer, or
        /// null when none is.
        /// </summary>
        LGGameCommandChain m_chain;

        public LGAdapterStandard(string gameName)
        {
            m_name = gameName;
        }

        #region ILGAdapter
        public bool createGame(LGMTable table, LGSGame window)
        {
            m_table = table;
            m_window = window;
            make();
            return true;
        }

        /// <summary>
        /// The game gets its window before rootCreate runs. m_path must be built before listen,
        /// which subscribes under it. The role is cleared so the new game is not sent the leave of
        /// a role it never entered.
        /// </summary>
        void make()
        {
            m_game = LGGames.createGame(m_name);
            m_game.rootView(m_window);
            m_game.rootCreate(this);
            m_role = string.Empty;
            m_path = "/" + m_name + "/" + m_table.m_room + "/" + m_table.m_id + "/";
            listen();
        }

        // The table's pushes, the votes of the game's command chain and the clocks; then the user's role.
        void listen()
        {
            foreach (string push in s_pushes)
                eventSign(m_path + push, onPush);
            eventSign(LGGameCommandChain.eventVote, onChainVote);
            eventSign(LGGameCommandChain.eventClose, onChainClose);
            eventSign("/event/game/clock/" + m_uniqueId, onClock);
            // Only this adapter's onClock ticks, because the event's name carries m_uniqueId.
            eventSchedule("/event/game/clock/" + m_uniqueId, 0, 1000, 1000);
            // The answer goes to onEnter, which learns the user's role and enters the game with
            // it.
            gameRequest("enter", null, true);
        }

        // down: the user leaves (LGSGame tells the server); else the server dropped the user from the table.
        public void destroy(bool down)
        {
            // m_game is cleared before rootDestroy runs, so a second destroy returns here. Enter
            // answers, pushes and clock ticks that come later find no game and do nothing.
            if (m_game == null)
                return;
            LGGameBase game = m_game;
            m_game = null;
            m_role = string.Empty;
            eventUnsignAll();
            eventUnscheduleAll();
            game.rootDestroy(down);
            LGApplication.app().modalmanager().modalHide(typeof(LGVGameChat), true);
            if (!down)
                m_window.prevwindow();
        }

        public bool isCreated() { return m_game != null; }

        public void hardButtonPress()
        {
            // With no game there is nothing to handle the button, so the adapter goes back itself.
            if (m_game != null) m_game.rootHardButton();
            else m_window.prevwindow();
        }

        public void showGame() { if (m_game != null) m_game.rootShow(); }
        public void hideGame() { if (m_game != null) m_game.rootHide(); }

        // The table's pushes stop while the app sleeps; on waking the game is entered again (made again if it
        // was to be replaced) from /table/enter.
        public void sleepGame()
        {
            if (m_game == null)
                return;
            // The clock's schedule goes too, so no time counts down while asleep. m_game is kept
            // so wakeGame can tell whether to rebuild it.
            eventUnsignAll();
            eventUnscheduleAll();
            m_game.rootSleep();
        }

        public bool wakeGame()
        {
            if (m_game == null)
                return false;
            if (!m_game.m_replace)
            {
                // m_role is kept here, so the coming enter answer first calls the leave of the
                // role held before sleeping and then enters again.
                listen();
                return true;
            }
            // A replaced game is torn down without going back a window. make then builds and
            // enters a new game of the same name at the same table.
            m_game.rootDestroy(false);
            make();
            return true;
        }
        #endregion

        #region table
        public LGMPlace place(int pid)
        {
            // Null when the table has no place with that id.
            return m_table.m_places.Find(p => p.m_id == pid);
        }

        // A user the server names: the nick it gives (URL-encoded) is the user's until the user's own data comes.
        LGMUser user(LGData u)
        {
            LGMUser user = LGMUser.lgUser(u.attrInt("id"));
            // An existing nick is never overwritten, and the nick attribute is only read when it
            // is present.
            if (string.IsNullOrEmpty(user.m_nick) && u.isAttr("nick"))
                user.m_nick = LGCommon.urlDecode(u.attrStr("nick"));
            return user;
        }

        void onEnter(LGEvent e)
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            // The wait indicator is hidden even when the game is already gone, so it cannot stay
            // on screen.
            LGApplication.app().modalmanager().modalWaitHide(true);
            if (m_game == null)
                return;
            if (r.isError())
            {
                logMsg(r.path() + " refused: " + r.error());
                // A refused first enter leaves the table's window. For a creator, a refused
                // follow-up request (such as a convention) ends the creator's stage with the
                // error's id.
                if (r.path() == "/table/enter")
                    m_window.prevwindow();
                else if (m_role == "creator")
                {
                    LGMError error = new LGMError();
                    error.m_id = r.error();
                    m_game.rootCreatorLeave(error);
                }
                return;
            }
            LGData ok = r.msg();
            m_table.updateByData(ok.node("table"));
            // Users are registered before the game is entered, so their nicks are known to the
            // enter hooks.
            LGData users = ok.node("context.data.users");
            for (int i = 0; users != null && i < users.nodeCount(); i++)
                user(users.node(i));
            // Each successful answer runs leave first. A watcher who takes place 2 therefore gets
            // rootWatcherLeave(null) and then rootPlayerEnter with place 2.
            leave();
            m_role = ok.attrStr("role.value");
            if (m_role == "creator")
                m_game.rootCreatorEnter(m_table);
            else if (m_role == "player")
                m_game.rootPlayerEnter(null, m_table, place(ok.attrInt("role.place")), ok);
            else
                m_game.rootWatcherEnter(null, m_table, ok);
        }

        void leave()
        {
            if (m_role == "creator") m_game.rootCreatorLeave(null);
            else if (m_role == "player") m_game.rootPlayerLeave(null);
            else if (m_role == "watcher") m_game.rootWatcherLeave(null);
            m_role = string.Empty;
        }

        void onPush(LGEvent e)
        {
            LGData d = ((LGSessionRequest)e.m_data).cmd();
            string push = e.m_name.Substring(m_path.Length);
            // Chat is handled before the game and role checks, so a creator, or an adapter whose
            // game is gone, still collects it.
            if (push == "chat")
            {
                m_chat.Add(user(d.node("user")).m_nick + ": " + LGCommon.urlDecode(d.attrStr("message.text")));
                eventSend(eventChat, this, 0);
                return;
            }
            if (m_game == null || (m_role != "player" && m_role != "watcher"))
                return;
            LGGameCentralizedBase central = m_game as LGGameCentralizedBase;
            LGGameDistributedBase distributed = m_game as LGGameDistributedBase;
            LGMPlace p = place(d.attrInt("place.id"));
            switch (push)
            {
                case "player_add":
                    // The user goes onto the place before rootPlayerAdd, which reads
                    // place.m_user.m_id.
                    p.m_user = user(d.node("user"));
                    m_game.rootPlayerAdd(null, p, null);
                    break;
                case "player_del":
                    // The game is told before m_user is cleared, so its hook still sees who sat
                    // there.
                    m_game.rootPlayerDel(null, p, null);
                    p.m_user = null;
                    break;
                case "watcher_add": m_game.rootWatcherAdd(user(d.node("user"))); break;
                case "watcher_del": m_game.rootWatcherDel(user(d.node("user"))); break;
                case "game_offer": m_game.rootGameOffer(null); break;
                case "game_accept": m_game.rootGameAccept(null, p); break;
                case "game_begin": m_game.rootGameBegin(null, d); break;
                case "game_end":
                    // Stopping every clock first means onClock cannot report a time-up for a game
                    // that has ended.
                    foreach (LGMPlace q in m_table.m_places) gameStopTimerForPlace(q);
                    m_game.rootGameEnd(d);
                    break;
                case "error":
                    LGMError error = new LGMError();
                    error.m_id = d.attrInt("error.code");
                    m_game.rootError(error);
                    break;
            }
            // Round and turn pushes reach only a centralized game, and distributed pushes only a
            // distributed one. Pushes that neither the switch nor the matching branch names are
            // dropped.
            if (central != null)
            {
                if (push == "round_begin") central.rootRoundBegin(null, d);
                else if (push == "round_end") central.rootRoundEnd(null, d);
                else if (push == "turn_offer") central.rootTurnOffer(null, d, p);
                else if (push == "turn_make") central.rootTurnMake(null, d, p);
            }
            if (distributed != null)
                onDistributedPush(distributed, push, d, p);
        }

        // the message; <voting subject/> + data; <place id/>; <voting subject result/>; <recover sid/>
        void onDistributedPush(LGGameDistributedBase game, string push, LGData d, LGMPlace p)
        {
            if (push == "receive") game.rootReceive(null, d.node(0));
            else if (push == "recover_saved") game.rootSaveRecoverData(null, d.attrInt("recover.sid"));
            else if (push == "voting_drop") game.rootVotingDrop(null);
            else if (push == "voting_custom") onChainAnswer(d.attrStr("voting.subject"), d.attrInt("voting.result"));
            else if (push == "voting_accept") game.rootVotingAccept(null, p);
            else if (push == "voting_decline") game.rootVotingDecline(null, p);
            else if (push == "voting_close") game.rootVotingClose(d.attrInt("voting.result"));
            else if (push == "voting_start")
            {
                // The second child node is the vote's data, the one after its voting node.
                LGData data = d.node(1);
                string subject = d.attrStr("voting.subject");
                if (subject == "miss") game.rootVotingMiss(data);
                else if (subject == "player_drop") game.rootVotingPlayerDrop(data);
                else if (subject == "place_drop") game.rootVotingPlaceDrop(place(data.attrInt("id")));
                else if (subject == "draw") game.rootVotingDraw(data);
                else if (subject == "surrender") game.rootVotingSurrender(data);
                else if (subject == "game_end") game.rootVotingFinish(data);
                else if (subject == "round_end") game.rootVotingRoundEnd(data);
                else if (subject == "round_begin") game.rootVotingRoundBegin();
                else game.rootVotingCustom(data);
            }
        }

        // Every second the running clock of each place: its turn time, then its game's reserve.
        void onClock(LGEvent e)
        {
            if (m_game == null || m_game.m_model == null)
                return;
            foreach (LGMPlace p in m_table.m_places)
            {
                if (!p.m_running)
                    continue;
                // The turn time runs out first and only then the game's reserve. With turn 2 and
                // game 5 the ticks give turn 1, turn 0, then game 4 down to 0. At that point the
                // clock stops and the time-up is reported once. A place started with both at 0
                // times out on its first tick.
                if (p.m_currentTurnTime > 0) p.m_currentTurnTime--;
                else if (p.m_currentGameTime > 0) p.m_currentGameTime--;
                if (p.m_currentTurnTime == 0 && p.m_currentGameTime == 0)
                {
                    p.m_running = false;
                    if (m_game is LGGameCentralizedBase) ((LGGameCentralizedBase)m_game).rootTurnTimeIsUpForPlace(p);
                    else if (m_game is LGGameDistributedBase) ((LGGameDistributedBase)m_game).rootTurnTimeIsUpForPlace(p);
                }
                // Every running place's view is redrawn each tick, and a place whose clock just
                // stopped is redrawn too.
                foreach (SELSALIO.Game.Common.Place.LGMGamePlace gp in m_game.m_model.m_places)
                    if (gp.m_place == p && gp.m_view != null)
                        gp.m_view.update();
            }
        }

        void onChainVote(LGEvent e)
        {
            m_chain = (LGGameCommandChain)e.m_data;
            // The suggestion goes to the server with no data, because send skips null payloads.
            gameVotingCustom(null, m_chain.subject);
        }

        // The suggestion is withdrawn (the state moved on).
        void onChainClose(LGEvent e)
        {
            // The drop is sent only when the closing chain is the one still waiting.
            if (m_chain == e.m_data)
                send("voting_drop", onAnswer, node("voting", "subject", m_chain.subject));
            m_chain = null;
        }

        // result 1: the one responsible did not act, the chain does; else (done, or refused) it drops its reaction.
        void onChainAnswer(string subject, int result)
        {
            LGGameCommandChain chain = m_chain;
            if (chain == null || chain.subject != subject)
                return;
            // m_chain is cleared before the chain is called. If the chain raises a new vote while
            // it runs, that vote is not wiped out.
            m_chain = null;
            if (result == 1) chain.passed();
            else chain.closeVoting();
        }
        #endregion

        #region requests
        // /table/op with <table id room handle/> and the payload; enter: the answer is the table's enter.
        public void gameRequest(string op, LGData payload, bool enter)
        {
            // An enter answer wins over drop: a drop sent with enter set has its answer go to
            // onEnter, not to onDrop.
            send(op, enter ? onEnter : (op == "drop" ? onDrop : onAnswer), payload);
        }

        void send(string op, System.Action<LGEvent> answer, params LGData[] payload)
        {
            // Builds <data><table id room handle/>payload…</data> and posts it to "/table/" + op.
            // A null payload node is skipped.
            LGData d = new LGData("data");
            d.nodeAdd("table");
            d.attrAddInt("table.id", m_table.m_id);
            d.attrAddInt("table.room", m_table.m_room);
            d.attrAdd("table.handle", m_name);
            foreach (LGData p in payload)
                if (p != null)
                    d.nodeAdd(p);
            LGApplication.app().session().sendServer("/table/" + op, d, this, answer);
        }

        void onAnswer(LGEvent e)
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            if (r.isError())
                logMsg(r.path() + " refused: " + r.error());
        }

        // After leaving the seat the user is a watcher, or off the table.
        void onDrop(LGEvent e)
        {
            // A new enter learns what the user is now at the table. It is skipped when the game
            // was destroyed meanwhile.
            if (m_game != null && ((LGSessionRequest)e.m_data).isOk())
                gameRequest("enter", null, true);
        }

        // A request of a distributed game, whose answer goes to the game if it is still there.
        void request(string op, System.Action<LGGameDistributedBase, LGSessionRequest, LGMError> answer, params LGData[] payload)
        {
            send(op, (LGEvent e) =>
            {
                LGSessionRequest r = (LGSessionRequest)e.m_data;
                // On a refusal the error carries the server's error as its id. On success it stays
                // null.
                LGMError error = null;
                if (r.isError())
                {
                    error = new LGMError();
                    error.m_id = r.error();
                }
                // The game is checked when the answer comes, so an answer for a destroyed or
                // replaced game is dropped.
                if (m_game is LGGameDistributedBase)
                    answer((LGGameDistributedBase)m_game, r, error);
            }, payload);
        }

        static LGData node(string name, string attr, object value)
        {
            LGData d = new LGData(name);
            d.attrAdd(attr, value);
            return d;
        }

        /// <summary>
        /// The convention and place requests are answered as enters, so each success re-runs the
        /// role change in onEnter.
        /// </summary>
        public void gameApplyConvention(LGData convention) { gameRequest("convention", convention, true); }
        public void gamePlaceEnter(int pid) { gameRequest("place_enter", node("place", "id", pid), true); }
        public void gameTurnMake(LGData turn) { gameRequest("turn", turn, false); }
        /// <summary>
        /// The text is URL-encoded here, and onPush decodes chat text the same way.
        /// </summary>
        public void gameChat(string text) { gameRequest("chat", node("message", "text", text.urlEncode()), false); }
        #endregion

        #region distributed games
        /// <summary>
        /// Zero when there is no game.
        /// </summary>
        public int gameFee() { return m_game != null ? m_game.gameFee() : 0; }

        /// <summary>
        /// The data goes after a &lt;to user/&gt; node naming the single recipient.
        /// </summary>
        public void gameSend(LGData data, LGMUser user) { send("send", onAnswer, node("to", "user", user.m_id), data); }
        public void gameSendAll(LGData data) { send("send_all", onAnswer, data); }

        public void gameRandom(int size, int max)
        {
            LGData d = node("random", "size", size);
            d.attrAddInt("max", max);
            // Sends <random size max/>, and the game gets the random.data string of the answer.
            request("random", (g, r, e) => g.rootRandom(e, r.msg().attrStr("random.data")), d);
        }

        public void gameShuffle(int size)
        {
            request("shuffle", (g, r, e) => g.rootShuffle(e, r.msg().attrStr("shuffle.data")), node("shuffle", "size", size));
        }

        public void gameSaveRecoverData(LGData data)
        {
            request("recover_save", (g, r, e) => g.rootSaveRecoverData(e, r.msg().attrInt("recover.sid")), data);
        }

        public void gameLoadRecoverData()
        {
            request("recover_load", (g, r, e) => g.rootLoadRecoverData(e, r.msg()));
        }

        void voting(string subject, LGData data)
        {
            // The game gets a null error when the server approves the vote, and the refusal
            // otherwise.
            request("voting", (g, r, e) => g.rootVotingRequestApproved(e), node("voting", "subject", subject), data);
        }

        public void gameVotingMiss(LGData user) { voting("miss", user); }
        public void gameVotingPlayerDrop(LGData user) { voting("player_drop", user); }
        public void gameVotingPlaceDrop(LGMPlace place) { voting("place_drop", node("place", "id", place.m_id)); }
        public void gameVotingDraw(LGData result) { voting("draw", result); }
        public void gameVotingSurrender(LGData result) { voting("surrender", result); }
        public void gameVotingRoundEnd(LGData result) { voting("round_end", result); }
        public void gameVotingEnd(LGData result) { voting("game_end", result); }
        // The command chain's suggestion: its answer, and later a voting_custom push, go to the chain.
        public void gameVotingCustom(LGData data, string subject)
        {
            // Only a refusal is handled here: it ends the chain with result 0, so the chain closes
            // its vote. An accepted suggestion waits for the voting_custom push.
            send("voting_custom", (LGEvent e) =>
            {
                if (((LGSessionRequest)e.m_data).isError())
                    onChainAnswer(subject, 0);
            }, node("voting", "subject", subject), data);
        }
        public void gameVotingDrop() { send("voting_drop", onAnswer); }
        public void gameVotingAccept() { send("voting_accept", onAnswer); }
        public void gameVotingDecline() { send("voting_decline", onAnswer); }
        #endregion

        #region clocks
        public bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
        {
            // Sets both the full times and the running ones. gameStartTimerForPlace later resets
            // the turn from m_turnTime.
            place.m_turnTime = place.m_currentTurnTime = turnTime;
            place.m_gameTime = place.m_currentGameTime = gameTime;
            return true;
        }

        public bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
        {
            // Only the running times change, and the full turn time that a restart uses stays as
            // it was.
            place.m_currentTurnTime = turnTime;
            place.m_currentGameTime = gameTime;
            return true;
        }

        // A distributed game's clock that starts again starts a new turn (a centralized one has the server's times).
        public bool gameStartTimerForPlace(LGMPlace place)
        {
            // Only a stopped clock is reset. A distributed place with 30 turn seconds, stopped at
            // 12, starts again at 30. A centralized one keeps 12, and a running clock is never
            // reset.
            if (!place.m_running && m_game is LGGameDistributedBase) place.m_currentTurnTime = place.m_turnTime;
            place.m_running = true;
            return true;
        }
        public void gameStopTimerForPlace(LGMPlace place) { place.m_running = false; }
        public bool gameIsTimerRunningForPlace(LGMPlace place) { return place.m_running; }
        public int gameCurrentTurnTimeForPlace(LGMPlace place) { return place.m_currentTurnTime; }
        public int gameCurrentGameTimeForPlace(LGMPlace place) { return place.m_currentGameTime; }
        #endregion
    }
}
