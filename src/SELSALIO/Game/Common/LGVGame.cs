/*
 * Turns the game model's notifications into view updates. context builds one place view per model
 * place and links model and view both ways. Player changes refresh every place, while game, round
 * and turn news passes to protected hooks that game subclasses override; the base view ignores
 * offers, votes and draws. Modals made here are tracked until destroy hides them, and the touch
 * and button handlers are virtual defaults that subclasses replace.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common
{
    /// <summary>
    /// The view of a game (LGVDurak, LGVNardi). The model tells it the game's news; it makes a place view
    /// for every place of the model (prefab game/<game>/LGV<Game>Place or ...PlaceMy, named PlaceMy or
    /// Place<id>), keeps the game's modals and shows the game's result.
    /// </summary>
    public class LGVGame : LGVGameObject
    {
        /// <summary>
        /// Alignments handed out in turn to the other players' places; my place gets "My" instead.
        /// </summary>
        static readonly string[] s_aligns = { "DL", "DR", "DT", "DB" };

        public LGGameBase m_adapterHelper;
        public LGMGame m_model;
        public Dictionary<int, LGVGamePlace> m_places = new Dictionary<int, LGVGamePlace>();
        public bool m_doesShowToolbar = true;
        protected List<LGVGameModal> m_modals = new List<LGVGameModal>();
        /// <summary>
        /// Set by onStart; context calls onStart itself when the view has not started yet, so a
        /// context that arrives first still starts the view.
        /// </summary>
        protected bool m_started;
        protected bool m_needReorder;

        public override void onStart()
        {
            m_started = true;
        }

        #region places
        /// <summary>
        /// The prefab folder is the runtime type's name with its first three characters dropped and
        /// lowercased, so each game subclass needs its own place prefabs; my place uses the PlaceMy
        /// variant and is read as LGVGamePlaceMy.
        /// </summary>
        LGVGamePlace placeView(bool my)
        {
            string name = GetType().Name;
            string prefab = "game/" + name.Substring(3).ToLower() + "/" + name + (my ? "PlaceMy" : "Place");
            GameObject o = addSubview(Resources.Load(LGApplication.getPathToPrefab(prefab)));
            return my ? o.GetComponent<LGVGamePlaceMy>() : o.GetComponent<LGVGamePlace>();
        }

        public void context(LGMGameContext context)
        {
            if (!m_started)
                onStart();
            m_places.Clear();
            bool mine = m_model.placeMy() != null;
            // Alignment counter: with my place at the table it starts at 1, so the first other
            // place gets "DR", then "DT", "DB" and back to "DL"; without my place the first other
            // place gets "DL".
            int other = mine ? 1 : 0;
            foreach (LGMGamePlace p in m_model.m_places)
            {
                bool my = p.isMyPlace();
                LGVGamePlace v = placeView(my);
                v.name = my ? "PlaceMy" : "Place" + p.m_id;
                v.m_game = this;
                v.m_align = my ? "My" : s_aligns[other++ % s_aligns.Length];
                // The dictionary and the model's m_view both point at this view, so onAdd can
                // reach it through the user's place; a repeated id replaces the earlier entry.
                m_places[p.m_id] = v;
                p.m_view = v;
                v.create();
            }
        }

        /// <summary>
        /// Refreshes every place view.
        /// </summary>
        public void placeOrder(Dictionary<int, int> order)
        {
            updateView();
        }

        public void updateView()
        {
            foreach (LGVGamePlace v in m_places.Values)
                if (v != null)
                    v.update();
        }

        public void setNeedReorder()
        {
            m_needReorder = true;
        }

        public void onAdd(LGMGameUser user)
        {
            // Only a user already seated at a place that has a view is refreshed; anyone else is
            // ignored.
            if (user != null && user.m_place != null && user.m_place.m_view != null)
                user.m_place.m_view.update();
        }

        /// <summary>
        /// Scans only direct children and returns -1 when v is not one of them.
        /// </summary>
        public int indexOfSubview(LGVObject v)
        {
            for (int i = 0; i < transform.childCount; i++)
                if (transform.GetChild(i) == v.transform)
                    return i;
            return -1;
        }

        /// <summary>
        /// Reparents v under this view.
        /// </summary>
        public void insertSubview(LGVObject v, int index)
        {
            v.transform.parent = transform;
        }
        #endregion

        #region modals
        /// <summary>
        /// The modal is created and tracked but not shown; the caller shows it, as roundEnd does,
        /// and destroy later hides everything still in m_modals.
        /// </summary>
        public LGVGameModal modalCreate(string prefab, bool animated)
        {
            GameObject o = addSubview(Resources.Load(LGApplication.getPathToPrefab(prefab)));
            LGVGameModal modal = o.GetComponent<LGVGameModal>();
            modal.m_game = this;
            m_modals.Add(modal);
            modal.create();
            return modal;
        }

        // The players' results of a game: nick, result and the balance's change.
        void showResult(LGMGameResult result)
        {
            // Entries are joined with "; ", and each cash value is divided by 100 for display,
            // with a plus sign only when it is positive.
            string text = string.Empty;
            for (int i = 0; i < result.count(); i++)
                text += (i > 0 ? "; " : string.Empty) + result.user(i).m_nick + " " + result.result(i) + " " + (result.cash(i) > 0 ? "+" : string.Empty) + result.cash(i) / 100;
            find<UILabel>("Result").text = text;
        }

        // The in-game chat of the table.
        public void onChatTouch()
        {
            // Opens the chat through the application's modal manager and hands it the adapter's
            // root, whose chat lines and send call the chat uses.
            LGVGameChat chat = (LGVGameChat)LGApplication.app().modalmanager().modalShow("game/LGVGameChat", true);
            chat.show(m_adapterHelper.root);
        }
        #endregion

        #region model
        /// <summary>
        /// Public entry points forward to protected hooks, so subclasses override the hooks rather
        /// than these calls.
        /// </summary>
        public void enterAsCreator() { onEnterAsCreator(); }
        public void leaveAsCreator() { onLeaveAsCreator(); }
        public void enterAsWaiter() { onEnterAsWaiter(); }
        public void leaveAsWaiter() { onLeaveAsWaiter(); }
        public void enterAsPlayer() { onEnterAsPlayer(); }
        public void leaveAsPlayer() { onLeaveAsPlayer(); }
        public void enterAsWatcher() { onEnterAsWatcher(); }
        public void leaveAsWatcher() { onLeaveAsWatcher(); }

        /// <summary>
        /// The base view takes no action on waiters, watchers, offers, votes, surrender, draw or
        /// time-outs; of these notifications only player changes refresh the places.
        /// </summary>
        public void waiterEnter(LGMGameUser user) {}
        public void waiterLeave(LGMGameUser user) {}
        public void watcherEnter(LGMGameUser user) {}
        public void watcherLeave(LGMGameUser user) {}
        public void playerEnter(LGMGameUser user, LGMGamePlace place) { updateView(); }
        public void playerLeave(LGMGameUser user, LGMGamePlace place) { updateView(); }

        public void gameBeginOffer() {}
        public void gameBeginVote(LGMGamePlace place, bool vote) {}

        public void gameBegin(bool begin)
        {
            // The previous game's result text is cleared before the subclass hook runs.
            find<UILabel>("Result").text = string.Empty;
            onGameBegin(begin);
        }

        public void gameEnd(LGMGameResult result)
        {
            // The result text is set before the subclass hook, so it is already shown when the
            // hook runs.
            showResult(result);
            onGameEnd(result);
        }

        public void roundBeginOffer() {}
        public void roundBeginVote(LGMGamePlace place, bool vote) {}
        public void roundBegin(bool begin) { onRoundBegin(begin); }

        public void roundEnd(LGMGameRoundResult result)
        {
            // A subclass may supply a round-end modal; the base returns null, so by default
            // nothing is shown.
            onRoundEnd(result);
            LGVGameModal modal = modalRoundEnd(result);
            if (modal != null)
                modal.show();
        }

        public void surrenderOffer() {}
        public void surrenderVote(LGMGamePlace place, bool vote) {}
        public void surrender(bool surrender) {}
        public void drawOffer(bool offer) {}
        public void drawVote(LGMGamePlace place, bool vote) {}
        public void draw(bool draw) {}
        public void turnOffers(ArrayList places) {}
        public void turnOffer(LGMGamePlace place) { onTurnOffer(place); }
        public void turnMake(bool make) {}
        public void turnMake(bool make, LGMGamePlace place) { onTurnMake(make, place); }
        public void receive(LGData data) {}
        public void turnTimeIsUpForPlace(LGMGamePlace place) {}
        public void gameTimeIsUpForPlace(LGMGamePlace place) {}
        public void votingStarted(string subject) {}
        public void votingAccept(string subject, LGMGamePlace place) {}
        public void votingSuccessful(string subject) {}
        public void votingFailed(string subject) {}
        public void loadRecoverData(LGData data, bool immediate) { onLoadRecoverData(data, immediate); }

        // The game's parts go; the view itself stays for the next entry.
        public void destroy()
        {
            // The hook runs while modals and places are still tracked; then each modal is hidden,
            // which destroys the ones being shown, and both collections are emptied.
            onDestroy();
            foreach (LGVGameModal modal in m_modals)
                if (modal != null)
                    modal.hide();
            m_modals.Clear();
            m_places.Clear();
        }
        #endregion

        #region hooks
        protected virtual void onEnterAsCreator() {}
        protected virtual void onLeaveAsCreator() {}
        protected virtual void onEnterAsWaiter() {}
        protected virtual void onLeaveAsWaiter() {}
        protected virtual void onEnterAsPlayer() {}
        protected virtual void onLeaveAsPlayer() {}
        protected virtual void onEnterAsWatcher() {}
        protected virtual void onLeaveAsWatcher() {}
        protected virtual void onGameBegin(bool begin) {}
        protected virtual void onGameEnd(LGMGameResult result) {}
        protected virtual void onRoundBegin(bool begin) {}
        protected virtual void onRoundEnd(LGMGameRoundResult result) {}
        protected virtual void onTurnOffer(LGMGamePlace place) {}
        protected virtual void onTurnMake(bool make, LGMGamePlace place) {}
        protected virtual void onLoadRecoverData(LGData data, bool immediate) {}
        protected virtual LGVGameModal modalRoundEnd(LGMGameRoundResult result) { return null; }
        #endregion

        #region touches
        public virtual void touchesBegan(LGVActiveObject o, Vector2 touch) {}
        public virtual void touchesMoved(LGVActiveObject o, Vector2 touch) {}
        public virtual void touchesEnded(LGVActiveObject o, Vector2 touch) {}
        public virtual void touchesCancelled(LGVActiveObject o, Vector2 touch) {}

        /// <summary>
        /// Defaults for the card hands: a false from setAvailablePlacesForCard makes
        /// LGVCardHandActive.select wait for a target instead of playing the card at once, and
        /// onSwipe and onDrag return false.
        /// </summary>
        public virtual bool setAvailablePlacesForCard(int card) { return false; }
        public virtual void restoreField() {}
        public virtual bool onSwipe(LGVGameObject o, int direction) { return false; }
        public virtual bool onDrag(LGVGameObject card, int place, LGVGameObject dst) { return false; }

        // My place's buttons: white accepts the game's offer, empty (exit) leaves the table.
        public virtual void onButtonEmptyTouch(LGVGamePlaceMy place) { m_adapterHelper.window.prevwindow(); }
        public virtual void onButtonWhiteTouch(LGVGamePlaceMy place) { m_adapterHelper.gameAccept(); }
        /// <summary>
        /// No action unless a subclass overrides.
        /// </summary>
        public virtual void onButtonRedTouch(LGVGamePlaceMy place) {}
        public virtual void onButtonYellowTouch(LGVGamePlaceMy place) {}
        public virtual void onButtonGreenTouch(LGVGamePlaceMy place) {}
        #endregion
    }
}
