/*
 * Connects a Nardi table's server messages to its model and views. onCreate builds the model and
 * loads the board view under the window's Content widget. onEnterAsCreator loads a convention
 * view, and onDestroy tears all three down. Round data fills the places and board. Turn offers and
 * turn results go from onTurnOffer and onTurnMake into turnOffer and turnMake, which set model
 * fields and board paths and queue LGCallback actions through addOfferToTheQueue or
 * addTurnToTheQueue. Most handlers cast m_model and m_view to LGMNardi and LGVNardi and index
 * places by position, so onCreate and a round begin must come before turn messages.
 */
using System.Collections.Generic;

using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Com;
using SELSALIO.App;
using SELSALIO.Models;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;

using SELSALIO.Game.Nardi.Board;
using SELSALIO.Game.Nardi.Dice;
using SELSALIO.Game.Nardi.Place;
using SELSALIO.Game.Nardi.Convention;
using SELSALIO.Game.Nardi.Data;

namespace SELSALIO.Game.Nardi
{
    /// <summary>
    /// Game adapter whose overrides are invoked by LGGameCentralizedBase; most notification
    /// handlers here are intentionally empty.
    /// </summary>
    public class LGANardi : LGGameCentralizedBase
    {
        public LGANardi()
        {
        }

        /// <summary>
        /// Creates the LGMNardi model, instantiates the LGVNardi prefab as a child of the window's
        /// Content widget and keeps the LGVGame found in its children as m_view. The parent lookup,
        /// active-object search and hierarchy string feed only the log line. It returns true on
        /// every path.
        /// </summary>
        protected sealed override bool onCreate()
        {
            m_model = new LGMNardi();
			UIWidget content = window.find<UIWidget>("Content");
			UnityEngine.Object lGVGameObject = Resources.Load(LGApplication.getPathToPrefab("game/nardi/LGVNardi"));
			GameObject lGVGameGameObject = NGUITools.AddChild(content.gameObject, lGVGameObject as GameObject);
			m_view = lGVGameGameObject.GetComponentInChildren<LGVGame>();
            
            LGVGame lGVGame = NGUITools.FindInParents<LGVGame>(content.gameObject);
			LGVGame[] lGVGameArray = NGUITools.FindActive<LGVGame>();
            string hierarchy = NGUITools.GetHierarchy(m_view.gameObject);
            logMsg("<color=#ffff00><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> " + GetType().ToString() + " " + hierarchy + " lGVGame = " + lGVGame + " lGVGameArray = " + lGVGameArray.Length);
            return true;
        }
        /// <summary>
        /// Tears down in order: model first, then the convention view (hidden, then destroyed),
        /// then the board view's GameObject and the view itself. Each field is nulled after
        /// release, so a second call does nothing. The hierarchy strings are logged between steps
        /// for tracing only.
        /// </summary>
        protected sealed override void onDestroy()
        {
			if (m_model != null)
			{
                m_model.destroy();
                m_model = null;
			}
            string hierarchy = string.Empty;
			if (m_conventionView != null)
			{
                hierarchy = NGUITools.GetHierarchy(m_conventionView.gameObject);
                logMsg("<color=#ffff00><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> " + GetType().ToString() + " " + hierarchy);
                m_conventionView.hide();
                hierarchy = NGUITools.GetHierarchy(m_conventionView.gameObject);
                logMsg("<color=#ffff00><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> " + GetType().ToString() + " " + hierarchy);
                m_conventionView.destroy();
                hierarchy = NGUITools.GetHierarchy(m_conventionView.gameObject);
                logMsg("<color=#ffff00><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> " + GetType().ToString() + " " + hierarchy);
                m_conventionView = null;
			}
			if (m_view != null)
			{
				hierarchy = NGUITools.GetHierarchy(m_view.gameObject);
				logMsg("<color=#ffff00><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> " + GetType().ToString() + " " + hierarchy);
				NGUITools.Destroy(m_view.gameObject);
				hierarchy = NGUITools.GetHierarchy(m_view.gameObject);
				logMsg("<color=#ffff00><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> " + GetType().ToString() + " " + hierarchy);
				m_view.destroy();
				m_view = null;
			}
        }
        /// <summary>
        /// Builds the convention view shown to the table creator inside the window's scroll view.
        /// gameId 7 selects the LGVNardidConvention prefab and any other id selects
        /// LGVNardikConvention.
        /// </summary>
        protected sealed override void onEnterAsCreator(LGMError error, LGMTable table, LGData data)
        {
		    UIScrollView content = window.find<UIScrollView>();
            UnityEngine.Object lGVGameCreateObject;
            if (gameId() == 7)
                lGVGameCreateObject = Resources.Load(LGApplication.getPathToPrefab("game/nardi/LGVNardidConvention"));
            else
                lGVGameCreateObject = Resources.Load(LGApplication.getPathToPrefab("game/nardi/LGVNardikConvention"));
			GameObject lGVGameCreateGameObject = NGUITools.AddChild(content.gameObject, lGVGameCreateObject as GameObject);
			m_conventionView = lGVGameCreateGameObject.GetComponentInChildren<LGVNardiConvention>();
            // The new content is stretched to the window body width. ResetPosition is then called
            // so the scroll view accounts for the added child.
            UIWidget w = lGVGameCreateGameObject.GetComponent<UIWidget>();
            w.width = window.m_body.width;
            content.ResetPosition();

            // These lookups and the hierarchy string are only used in the log message below.
            LGVNardiConvention lGVGameCreate = NGUITools.FindInParents<LGVNardiConvention>(content.gameObject);
			LGVNardiConvention[] lGVGameCreateArray = NGUITools.FindActive<LGVNardiConvention>();
            string hierarchy = NGUITools.GetHierarchy(m_conventionView.gameObject);
            logMsg("<color=#ffff00><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> " + GetType().ToString() + " " + hierarchy + " lGVConvention = " + lGVGameCreate + " lGVConventionArray = " + lGVGameCreateArray.Length);
            // The adapter is assigned before create() is called on the convention view.
            m_conventionView.m_adapter = this;
            m_conventionView.create();
        }
        /// <summary>
        /// A non-null error keeps the convention view alive and shows it again. Success hides,
        /// destroys and releases it, so a later onDestroy skips the convention branch.
        /// </summary>
        protected sealed override void onLeaveAsCreator(LGMError error)
        {
            if (error != null)
            {
                m_conventionView.show();
            }
            else
            {
                m_conventionView.hide();
                m_conventionView.destroy();
                m_conventionView = null;
            }            
        }
        /// <summary>
        /// Produces a fresh LGMNardiConvention bound to this adapter and filled from the received
        /// data before it is returned.
        /// </summary>
        protected sealed override LGMGameConvention onConventionReceive(LGData data)
        {
            LGMGameConvention convention = new LGMNardiConvention();
            convention.m_adapter = this;
            convention.loadConvention(data);
            return convention;
        }
        /// <summary>
        /// Wraps the context data in an LGMNardiContext with a null first argument.
        /// </summary>
        protected sealed override LGMGameContext onContextReceive(LGData data)
        {
            return new LGMNardiContext(null, data);
        }
        /// <summary>
        /// The waiter, player, watcher, game, vote, surrender and draw notifications from here on
        /// are accepted with no effect in this class.
        /// </summary>
        protected sealed override void onEnterAsWaiter(LGMError error, LGMTable table, LGData data)
        {
        }
        protected sealed override void onLeaveAsWaiter(LGMError error)
        {
        }
        protected sealed override void onEnterAsPlayer(LGMError error, LGMTable table, LGData data)
        {
        }
        protected sealed override void onLeaveAsPlayer(LGMError error)
        {
        }
        protected sealed override void onEnterAsWatcher(LGMError error, LGMTable table, LGData data)
        {
        }
        protected sealed override void onLeaveAsWatcher(LGMError error)
        {
        }
        protected sealed override void onWaiterEnter(LGMError error, LGMUser user)
        {
        }
        protected sealed override void onWaiterLeave(LGMError error, LGMUser user)
        {
        }
        protected sealed override void onPlayerEnter(LGMError error, LGMUser user, LGMPlace place)
        {
        }
        protected sealed override void onPlayerLeave(LGMError error, LGMUser user, LGMPlace place)
        {
        }
        protected sealed override void onWatcherEnter(LGMError error, LGMUser user)
        {
        }
        protected sealed override void onWatcherLeave(LGMError error, LGMUser user)
        {
        }
        protected sealed override void onGameBeginOffer(LGMError error)
        {
        }
        protected sealed override void onGameBeginVote(LGMError error, LGMPlace place, bool vote)
        {
        }
        protected sealed override void onGameBegin(LGMError error, LGData data)
        {
        }
        protected sealed override void onGameEnd(LGMError error, LGData data)
        {
        }
        protected sealed override void onRoundBeginOffer(LGMError error)
        {
        }
        protected sealed override void onRoundBeginVote(LGMError error, LGMPlace place, bool vote)
        {
        }
        /// <summary>
        /// Fills each place and the board from the round data and ignores the message when an error
        /// is reported.
        /// </summary>
        protected sealed override void onRoundBegin(LGMError error, LGData data)
        {
            if (error != null)
                return;
                
            // Each "user" child under "users" is matched to the model place with the same index.
            // For example, the second child updates placeAt(1).
            LGData users = data.node("users");
            // i counts every child node, including skipped non-"user" nodes, so the server's node
            // order must match the model's place order.
            for (int i = 0; i < users.nodeCount(); i++)
            {
                LGData user = users.node(i);
                if (!user.isName("user"))
                    continue;
                LGMGamePlace place = m_model.placeAt(i);
				// A user id mismatch is only logged; the data is still parsed into that place.
				if (place.m_user.m_id != user.attrInt("id"))
                    logMsg("<color=red><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> invalid place order in context");
                // The owning client's place parses as LGMNardiPlaceMy and every other place as
                // LGMNardiPlace.
                if (place.isMyPlace())
                {
                    var myPlace = place as LGMNardiPlaceMy;
                    myPlace.parseData(user);
                }
                else
                {
                    var opponentPlace = place as LGMNardiPlace;
                    opponentPlace.parseData(user);
                }
            }
            LGMNardi model = m_model as LGMNardi;
            // The board takes the colour of the client's own place. When there is none, as for a
            // watcher, it falls back to colour 1.
            LGMNardiPlaceMy myPlaceGlobal = model.placeMy() as LGMNardiPlaceMy;
            if (myPlaceGlobal != null)
                model.m_board.m_color = myPlaceGlobal.m_color;
            else
                model.m_board.m_color = 1;
            // Board layout is parsed only when the round data carries a "game.board" node.
            LGData gameBoard = data.node("game.board");
            if (gameBoard != null)
            {
                model.parseBoard(gameBoard);
            }
       
        }
        protected sealed override void onRoundEnd(LGMError error, LGData data)
        {
        }
        protected sealed override void onSurrenderOffer(LGMError error)
        {
        }
        protected sealed override void onSurrenderVote(LGMError error, LGMPlace place, bool vote)
        {
        }
        protected sealed override void onSurrender(LGMError error)
        {
        }
        protected sealed override void onDrawOffer(LGMError error)
        {
        }
        protected sealed override void onDrawVote(LGMError error, LGMPlace place, bool vote)
        {
        }
        protected sealed override void onDraw(LGMError error)
        {
        }
		/// <summary>
		/// Looks up the offered place by id and passes its "user" node to turnOffer. An id unknown
		/// to the model ends the call silently.
		/// </summary>
		protected sealed override void onTurnOffer(LGMError error, LGData data, LGMPlace place)
		{
            logMsg(System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + " " + data.toPrettyString());
			LGData userData = data.node("user");
            LGMGamePlace p = m_model.placeById(place.m_id);
			if (p == null)
                return;
            turnOffer(userData, p);
		}

