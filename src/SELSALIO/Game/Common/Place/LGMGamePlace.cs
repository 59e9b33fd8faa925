/*
 * Model for one seat at a game table, linking an LGMPlace record, the seated LGMGameUser, the
 * owning LGMGame and an optional LGVGamePlace view. Nearly every public event method first runs a
 * protected hook that subclasses override, then forwards the same call to the view when one is
 * attached, so model state is set before the view reacts. Several events rebuild the seat state in
 * the same way: occupied when a user is seated, otherwise joinable when the game allows entry,
 * otherwise empty. The round events keep a place in the Miss state. A per-instance guid keys a
 * delayed clear, and destroy drops all of this object's event subscriptions.
 */
using System.Collections;

using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place
{
    public class LGMGamePlace : LGMGameObject
    {
        /// <summary>
        /// place light
        /// </summary>
        public enum LGMGamePlaceLight
        {
            LGMGamePlaceLightNone = 0,
            LGMGamePlaceLightWhite = 1,
            LGMGamePlaceLightRed = 2,
            LGMGamePlaceLightYellow = 3,
            LGMGamePlaceLightGreen = 4,
            LGMGamePlaceLightBlue = 5
        }

        /// <summary>
        /// place state
        /// </summary>
        public enum LGMGamePlaceState
        {
            LGMGamePlaceStateNone = 0,
            LGMGamePlaceStateLight = 1,         // place/user later
            LGMGamePlaceStateActive = 2,        // place/user active
            LGMGamePlaceStateShine = 3,         // place/user shine
            LGMGamePlaceStateEmpty = 4,         // empty place, can't join game
            LGMGamePlaceStateEmptyJoin = 5,     // empty place, can join game
            LGMGamePlaceStateOccupy = 6,        // user
            LGMGamePlaceStateOccupyVote = 7,    // user vote
            LGMGamePlaceStateMiss = 8,          // user miss
            LGMGamePlaceStateMissEmpty = 9
        }

        /// <summary>
        /// Unique per instance within the run, taken from g_placeGuid; it serves only to build the
        /// event key used by clear.
        /// </summary>
        private int m_guid;                     // guid

        public LGMPlace m_place;
        public LGMGameUser m_user;
        protected LGVGamePlace _m_view;         // place view

        public LGMGame m_game;
        public int m_scoreGame;                 // game score
        public int m_scoreRound;                // round score

        public LGMGamePlaceState m_state;       // place state
        public LGMGamePlaceLight m_light;       // place light

        /// <summary>
        /// Shared by every place. Each constructor pre-increments it, so the first place created
        /// gets guid 1, the next 2, and so on.
        /// </summary>
        public static int g_placeGuid = 0;

        #region construction
        public LGMGamePlace()
            : base()
        {
            m_guid = ++g_placeGuid;

            m_id = 0;
            m_place = null;
            // Assigning m_view goes through the property setter, so onSetView already runs from
            // the constructor.
            m_view = null;
            m_user = null;

            m_game = null;
            m_state = LGMGamePlaceState.LGMGamePlaceStateNone;
            m_light = LGMGamePlaceLight.LGMGamePlaceLightNone;
            m_scoreGame = 0;
            m_scoreRound = 0;
        }

        public LGMGamePlace(int id, LGMPlace place, LGMUser user)
            : base()
        {
            m_guid = ++g_placeGuid;

            // id applies only when positive, and a non-null place then overrides it with its own
            // id: id 5 with a place whose m_id is 7 leaves m_id at 7.
            if (id > 0)
            {
                m_id = id;
            }
            if (place != null)
            {
                setPlace(place);
            }
            m_view = null;
            if (user != null)
            {
                // The seat gets its own LGMGameUser built from the user's id rather than the
                // passed object, and that wrapper is linked back to this place.
                setUser(new LGMGameUser(user.m_id));
                m_user.m_place = this;
            }

            m_game = null;
            m_state = LGMGamePlaceState.LGMGamePlaceStateNone;
            m_light = LGMGamePlaceLight.LGMGamePlaceLightNone;
            m_scoreGame = 0;
            m_scoreRound = 0;
        }
        #endregion

        #region properties

        public int gameId()
        {
            // Requires m_game, which is null after construction and again after destroy.
            return m_game.gameId();
        }

        public void setPlace(LGMPlace place)
        {
            m_place = place;
            if (m_place != null)
            {
                m_id = m_place.m_id;
            }
        }

        public void setUser(LGMGameUser user)
        {
            m_user = user;
        }

        public LGVGamePlace m_view
        {
            get
            {
                return _m_view;
            }

            set
            {
                // Setting a view also points the view's m_model at this place, so model and view
                // stay paired. Null detaches without touching the old view.
                if (value != null && value.m_model != this)
                {
                    value.m_model = this;
                }

                _m_view = value;
                onSetView();
            }
        }

        protected virtual void onSetView()
        {
        }

        /// <summary>
        /// setState and setLight only change the field and refresh the view; they run no hooks.
        /// </summary>
        public void setState(LGMGamePlaceState state)
        {
            m_state = state;

            if (m_view != null)
            {
                m_view.update();
            }
        }

        public void setLight(LGMGamePlaceLight light)
        {
            m_light = light;

            if (m_view != null)
            {
                m_view.update();
            }
        }
        #endregion

        #region overrides
        public void create()
        {
            // The seated user is created first, then the state is chosen and the hook runs, and
            // the view is created last so it sees the final state.
            if (m_user != null)
            {
                m_user.create();
            }

            if (m_user != null)
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
            }
            else if (canEnter())
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
            }
            else
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;
            }

            onCreate();

            if (m_view != null)
            {
                m_view.create();
            }
        }

        protected override bool onCreate()
        {
            return true;
        }

        public void destroy()
        {
            // The hook runs first, while user and view are still attached. LGMGameUser.destroy
            // also clears this place's user through its back link.
            onDestroy();

            if (m_user != null)
            {
                m_user.destroy();
                setUser(null);
            }

            if (m_view != null)
            {
                m_view.destroy();
            }

            // Removes every event subscription this place registered, including the signing made
            // for a delayed clear.
            LGApplication.app().manager().eventUnsignAll(this);

            // Clearing m_view goes through the setter and fires onSetView with null.
            m_view = null;
            m_game = null;
        }

        protected override void onDestroy()
        {
        }

        public void clear()
        {
            // The key embeds the guid, e.g. LGMGamePlace3::clear:delay for guid 3, so each place
            // cancels only its own pending clear.
            string key = "LGMGamePlace" + m_guid + "::clear:delay";

            // Cancelling first means an immediate clear also discards any delayed clear still
            // pending, so onClear does not run a second time later.
            eventUnsign(key, onClearSchedule);
            eventUnschedule(key);

            onClear();
        }

        public void clear(float delay)
        {
            string key = "LGMGamePlace" + m_guid + "::clear:delay";

            // Any earlier pending clear is replaced: clear(2) followed by clear(5) leaves only the
            // second one scheduled.
            eventUnsign(key, onClearSchedule);
            eventUnschedule(key);

            eventSign(key, onClearSchedule);
            // The delay is multiplied by 1000 and truncated, so 1.5 becomes 1500 and 0.0004
            // becomes 0; this place is passed as the last argument.
            eventSchedule(key, 1L, 1L, (long)(delay * 1000), this);
        }

        protected virtual void onClearSchedule(LGEvent e)
        {
            // Going through clear() unsigns and unschedules the key before onClear runs.
            clear();
        }

        protected virtual void onClear()
        {
        }

        public void enterAsCreator()
        {
            onEnterAsCreator();

            if (m_view != null)
            {
                m_view.enterAsCreator();
            }
        }

        protected virtual void onEnterAsCreator()
        {
        }

        public void leaveAsCreator()
        {
            onLeaveAsCreator();

            if (m_view != null)
            {
                m_view.leaveAsCreator();
            }
        }

        protected virtual void onLeaveAsCreator()
        {
        }

        public void enterAsWaiter()
        {
            onEnterAsWaiter();

            if (m_view != null)
            {
                m_view.enterAsWaiter();
            }
        }

        protected virtual void onEnterAsWaiter()
        {
        }

        public void leaveAsWaiter()
        {
            onLeaveAsWaiter();

            if (m_view != null)
            {
                m_view.leaveAsWaiter();
            }
        }

        protected virtual void onLeaveAsWaiter()
        {
        }

        public void enterAsPlayer()
        {
            onEnterAsPlayer();

            if (m_view != null)
            {
                m_view.enterAsPlayer();
            }
        }

        protected virtual void onEnterAsPlayer()
        {
        }

        public void leaveAsPlayer()
        {
            onLeaveAsPlayer();

            if (m_view != null)
            {
                m_view.leaveAsPlayer();
            }
        }

        protected virtual void onLeaveAsPlayer()
        {
        }

        public void enterAsWatcher()
        {
            onEnterAsWatcher();

            if (m_view != null)
            {
                m_view.enterAsWatcher();
            }
        }

        protected virtual void onEnterAsWatcher()
        {
        }

        public void leaveAsWatcher()
        {
            onLeaveAsWatcher();

            if (m_view != null)
            {
                m_view.leaveAsWatcher();
            }
        }

        protected virtual void onLeaveAsWatcher()
        {
        }

        public void playerEnter(LGMGameUser user)
        {
            // user must not be null. The place takes it and sets its back link before the hook
            // sees it.
            setUser(user);
            user.m_place = this;

            m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
            onPlayerEnter(user);

            if (m_view != null)
            {
                m_view.playerEnter();
            }
        }

        protected virtual void onPlayerEnter(LGMGameUser user)
        {
        }

        public void playerLeave(LGMGameUser user)
        {
            // The seated m_user is destroyed, not the argument, which only reaches the hook.
            // m_user must therefore be set.
            m_user.destroy();
            setUser(null);

            // With the user gone, canEnter can now be true, so the freed seat becomes joinable
            // when the game allows entry. The light returns to white either way.
            if (canEnter())
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
            }
            else
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;
            }
            m_light = LGMGamePlaceLight.LGMGamePlaceLightWhite;
            onPlayerLeave(user);

            if (m_view != null)
            {
                m_view.playerLeave();
            }
        }

        protected virtual void onPlayerLeave(LGMGameUser user)
        {
        }

        public void gameBeginOffer()
        {
            // Every place enters the vote state here, including a Miss place, whereas
            // roundBeginOffer keeps Miss.
            m_state = LGMGamePlaceState.LGMGamePlaceStateOccupyVote;
            onGameBeginOffer();

            if (m_view != null)
            {
                m_view.gameBeginOffer();
            }
        }

        protected virtual void onGameBeginOffer()
        {
        }

        public void gameBeginVote(bool vote)
        {
            // Only a yes vote changes state and light, to Shine and green; a no vote leaves the
            // vote state as it was.
            if (vote)
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateShine;
                m_light = LGMGamePlaceLight.LGMGamePlaceLightGreen;
            }
            onGameBeginVote(vote);

            if (m_view != null)
            {
                m_view.gameBeginVote(vote);
            }
        }

        protected virtual void onGameBeginVote(bool vote)
        {
        }

        public void gameBegin(bool begin)
        {
            // Rebuilds the seat state the way create does. The light goes white whether begin is
            // true or false.
            if (m_user != null)
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
            }
            else if (canEnter())
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
            }
            else
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;
            }
            m_light = LGMGamePlaceLight.LGMGamePlaceLightWhite;
            onGameBegin(begin);

            if (m_view != null)
            {
                m_view.gameBegin(begin);
            }
        }

        protected virtual void onGameBegin(bool begin)
        {
        }

        public void gameEnd()
        {
            if (m_user != null)
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
            }
            else if (canEnter())
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
            }
            else
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;
            }

            // The view receives update with the new state before the hook runs, and gameEnd after
            // it.
            if (m_view != null)
            {
                m_view.update();
            }

            onGameEnd();

            if (m_view != null)
            {
                m_view.gameEnd();
            }
        }

        protected virtual void onGameEnd()
        {
        }

        public void roundBeginOffer()
        {
            // A Miss place stays in Miss through the offer, the vote and the round begin; any
            // other state becomes the vote state.
            if (m_state != LGMGamePlaceState.LGMGamePlaceStateMiss)
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateOccupyVote;
            }
            onRoundBeginOffer();

            if (m_view != null)
            {
                m_view.roundBeginOffer();
            }
        }

        protected virtual void onRoundBeginOffer()
        {
        }

        public void roundBeginVote(bool vote)
        {
            // On a Miss place even a yes vote leaves both state and light untouched.
            if (vote && m_state != LGMGamePlaceState.LGMGamePlaceStateMiss)
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateShine;
                m_light = LGMGamePlaceLight.LGMGamePlaceLightGreen;
            }
            onRoundBeginVote(vote);

            if (m_view != null)
            {
                m_view.roundBeginVote(vote);
            }
        }

        protected virtual void onRoundBeginVote(bool vote)
        {
        }

        public void roundBegin(bool begin)
        {
            if (m_state != LGMGamePlaceState.LGMGamePlaceStateMiss)
            {
                m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
            }
            onRoundBegin(begin);

            if (m_view != null)
            {
                m_view.roundBegin(begin);
            }
        }

        protected virtual void onRoundBegin(bool begin)
        {
        }

        public void roundEnd()
        {
            // This and the surrender, draw and turn methods below change no state here: subclasses
            // act in the hooks, and the view is told afterwards.
            onRoundEnd();

            if (m_view != null)
            {
                m_view.roundEnd();
            }
        }

        protected virtual void onRoundEnd()
        {
        }

        public void surrenderOffer()
        {
            onSurrenderOffer();

            if (m_view != null)
            {
                m_view.surrenderOffer();
            }
        }

        protected virtual void onSurrenderOffer()
        {
        }

        public void surrenderVote(bool vote)
        {
            onSurrenderVote(vote);

            if (m_view != null)
            {
                m_view.surrenderVote(vote);
            }
        }

        protected virtual void onSurrenderVote(bool vote)
        {
        }

        public void surrender(bool surrender)
        {
            onSurrender(surrender);

            if (m_view != null)
            {
                m_view.surrender(surrender);
            }
        }

        protected virtual void onSurrender(bool surrender)
        {
        }

        public void drawOffer()
        {
            onDrawOffer();

            if (m_view != null)
            {
                m_view.drawOffer();
            }
        }

        protected virtual void onDrawOffer()
        {
        }

        public void drawVote(bool vote)
        {
            onDrawVote(vote);

            if (m_view != null)
            {
                m_view.drawVote(vote);
            }
        }

        protected virtual void onDrawVote(bool vote)
        {
        }

        public void draw(bool draw)
        {
            onDraw(draw);

            if (m_view != null)
            {
                m_view.draw(draw);
            }
        }

        protected virtual void onDraw(bool draw)
        {
        }

        public void turnOffer()
        {
            onTurnOffer();

            if (m_view != null)
            {
                m_view.turnOffer();
            }
        }

        protected virtual void onTurnOffer()
        {
        }

        /// <summary>
        /// turnOffer and turnMake each have an overload that passes a place through to the hook and
        /// the view unchanged.
        /// </summary>
        public void turnOffer(LGMGamePlace place)
        {
            onTurnOffer(place);

            if (m_view != null)
            {
                m_view.turnOffer(place);
            }
        }

        protected virtual void onTurnOffer(LGMGamePlace place)
        {
        }

        public void turnOffers(ArrayList places)
        {
            onTurnOffers(places);

            if (m_view != null)
            {
                m_view.turnOffers(places);
            }
        }

        protected virtual void onTurnOffers(ArrayList places)
        {
        }

        public void turnMake(bool make)
        {
            onTurnMake(make);

            if (m_view != null)
            {
                m_view.turnMake(make);
            }
        }

        protected virtual void onTurnMake(bool make)
        {
        }

        public void turnMake(bool make, LGMGamePlace place)
        {
            onTurnMake(make, place);

            if (m_view != null)
            {
                m_view.turnMake(make, place);
            }
        }

        protected virtual void onTurnMake(bool make, LGMGamePlace place)
        {
        }
        #endregion

        #region actions
        public bool isOccupy()
        {
            // Needs both a place record and a seated user, so a user on a place without m_place
            // does not count as occupied.
            return (m_place != null && m_user != null);
        }

        public bool isMyPlace()
        {
            // Returns false without a place record instead of reading through null.
            return (m_place != null) ? m_place.isMyPlace() : false;
        }

        public bool isTurn()
        {
            // Only the Active state counts as a turn, and timerUpdate sets it while
            // m_place.m_running is true.
            return (m_state == LGMGamePlaceState.LGMGamePlaceStateActive);
        }

        public void setScoreGame(int score)
        {
            m_scoreGame = score;

            if (m_view != null)
            {
                m_view.setScoreGame(score);
            }
        }

        public void setScoreRound(int score)
        {
            m_scoreRound = score;

            if (m_view != null)
            {
                m_view.setScoreRound(score);
            }
        }

        public int turnTime()
        {
            // The current times and the initial times come from different fields of the same place
            // record. All four getters need m_place to be set.
            return m_place.m_currentTurnTime;
        }

        public int gameTime()
        {
            return m_place.m_currentGameTime;
        }

        public int initialTurnTime()
        {
            return m_place.m_turnTime;
        }

        public int initialGameTime()
        {
            return m_place.m_gameTime;
        }

        public void timerUpdate()
        {
            // The hook runs after the state is set so it can choose the light, and the view
            // refreshes last so it shows both.
            m_state = m_place.m_running ? LGMGamePlaceState.LGMGamePlaceStateActive : LGMGamePlaceState.LGMGamePlaceStateLight;
            onTimerUpdate();

            if (m_view != null)
            {
                m_view.update();
            }
        }

        protected virtual void onTimerUpdate()
        {
            // Green while running, white otherwise. An override that skips base leaves the light
            // unchanged.
            if (m_place.m_running)
            {
                m_light = LGMGamePlaceLight.LGMGamePlaceLightGreen;
            }
            else
            {
                m_light = LGMGamePlaceLight.LGMGamePlaceLightWhite;
            }
        }

        public bool canEnter()
        {
            // Entry needs the game to allow it and the seat to be free; m_game must be set.
            return (m_game.canEnter() && m_user == null);
        }

        public void receive(LGData data)
        {
            onReceive(data);

            if (m_view != null)
            {
                m_view.receive(data);
            }
        }

        protected virtual void onReceive(LGData data)
        {
        }

        public void turnTimeIsUpForPlace()
        {
            onTurnTimeIsUpForPlace();

            if (m_view != null)
            {
                m_view.turnTimeIsUpForPlace();
            }
        }

        protected virtual void onTurnTimeIsUpForPlace()
        {
        }

        public void gameTimeIsUpForPlace()
        {
            onGameTimeIsUpForPlace();

            if (m_view != null)
            {
                m_view.gameTimeIsUpForPlace();
            }
        }

        protected virtual void onGameTimeIsUpForPlace()
        {
        }

        public void votingStarted(string subject)
        {
            // The voting methods pass the subject string through to the hook and the view without
            // checking it.
            onVotingStarted(subject);

            if (m_view != null)
            {
                m_view.votingStarted(subject);
            }
        }

        protected virtual void onVotingStarted(string subject)
        {
        }

        public void votingAccept(string subject)
        {
            onVotingAccept(subject);

            if (m_view != null)
            {
                m_view.votingAccept(subject);
            }
        }

        protected virtual void onVotingAccept(string subject)
        {
        }

        public void votingSuccessful(string subject)
        {
            onVotingSuccessful(subject);

            if (m_view != null)
            {
                m_view.votingSuccessful(subject);
            }
        }

        protected virtual void onVotingSuccessful(string subject)
        {
        }

        public void votingFailed(string subject)
        {
            onVotingFailed(subject);

            if (m_view != null)
            {
                m_view.votingFailed(subject);
            }
        }

        protected virtual void onVotingFailed(string subject)
        {
        }

        public void loadRecoverData(LGData data, bool immediate)
        {
            // The view gets the recovery data and the immediate flag after the hook has had its
            // turn with the model.
            onLoadRecoverData(data, immediate);

            if (m_view != null)
            {
                m_view.loadRecoverData(data, immediate);
            }
        }

        protected virtual void onLoadRecoverData(LGData data, bool immediate)
        {
        }
        #endregion
    }

    /// <summary>
    /// Adds no behaviour; both constructors pass straight to the base, so it differs from
    /// LGMGamePlace only by type, which callers can test.
    /// </summary>
    public class LGMGamePlaceMy : LGMGamePlace
    {
        #region construction
        public LGMGamePlaceMy()
            : base()
        {
        }

        public LGMGamePlaceMy(int id, LGMPlace place, LGMUser user)
            : base(id, place, user)
        {
        }
        #endregion
    }
}
