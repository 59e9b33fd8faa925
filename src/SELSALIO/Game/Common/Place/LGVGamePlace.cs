using System.Collections;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Place
{
    /// <summary>
    /// A place at the table: its user (LGVGameUser on the child "User", whose avatar opens the user's
    /// info), the user's name, the running clock ("Timer"), the score, the "Join" button of a free place
    /// the user may take, and on my place the white button that accepts the game's offer.
    /// </summary>
    public class LGVGamePlace : LGVGameObject
    {
        public LGMGamePlace m_model;
        public LGVGame m_game;
        public string m_align = string.Empty;
        protected LGVGameUser m_user;

        public void create()
        {
            Transform window = transform.Find("User");
            if (window != null)
            {
                m_user = window.GetComponent<LGVGameUser>();
                m_user.create(this, window.gameObject);
            }
            onCreate();
            update();
        }

        public void destroy()
        {
            onDestroy();
            if (m_user != null)
                m_user.destroy();
            m_model = null;
            NGUITools.Destroy(gameObject);
        }

        public void update()
        {
            if (m_model == null)
                return;
            bool my = m_model.isMyPlace();
            if (m_user != null && m_model.m_user != null)
                m_model.m_user.setView(m_user);
            find<UILabel>("Name").text = m_model.m_user != null ? m_model.m_user.m_user.m_nick : string.Empty;
            find<UILabel>("Timer").text = m_model.m_place != null && m_model.m_place.m_running ? LGCommon.timeFormatted(m_model.turnTime() > 0 ? m_model.turnTime() : m_model.gameTime()) : string.Empty;
            find<UILabel>("Score").text = m_model.m_scoreGame > 0 ? m_model.m_scoreGame.ToString() : string.Empty;
            UIButton join = find<UIButton>("ButtonJoin");
            if (join != null)
            {
                join.gameObject.SetActive(m_model.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmptyJoin);
                join.GetComponentInChildren<UILabel>().text = localizable("game.game_join", "Join");
            }
            UIButton start = my ? find<UIButton>("ButtonWhite") : null;
            if (start != null)
            {
                start.gameObject.SetActive(m_model.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupyVote);
                start.GetComponentInChildren<UILabel>().text = localizable("game.game_start", "Start");
            }
        }

        // A free place's button: the watcher takes this place.
        public void onJoinTouch()
        {
            if (m_game != null)
                m_game.m_adapterHelper.gamePlayerEnterToPlace(m_model.m_id);
        }

        public void setScoreGame(int score) { update(); }
        public void setScoreRound(int score) { update(); }

        public void enterAsCreator() { onEnterAsCreator(); }
        public void leaveAsCreator() { onLeaveAsCreator(); }
        public void enterAsWaiter() { onEnterAsWaiter(); update(); }
        public void leaveAsWaiter() { onLeaveAsWaiter(); }
        public void enterAsPlayer() { onEnterAsPlayer(); update(); }
        public void leaveAsPlayer() { onLeaveAsPlayer(); }
        public void enterAsWatcher() { onEnterAsWatcher(); update(); }
        public void leaveAsWatcher() { onLeaveAsWatcher(); }

        public void playerEnter() { update(); }
        public void playerLeave() { update(); }
        public void gameBeginOffer() { update(); }
        public void gameBeginVote(bool vote) { update(); }
        public void gameBegin(bool begin) { update(); }
        public void gameEnd() { onGameEnd(); update(); }
        public void roundBeginOffer() { update(); }
        public void roundBeginVote(bool vote) { update(); }
        public void roundBegin(bool begin) { update(); }
        public void roundEnd() { update(); }
        public void surrenderOffer() {}
        public void surrenderVote(bool vote) {}
        public void surrender(bool surrender) {}
        public void drawOffer() {}
        public void drawVote(bool vote) {}
        public void draw(bool draw) {}
        public void turnOffer() { update(); }
        public void turnOffer(LGMGamePlace place) { update(); }
        public void turnOffers(ArrayList places) { update(); }
        public void turnMake(bool make) { update(); }
        public void turnMake(bool make, LGMGamePlace place) { update(); }
        public void receive(LGData data) { onReceive(data); }
        public void turnTimeIsUpForPlace() { update(); }
        public void gameTimeIsUpForPlace() { update(); }
        public void votingStarted(string subject) {}
        public void votingAccept(string subject) {}
        public void votingSuccessful(string subject) {}
        public void votingFailed(string subject) {}
        public void loadRecoverData(LGData data, bool immediate) { onLoadRecoverData(data, immediate); }

        protected virtual void onEnterAsCreator() {}
        protected virtual void onLeaveAsCreator() {}
        protected virtual void onEnterAsWaiter() {}
        protected virtual void onLeaveAsWaiter() {}
        protected virtual void onEnterAsPlayer() {}
        protected virtual void onLeaveAsPlayer() {}
        protected virtual void onEnterAsWatcher() {}
        protected virtual void onLeaveAsWatcher() {}
        protected virtual void onGameEnd() {}
        protected virtual void onReceive(LGData data) {}
        protected virtual void onLoadRecoverData(LGData data, bool immediate) {}
    }
}