        protected sealed override void onTurnOffers(LGMError error, LGData data, List<LGMPlace> places)
        {
        }
        protected sealed override void onTurnOfferCancel(LGMError error, LGMPlace place)
        {
        }
		protected sealed override void onTurnMake(LGMError error, LGData data)
		{
		}

        /// <summary>
        /// Applies a completed turn for the given place. Only "user" children that contain a "turn"
        /// node are considered.
        /// </summary>
        protected sealed override void onTurnMake(LGMError error, LGData data, LGMPlace place)
        {
            logMsg(System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + " " + data.toPrettyString());
            for (int i = 0; i < data.nodeCount(); i++)
            {
                LGData userData = data.node(i);
                if (!userData.isName("user"))
                    continue;
                if (!userData.isNode("turn"))
                    continue;
                // As in onRoundBegin, the place is chosen by the child's position. Only the entry
                // whose place id equals the notified place is applied.
                LGMGamePlace p = m_model.placeAt(i);
                if (p == null)
                    continue;
                if (p.m_id != place.m_id)
                    continue;
                // Unlike onRoundBegin, an id mismatch here logs and stops processing the whole
                // message.
                if (p.m_user.m_id != userData.attrInt("id"))
                {
                    logMsg("<color=red><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> invalid place order in turn!");
                    return;
                }
                turnMake(userData, p);
            }
        }
        /// <summary>
        /// Dispatches an offer on two things: whose place it is, and the first matching turn
        /// attribute (firstbrick, then upstake, brick, step, nostep). Except for firstbrick, each
        /// branch sets m_state and queues a callback instead of acting at once.
        /// </summary>
        private void turnOffer(LGData data, LGMGamePlace p)
        {
            logMsg(System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + " " + data.toPrettyString());
            LGMNardi model = m_model as LGMNardi;
            LGVNardi view = m_view as LGVNardi;
            LGData turnData = data.node("turn");
            
            if (!p.isMyPlace()) // Offer to an opponent place
            {
                var op = p as LGMNardiPlace;
                // The first-dice window opens immediately rather than through the offer queue.
                if (turnData.isAttr("firstbrick")) //offer to roll first dice
                {
                    model.m_state = LGMNardi.LGNardiState.LGNardiStateFirstDice;
                    view.firstDiceWindowOfferToThePlace(op);    
                }
                else if (turnData.isAttr("upstake")) //offer to up stake to an opponent
                {
                    // The long game variant has no stake doubling, and a table without the
                    // client's own place has nobody to ask, so both cases are ignored.
                    if (model.isLong())
                        return;
                    if (model.placeMy() == null)
                        return;
                    var value = turnData.attrInt("upstake");
                    LGMNardiPlaceMy opponentPlace = null;
                    // The offered party is taken as the first place in m_places other than the
                    // offering one. If that place is not an LGMNardiPlaceMy, the cast yields null
                    // and nothing is queued.
                    foreach (LGMGamePlace pl in model.m_places)
                    {
                        if (pl != op)
                        {
                            opponentPlace = pl as LGMNardiPlaceMy;
                            break;
                        }
                            
                    }
                    if (opponentPlace != null)
                    {
                        // The offering place keeps the cube flag, and the client's place is marked
                        // as the one being offered the doubling.
                        op.m_doublingCube = true;
                        opponentPlace.m_doublingCube = false;
                        op.m_doublingOffered = false;
                        opponentPlace.m_doublingOffered = true;
                        // The place and the proposed value travel as one List<object>, and the
                        // lambda casts it back before handing it to the view.
                        List<object> data_ = new List<object>() { opponentPlace, value };
                        System.Action<object> show = (o) => { view.showMessageWindowWithDoubledStakesData(o as List<object>); };
                        LGCallback cb = LGCallback.lgCallback(view, show, data_);
                        model.addOfferToTheQueue(cb);
                    }
                }
            }
            else
            {
                var po = p as LGMNardiPlaceMy;
                if (turnData.isAttr("firstbrick")) //offer to roll first dice by my place
                {
                    model.m_state = LGMNardi.LGNardiState.LGNardiStateFirstDice;
                    view.firstDiceWindowOfferToTheMyPlace(po);
                }
                else if (turnData.isAttr("brick")) // offer to roll dice by my place
                {
                    // The long variant, or an offer without a "stake" attribute, goes straight to
                    // a queued dice offer in the Dice state.
                    if (model.isLong() || !turnData.isAttr("stake"))
                    {
                        System.Action<object> show = (o) => { po.offerDice(); };
                        LGCallback cb = LGCallback.lgCallback(po, show);
                        model.m_state = LGMNardi.LGNardiState.LGNardiStateDice;
                        model.addOfferToTheQueue(cb);
                    }
                    else
                    {
                        // Otherwise the client's place holds the cube and no doubling is pending
                        // on either side. The queued vote window then lets the player choose
                        // between requesting doubled stakes and rolling.
                        po.m_doublingCube = true;
                        model.opponent().m_doublingCube = false;
                        po.m_doublingOffered = false;
                        model.opponent().m_doublingOffered = false;
                        System.Action<object> show = (o) => { view.showVoteWindowWithRequestDoubledStakesOrRollForPlace(o as LGMNardiPlaceMy); };
                        LGCallback cb = LGCallback.lgCallback(view, show, po);
                        model.m_state = LGMNardi.LGNardiState.LGNardiStateVote;
                        model.addOfferToTheQueue(cb);
                    }
                }
                else if (turnData.isAttr("upstake")) // offer to up stake by my place
                {
                    if (model.isLong())
                        return;
                    // Here the client's place proposes the doubling, so it is the opponent that
                    // gets marked as offered.
                    var value = turnData.attrInt("upstake");
                    po.m_doublingCube = true;
                    model.opponent().m_doublingCube = false;
                    po.m_doublingOffered = false;
                    model.opponent().m_doublingOffered = true;
                    List<object> data_ = new List<object>() { po, value }; 
                    System.Action<object> show = (o) => { view.showVoteWindowWithOfferDoubledStakesForPlace(o as List<object>); };
                    LGCallback cb = LGCallback.lgCallback(view, show, data_);
                    model.m_state = LGMNardi.LGNardiState.LGNardiStateVote;
                    model.addOfferToTheQueue(cb);
                }
                else if (turnData.isAttr("step"))
                {
                    // The step attribute lists chains separated by ';'. In each chain the first
                    // item is a source point and the rest are destinations. In the long variant
                    // "3,7,10;5,9" adds paths 3→7, 3→10 and 5→9.
                    string steps = turnData.attr("step");
                    string[] commonStepsArray = steps.Split(new char[] { ';' });
                    foreach (string chainStep in commonStepsArray)
                    {
                        string[] singleChainStepsArray = chainStep.Split(new char[] { ',' });
                        int sourceId = LGCommon.stringToInt(singleChainStepsArray[0]);
                        if (model.isLong())
                        {
                            for (int i = 1; i < singleChainStepsArray.Length; i++)
                            {
                                int destId = LGCommon.stringToInt(singleChainStepsArray[i]);
                                // Only colour 2 remaps a destination 0; sources are never remapped
                                // in the long variant.
                                if (po.m_color == 2 && destId == 0)
                                    destId = 25; // special Nardi board point for black rookies
                                model.m_board.pathAdd(sourceId, destId);
                            }
                        }
                        else
                        {
                            for (int i = 1; i < singleChainStepsArray.Length; i++)
                            {
                                // In the short variant every destination must be "point:flag". For
                                // example, "25,20:1" played by colour 1 becomes source 26 and
                                // destination 20, added through pathWithDelAdd because the flag is
                                // non-zero.
                                string[] fareDstId = singleChainStepsArray[i].Split(new char[] { ':' });
                                int dstId = LGCommon.stringToInt(fareDstId[0]);
                                int isFare = LGCommon.stringToInt(fareDstId[1]);

                                // The source remap runs again for each destination. Once changed
                                // to 26 or 27 it no longer equals 25, so repeating it is harmless.
                                if (po.m_color == 1 && sourceId == 25)
                                    sourceId = 26; //special Nardi board point for white out
                                if (po.m_color == 2 && sourceId == 25)
                                    sourceId = 27;  //special Nardi board point for black out

                                if (po.m_color == 1 && dstId == 25)
                                    dstId = 26;  //special Nardi board point for white out                    
                                if (po.m_color == 2 && dstId == 25)
                                    dstId = 27;  //special Nardi board point for black out
                                if (po.m_color == 2 && dstId == 0)
                                    dstId = 25; // special Nardi board point for black rookies

                                if (isFare != 0)
                                {
                                    model.m_board.pathWithDelAdd(sourceId, dstId);
                                }
                                else
                                {
                                    model.m_board.pathAdd(sourceId, dstId);
                                }
                            }
                        }
                    }
                    // Logs every source point in the board's path library together with its
                    // reachable ends, as accumulated in m_pathesLibrary.
                    foreach (System.Collections.DictionaryEntry path in model.m_board.m_pathesLibrary)
                    {
                        string ends = LGCommon.arrayToString(path.Value as System.Collections.ArrayList, ";");
                        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> begin = " + (int)path.Key + " ends = " + ends);
                    }

                    // Once all paths are registered, a callback that activates the shashkas is
                    // queued and the state becomes Turn.
                    System.Action<object> show = (o) => { model.m_board.activateShashkas(); };
                    LGCallback cb = LGCallback.lgCallback(model.m_board, show);
                    model.m_state = LGMNardi.LGNardiState.LGNardiStateTurn;
                    model.addOfferToTheQueue(cb);
                }
                else if (turnData.isAttr("nostep"))
                {
                    // When no move is possible, the place's no-step offer is queued and the state
                    // moves to Commit.
                    System.Action<object> show = (o) => { po.offerNoStep(); };
                    LGCallback cb = LGCallback.lgCallback(po, show);
                    model.m_state = LGMNardi.LGNardiState.LGNardiStateCommit;
                    model.addOfferToTheQueue(cb);
                }
            }
            
        }
        /// <summary>
        /// Applies the result of a turn already made, dispatching on place ownership and turn
        /// attribute. Dice animations and set moves go through the turn queue, separate from the
        /// offer queue used by turnOffer.
        /// </summary>
        private void turnMake(LGData data, LGMGamePlace p)
        {
            LGMNardi model = m_model as LGMNardi;
            LGVNardi view = m_view as LGVNardi;
            logMsg(System.Reflection.MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + " " + data.toPrettyString());
            LGData turnData = data.node("turn");

            if (!p.isMyPlace())
            {
                var op = p as LGMNardiPlace;
                if (turnData.isAttr("firstbrick"))
                {
                    // First-dice results are shown at once, and the presence of "retry" is passed
                    // along to the window.
                    int f = turnData.attrInt("firstbrick");
                    bool retry = turnData.isAttr("retry");
                    op.m_firstDice = f;
                    view.firstDiceWindowTurn(f, op, retry);
                }
                else if (turnData.isAttr("upstake"))
                {
                    // An opponent's upstake changes the game stake only when it carries
                    // "upstakeanswer"; its "value" attribute becomes the new stake.
                    if (turnData.isAttr("upstakeanswer"))
                    {
                        model.m_stake = turnData.attrInt("value");
                    }
                }
                else if (turnData.isAttr("brick"))
                {
                    // The roll arrives as one two-digit number: 53 gives m_dice1 = 5 and m_dice2 =
                    // 3. The whole number is queued for the roll animation.
                    int f = turnData.attrInt("brick");
                    op.m_dice1 = f / 10;
                    op.m_dice2 = f % 10;
                    System.Action<object> show = (o) => { view.rollDices((int)o); };
                    LGCallback cb = LGCallback.lgCallback(view, show, f);
                    model.addTurnToTheQueue(cb);
                }
				else if (turnData.isAttr("step"))
                {
                }
                else if (turnData.isAttr("set"))
                {
                    // An opponent's "set" turn queues doTurnWithSet with the turn node and the
                    // place. An opponent "step" turn changes nothing here.
                    List<object> data_ = new List<object>() { turnData, op };
                    System.Action<object> show = (o) => { model.doTurnWithSet(o as List<object>); };
                    LGCallback cb = LGCallback.lgCallback(model, show, data_);
                    model.addTurnToTheQueue(cb);
                }
            }
            else //My place turn
            {
                var mp = p as LGMNardiPlaceMy;
                if (turnData.isAttr("firstbrick"))
                {
                    int f = turnData.attrInt("firstbrick");
                    bool retry = turnData.isAttr("retry");
                    mp.m_firstDice = f;
                    view.firstDiceWindowMyTurn(f, mp, retry);
                }
                else if (turnData.isAttr("upstake"))
                {
                    
                    if (!turnData.isAttr("upstakeanswer"))
                    {
                        // Without an answer attribute, the cube flag moves to the opponent only
                        // when the client's place had been offered the doubling.
                        if (mp.m_doublingOffered) //If this client's place is offered the upstake, we must accept upstake for opponent
                        {
                            mp.m_doublingCube = false;
                            model.opponent().m_doublingCube = true;
                        }
                    }
                    else //change the stake in the game
                    {
                        // An upstake answer sets the game stake from the "value" attribute.
                        model.m_stake = turnData.attrInt("value");
                    }
                }
                else if (turnData.isAttr("brick"))
                {
                    // Same two-digit dice decoding as for the opponent, queued for the roll
                    // animation.
                    int f = turnData.attrInt("brick");
                    mp.m_dice1 = f / 10;
                    mp.m_dice2 = f % 10;
                    System.Action<object> show = (o) => { view.rollDices((int)o); };
                    LGCallback cb = LGCallback.lgCallback(view, show, f);
                    model.addTurnToTheQueue(cb);
                }
                else if (turnData.isAttr("step"))
                {
                    // The client's own step is applied directly through doTurnWithSetMy rather
                    // than through the turn queue.
                    model.doTurnWithSetMy();
                }
            }
        }

    }
}
