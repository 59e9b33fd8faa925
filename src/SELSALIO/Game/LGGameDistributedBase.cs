/*
 * Connects a networked table game between the server-facing root object and a local game model.
 * Most server callbacks go first to an overridable hook and then to m_model, and outgoing game
 * requests are forwarded to root when it is present. Voting is the main flow. An onSend method
 * queues a subject and an id in m_votingsSent and sends the request. rootVotingRequestApproved
 * takes that pair and records m_subject, while incoming rootVoting handlers verify remote requests
 * and accept or decline them. rootVotingClose or rootVotingDrop ends the vote and replays one
 * queued request. Recovery state lives in m_recovered, m_recoverID and m_currentGameState, which
 * table data, game start, and the save and load callbacks set in turn.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Views;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game
{
	/// <summary>
	/// Abstract base: subclasses supply onReceive and override the onVerify and onSend hooks to
	/// decide how remote requests are answered. Both interfaces are partly implemented by explicit
	/// members that forward to inherited methods of the same name.
	/// </summary>
	public abstract class LGGameDistributedBase : LGGameBase , ILGGameDistributed1 , ILGGameDistributed2
	{
		/// <summary>
		/// Set to true only in rootVotingClose, after a successful vote that this client started
		/// with subject "miss", and reset at rootGameBegin. While it is true, incoming voting
		/// requests show the wait modal but get no accept or decline. gameIsMiss reports it.
		/// </summary>
		protected bool	m_misser;
	
		//	queue of votings: voting names
		protected Queue<object>	m_votingsQueued;
		//	votings sent
			//	strings
		protected Queue<object>	m_votingsSent;
		
		//	chain of commands
		protected LGGameCommandChain	m_responsibles;
		
		/// <summary>
		/// Maps each place to its user id and is rebuilt by updatePlacesUids, with places that have
		/// no user mapped to 0. makeResultsData reads ids from here rather than from the places
		/// themselves.
		/// </summary>
		Dictionary<LGMGamePlace,int>	m_placesUids;
		
		/// <summary>
		/// Subject of the vote in progress. It is set either when our own request is approved or
		/// when a remote request arrives, read by the accept, decline and close handlers, and reset
		/// to empty when a vote closes or is dropped.
		/// </summary>
		string	m_subject;
		//	before voing we must be sure the sggestion accessed by server
		//	this flag marks that "the sggestion accessed by server" waiting state
		bool	m_missTry;
		//	clients start from "rootGameBegin" status but we need to come to the status before "rootReceive"s stopped
		//	the current actual state has stored at the server
		//	this flag marks the condition when state not recovered, but recovery data has already been loaded.
		bool	m_recovered;
		/// <summary>
		/// Id of the recovery data last read from table data; rootSaveRecoverData ignores a save
		/// that carries this same id. rootGameBegin resets it to 0.
		/// </summary>
		int		m_recoverID;
		//	saved data of the state "created"
		LGData	m_currentGameState;
		#region initialize
		/// <summary>
		/// Both queues start empty, and m_responsibles stays null until rootPlayerEnter builds the
		/// command chain. Until then gameSendGameEnd does nothing when this client is not
		/// responsible.
		/// </summary>
		public LGGameDistributedBase()
		{
			m_misser			=	false;
			m_votingsQueued		=	new Queue<object>();
			m_votingsSent		=	new Queue<object>();
			m_responsibles		=	null;
			m_placesUids		=	new Dictionary<LGMGamePlace, int>();
			
			m_subject			=	string.Empty;
			m_missTry			=	false;
			m_recovered			=	false;
			m_currentGameState	=	null;
		}
		/// <summary>
		/// Called first in rootReceive with each server message, before m_model.receive sees the
		/// same message.
		/// </summary>
		abstract protected LGMGameContext	onReceive(LGMError error, LGData data);
        /// <summary>
        /// Only the uid map is cleared here; queues and recovery state are left as they are.
        /// </summary>
        protected override void onDestroy()
		{
			m_placesUids.Clear();
		}
		#endregion initialize
		
		#region error
		/// <summary>
		/// Builds a "result" node with one "user" child per place in m_model.m_places, each
		/// carrying id, score and win. The id comes from m_placesUids, so a place missing from the
		/// map, or one without a user, reports 0. Every caller shown passes commission as false.
		/// </summary>
		LGData makeResultsData(bool commission)
		{
			LGData	r	=	new LGData("result");
			foreach (LGMGamePlace p in m_model.m_places)
			{
				LGData	u	=	new LGData("user");
				int uid = 0;
				if (!m_placesUids.TryGetValue(p, out uid))
				{
					u.attrAddInt("id", 0);
				}
				else
				{
					u.attrAddInt("id", uid);
				}
				u.attrAddInt("score", p.m_scoreGame);
				int win = m_model.getWinForPlace(p);
				// With commission false the multiplier is 1.0, so win passes through unchanged;
				// for example, a win of 40 stays 40.
				win *= (int)(commission?(1.0 - (root.gameFee() > 0 ? root.gameFee() : 11) * 0.01) : 1.0);
				u.attrAddInt("win", win);
				r.nodeAdd(u);
			}
			return r;
		}
		#endregion error
		#region functional
		/// <summary>
		/// Replays the oldest queued voting. It removes a subject and its id as a pair, so the
		/// queue has to hold items in twos, then dispatches on the subject to the matching onSend
		/// method. Subjects with no place (draw, surrender, round end, game end) ignore the id, and
		/// an unknown subject consumes the pair without sending anything. Example: a queue of
		/// ["miss", 3] leads to onSendMiss(3), which puts the pair back on m_votingsSent.
		/// </summary>
		void revote()
		{
			string	subject	=	m_votingsQueued.Dequeue() as string;
			object	pidObject	=	m_votingsQueued.Dequeue();
			// The id was queued as a boxed int, or as null for subjects without a place; null
			// becomes 0 here.
			int		pid		=	pidObject != null ? (int)pidObject : 0;
			
			if (subject.Equals("miss"))//"miss"
			{
				onSendMiss(pid);
			}
			else if (subject.Equals("player_drop"))//"drop"
			{
				onSendPlayerDrop(pid);
			}
			else if (subject.Equals("place_drop"))//"drop for a place"
			{
				onSendPlaceDrop(pid);
			}
			else if (subject.Equals("draw"))//"draw"
			{
				onSendDraw();
			}
			else if (subject.Equals("surrender"))//"surrender"
			{
				onSendSurrender();
			}
			else if (subject.Equals("round_end"))//"round"
			{
				onSendRoundEnd();
			}
			else if (subject.Equals("game_end"))//"finish"
			{
				onSendGameEnd();
			}
		}
		/// <summary>
		/// Clears the map first so it matches the current place list exactly. With no model or no
		/// place list it stays empty, and every result then reports id 0.
		/// </summary>
		void updatePlacesUids()
		{
			m_placesUids.Clear();
			if(m_model == null)
			{
				return;
			}
			if(m_model.m_places == null)
			{
				return;
			}
			
			foreach (LGMGamePlace p in m_model.m_places)
			{
				if(p.m_user == null)
				{
					m_placesUids.Add(p,0);
				}else{
					m_placesUids.Add(p, p.m_user.m_id);
}				
			}
		}
		#endregion functional
		
		/// <summary>
		/// When table data carries a "data" node, its id becomes m_recoverID and the payload is
		/// loaded into the subclass and the model, with the model flag false here and true in
		/// rootLoadRecoverData. m_recovered is then cleared so gameSaveRecoverData holds back
		/// saves, and the older saved state is dropped. The uid map is rebuilt after the base call
		/// in either case.
		/// </summary>
		protected override void onAnalyseTableData(LGData data)
		{
			base.onAnalyseTableData (data);
			
			if (data.isNode("data"))
			{
				m_recoverID	=	data.node("data").attrInt("id");
				onLoadRecoverData(null, data.node("data"));
				m_model.loadRecoverData(null, data.node("data"), false);
				m_recovered	=	false;
				m_currentGameState	=	null;
			}
			
			updatePlacesUids();
		}
		
		//	voting callbacks
		#region callback-methods
		///	remote update voting status
		protected virtual void onTurnTimeIsUpForPlace(LGMPlace place)
		{
		}
		///	remote update voting status
		protected virtual void onGameTimeIsUpForPlace(LGMPlace place)
		{
		}
		///	remote update voting status
		protected virtual void onVotingStarted(string subject)
		{
			// The default voting hooks only log. rootVotingRequestApproved, rootVotingAccept and
			// rootVotingClose call them before the model is told.
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
			       "subject = "+subject);
		}
		///	remote update voting status
		protected virtual void onVotingAccept(string subject, LGMPlace place)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
			       "subject = "+subject+" "+
			       "place = "+place.m_id);
		}

		///	remote update voting status
		protected virtual void onVotingSuccessful(string subject)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
			       "subject = "+subject);
		}

		///	remote update voting status
		protected virtual void onVotingFailed(string subject)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
			       "subject = "+subject);
		}

		///	this data from the server is a request for verification of the validity of my data
		protected virtual bool	onVerifyData(LGData newdata, LGData olddata){return	true;}
		
		///	this data from the server is a request for measure
		protected virtual bool	onVerifyMissRequest(LGData data)		{return false;}
		///	this data from the server is a request for drop
		protected virtual bool	onVerifyPlayerDropRequest(LGData data)	{return false;}
		///	this data from the server is a request for drop
		protected virtual bool	onVerifyPlaceDropRequest(int pid)		{return false;}		
		///	this data from the server is a request for a draw
		protected virtual bool	onVerifyDrawRequest(LGData data)		{return false;}		
		///	this data from the server is a request to surrender
		protected virtual bool	onVerifySurrenderRequest(LGData data)	{return false;}		
		///	this data from the server is a request to finish game
		protected virtual bool	onVerifyFinishRequest(LGData data)		{return false;}
		///	this data from the server is a request to finish round
		protected virtual bool	onVerifyRoundEndRequest(LGData data)	{return false;}
		///	am I responsible for the vote?
		protected virtual bool	onIsResponsible(){return true;}

		/// <summary>
		/// Called from rootVotingRoundBegin with a null error; the default does nothing.
		/// </summary>
		protected virtual void onRoundBeginOffer(LGMError error){}
		/// <summary>
		/// Called with a null error from onAnalyseTableData and with the server's error from
		/// rootLoadRecoverData, in both cases just before the model loads the same node.
		/// </summary>
		protected virtual void onLoadRecoverData(LGMError error, LGData data){}
		/// <summary>
		/// Called by rootRandom and rootShuffle respectively, before the model receives the same
		/// string.
		/// </summary>
		protected virtual void onRandom(LGMError error, string data){}
		protected virtual void onShuffle(LGMError error, string data){}

		///	actions will be after sending the request for measure
		protected virtual void onSendMiss(int pid)
		{
			// The order is model before-hook, queue the pair, send, then model after-hook. The
			// pair is queued before the request goes out so that rootVotingRequestApproved can
			// dequeue it when the server answers.
			LGMGamePlace	p	=	m_model.placeById(pid);

			m_model.onSendMissBefore(p);
			
			m_votingsSent.Enqueue("miss");
			m_votingsSent.Enqueue(pid);

			if (root != null)
			{
				// The request carries this place's user id, score and computed win, so pid must
				// resolve to a place that has a user.
				LGData	u	=	new LGData("user");
				u.attrAddInt("id", p.m_user.m_id);
				u.attrAddInt("score", p.m_scoreGame);
				int win = m_model.getWinForPlace(p);
				u.attrAddInt("win", win);
				root.gameVotingMiss(u);
			}

			m_model.onSendMissAfter(p);
		}
		///	actions will be after sending the request for drop self
		protected virtual void onSendPlayerDrop(int pid)
		{
			// Same sequence as onSendMiss, using subject "player_drop" and gameVotingPlayerDrop.
			LGMGamePlace	p	=	m_model.placeById(pid);

			m_model.onSendPlayerDropBefore(p);

			m_votingsSent.Enqueue("player_drop");
			m_votingsSent.Enqueue(pid);

			if (root != null)
			{
				LGData	u	=	new LGData("user");
				u.attrAddInt("id", p.m_user.m_id);
				u.attrAddInt("score", p.m_scoreGame);
				int win = m_model.getWinForPlace(p);
				u.attrAddInt("win", win);
				root.gameVotingPlayerDrop(u);
			}

			m_model.onSendPlayerDropAfter(p);
		}
		///	actions will be after sending the request for drop place
		protected virtual void onSendPlaceDrop(int pid)
		{
			LGMGamePlace	p	=	m_model.placeById(pid);

			m_model.onSendPlaceDropBefore(p);
			
			m_votingsSent.Enqueue("place_drop");
			m_votingsSent.Enqueue(pid);

			if (root != null)
			{
				// Unlike the other requests, this one sends root's own place object for pid
				// instead of a data node.
				LGMPlace	place	=	root.place(pid);
				root.gameVotingPlaceDrop(place);
			}

			m_model.onSendPlaceDropAfter(p);
		}		
		///	actions will be after sending the request for draw
		protected virtual void onSendDraw()
		{
			m_model.onSendDrawBefore();
			
			// Subjects without a place still queue a null second item, so every request adds
			// exactly two entries to m_votingsSent.
			m_votingsSent.Enqueue("draw");
			m_votingsSent.Enqueue(null);

			if (root != null)
			{
				// The draw request carries the full result table built from every place.
				LGData	r	=	makeResultsData(false);
				root.gameVotingDraw(r);
			}

			m_model.onSendDrawAfter();
		}
		///	actions will be after sending the request for surrender
		protected virtual void onSendSurrender()
		{
			// Surrender always concerns the local place m_myPlace. That id is both queued and
			// added to the results as the "surrender" attribute.
			LGMGamePlace	p	=	m_model.placeById(m_myPlace);
			
			m_model.onSendSurrenderBefore(p);

			m_votingsSent.Enqueue("surrender");
			m_votingsSent.Enqueue(m_myPlace);

			if (root != null)
			{
				LGData	r	=	makeResultsData(false);
				r.attrAddInt("surrender", m_myPlace);
				root.gameVotingSurrender(r);
			}

			m_model.onSendSurrenderAfter(p);
		}		
		///	actions will be after sending the request for round end
		protected virtual void onSendRoundEnd()
		{
			m_model.onSendRoundEndBefore();

			m_votingsSent.Enqueue("round_end");
			m_votingsSent.Enqueue(null);
			
			if (root != null)
			{
				// Round end and game end send the same result table as a draw and differ only in
				// the root call and the queued subject.
				LGData	r	=	makeResultsData(false);
				root.gameVotingRoundEnd(r);
			}

			m_model.onSendRoundEndAfter();
		}
		///	actions will be after sending the request for game end
		protected virtual void onSendGameEnd()
		{
			m_model.onSendGameEndBefore();
			
			m_votingsSent.Enqueue("game_end");
			m_votingsSent.Enqueue(null);

			if (root != null)
			{
				LGData	r	=	makeResultsData(false);
				root.gameVotingEnd(r);
			}

			m_model.onSendGameEndAfter();
		}	
		/// <summary>
		/// Sealed, so a round counts as running exactly when the game is running, and subclasses
		/// cannot change that.
		/// </summary>
		protected sealed override bool onIsRoundRun(){return	isGameRun();}
		#endregion callback-methods
		
		#region LGGameBase
		/// <summary>
		/// The command chain is created from m_myPlace only after the base entry handling has run.
		/// gameSendGameEnd uses it when this client is not responsible.
		/// </summary>
		public sealed override void	rootPlayerEnter(LGMError error, LGMTable table, LGMPlace place, LGData data)
		{
			base.rootPlayerEnter(error, table, place, data);
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
			       "table = "+table.m_id+" "+
			       "place = "+place.m_id+" "+
			       "data = "+data.toPrettyString());
			
			m_responsibles				=	new LGGameCommandChain(m_myPlace);
		}
		/// <summary>
		/// A leave that reports an error returns early and keeps the command chain; only a leave
		/// without error destroys it.
		/// </summary>
		public sealed override void	rootPlayerLeave(LGMError error)
		{
			base.rootPlayerLeave(error);
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color>");
	
			if (error != null)
			{
				return;
			}
			
			m_responsibles.destroy();
			m_responsibles	=	null;
		}

		public sealed override void	rootGameOffer(LGMError error)
		{
			base.rootGameOffer(error);
		}
		/// <summary>
		/// m_misser is reset before the base call so that voting handlers answer again in the new
		/// game. Afterwards the uid map is refreshed and recovery counts as complete, which lets
		/// gameSaveRecoverData forward saves again.
		/// </summary>
		public sealed override void	rootGameBegin(LGMError error, LGData data)
		{
			m_misser	=	false;
			
			base.rootGameBegin(error, data);
			
			updatePlacesUids();
			
			m_recovered	=	true;
			m_recoverID	=	0;
		}
		/// <summary>
		/// Each message is logged, passed to the subclass through onReceive, and then passed to the
		/// model, in that order.
		/// </summary>
		public void	rootReceive(LGMError error, LGData data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data.toPrettyString());
			onReceive(error, data);
			
			m_model.receive(error, data);
		}
		/// <summary>
		/// The subclass hook runs first, then the model is told about its own place found by the
		/// same id.
		/// </summary>
		public void	rootTurnTimeIsUpForPlace(LGMPlace place)
		{
			onTurnTimeIsUpForPlace(place);

			LGMGamePlace	p	=	m_model.placeById(place.m_id);
			m_model.turnTimeIsUpForPlace(p);

		}
		public void	rootGameTimeIsUpForPlace(LGMPlace place)
		{
			onGameTimeIsUpForPlace(place);

			LGMGamePlace	p	=	m_model.placeById(place.m_id);
			m_model.gameTimeIsUpForPlace(p);
		}
		#endregion LGSGameFunctional
		
		#region LGSGameVotingComponent
		/// <summary>
		/// Server reply to our own voting request. On error, the pair the onSend method queued is
		/// removed from m_votingsSent in both branches. If a vote is already active, the pair moves
		/// to m_votingsQueued to be replayed by revote once that vote ends; otherwise it is
		/// discarded and the error is logged. On success, the wait modal is shown, the subject
		/// becomes m_subject, and a "miss" subject sets m_missTry.
		/// </summary>
		public void rootVotingRequestApproved(LGMError error)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color>");

			if(error != null)
			{
				//	if voting already exists - renew voting
				if (error.m_id == LGMError.errorGameVotingAlreadyActivated)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameVotingAlreadyActivated");
					// Subject and id move in the order they were queued, so revote reads them back
					// as a pair; for example, sent ["miss", 3] becomes queued ["miss", 3].
					object subject	=	m_votingsSent.Dequeue();
					m_votingsQueued.Enqueue(subject);
					object pid		=	m_votingsSent.Dequeue();;
					m_votingsQueued.Enqueue(pid);
				}else
				{
					m_votingsSent.Dequeue();
					m_votingsSent.Dequeue();
				}
				
				//	couldn't include user in voting list
				if (error.m_id == LGMError.errorGameVotingIncorrectSuggestion)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameVotingIncorrectSuggestion");
				}
				//	suggestion has not been taken by server
				if (error.m_id == LGMError.errorGameVotingIncorrectSubject)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameVotingIncorrectSubject");
				}
				return;
			}
			
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

			// The id half of the pair is dropped, since only the subject is kept once the vote is
			// running.
			m_subject		=	m_votingsSent.Dequeue() as string;
			m_votingsSent.Dequeue();

			if (m_subject.Equals("miss"))
			{
				m_missTry	=	true;
			}
			
			onVotingStarted(m_subject);
			m_model.votingStarted(m_subject);
		}
		/// <summary>
		/// Remote miss request. m_subject is set and the wait modal shown before the m_misser
		/// check, so a client that has already missed waits for the close without answering. The
		/// requesting place is looked up by user id, and the model hears the accept or decline only
		/// when root exists.
		/// </summary>
		public void rootVotingMiss(LGData data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data.toPrettyString());
			m_subject	=	"miss";

			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			
			if(m_misser)
			{
				return;
			}
			
			int					id			=	data.attrInt("id");
			LGMGamePlace		place		=	m_model.placeByUserId(id);

			if (onVerifyMissRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
					
					m_model.votingAccept(m_subject, place);
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
					
					m_model.votingFailed(m_subject);
				}
			}
		}
		/// <summary>
		/// Same flow as rootVotingMiss for subject "player_drop", with onVerifyPlayerDropRequest
		/// deciding the answer.
		/// </summary>
		public void rootVotingPlayerDrop(LGData data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data.toPrettyString());
			m_subject	=	"player_drop";

			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			
			if(m_misser)
			{
				return;
			}
			
			int					id			=	data.attrInt("id");
			LGMGamePlace		place		=	m_model.placeByUserId(id);
			
			if (onVerifyPlayerDropRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
					
					m_model.votingAccept(m_subject, place);
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
					
					m_model.votingFailed(m_subject);
				}
			}
		}
		/// <summary>
		/// Same flow again, but the request names a place rather than a user, so the model place is
		/// found by place id.
		/// </summary>
		public void	rootVotingPlaceDrop(LGMPlace place)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
			       "place = "+place.m_id);
			m_subject	=	"place_drop";
			
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			
			if(m_misser)
			{
				return;
			}
			
			LGMGamePlace		p		=	m_model.placeById(place.m_id);
			
			if (onVerifyPlaceDropRequest(place.m_id))
			{
				if (root != null)
				{
					root.gameVotingAccept();
					
					m_model.votingAccept(m_subject, p);
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
					
					m_model.votingFailed(m_subject);
				}
			}
		}		
		/// <summary>
		/// The draw, surrender, finish and round-end handlers answer the server only. Unlike the
		/// miss and drop handlers, they do not notify the model on accept or decline.
		/// </summary>
		public void	rootVotingDraw(LGData data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data.toPrettyString());

			m_subject	=	"draw";

			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			
			if(m_misser)
			{
				return;
			}
			
			if(onVerifyDrawRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
				}
			}
		}
		public void	rootVotingSurrender(LGData data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data.toPrettyString());

			m_subject	=	"surrender";

			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			
			if(m_misser)
			{
				return;
			}
			
			if(onVerifySurrenderRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
				}
			}
		}
		/// <summary>
		/// Uses subject "game_end", the same subject that onSendGameEnd queues for this client's
		/// own requests.
		/// </summary>
		public void	rootVotingFinish(LGData data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data.toPrettyString());
			m_subject	=	"game_end";

			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			
			if(m_misser)
			{
				return;
			}
			
			if(onVerifyFinishRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
				}
			}
		}		
		public void	rootVotingRoundEnd(LGData data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data.toPrettyString());

			m_subject	=	"round_end";

			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			
			if(m_misser)
			{
				return;
			}
			
			if(onVerifyRoundEndRequest(data))
			{
				if (root != null)
				{
					root.gameVotingAccept();
				}
			}
			else
			{
				if (root != null)
				{
					root.gameVotingDecline();
				}
			}
		}	
		/// <summary>
		/// No wait modal is shown and no answer is sent here; the subclass decides through
		/// onRoundBeginOffer.
		/// </summary>
		public void	rootVotingRoundBegin()
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color>");
				
			m_subject	=	"round_begin";
			
			onRoundBeginOffer(null);
		}	
		/// <summary>
		/// Custom votes are only logged, and m_subject is left unchanged.
		/// </summary>
		public void	rootVotingCustom(LGData data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data.toPrettyString());
		}
		
		/// <summary>
		/// A vote cast for a place. On error, the known codes are logged and nothing else changes.
		/// On success, the subclass hook and the model receive the current m_subject and the place.
		/// </summary>
		public void	rootVotingAccept(LGMError error, LGMPlace place)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
			       "place = "+place.m_id);

			if (error != null)
			{
				///	player has already described his decision
				if (error.m_id == LGMError.errorGameVotingAlreadyVoted)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameVotingAlreadyVoted");
				}
				///	player is not involved in the voting
				///		(this happens when the player vote is not enough)
				if (error.m_id == LGMError.errorGameVotingNotInvolved)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameVotingNotInvolved");
				}
				///	voting not activated
				///		(this happens when one player has not voted, and the other one player wants to vote)
				if (error.m_id == LGMError.errorGameVotingNotActivated)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameVotingNotActivated");
				}
				///	player who does not participate in the game cannot vote
				///		(this happens when the player vote to leave the game)
				if (error.m_id == LGMError.errorGameCantVote)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameCantVote");
				}
				
				return;
			}
			
			onVotingAccept(m_subject, place);
						
			LGMGamePlace		p		=	m_model.placeById(place.m_id);
			
			m_model.votingAccept(m_subject, p);

		}
		/// <summary>
		/// Decline counterpart: on success only the model is told the vote failed, and
		/// onVotingFailed is left to rootVotingClose.
		/// </summary>
		public void	rootVotingDecline(LGMError error, LGMPlace place)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
			       "place = "+place.m_id);

			if (error != null)
			{
				///	player has already described his decision
				if (error.m_id == LGMError.errorGameVotingAlreadyVoted)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameVotingAlreadyVoted");
				}
				///	player is not involved in the voting
				///		(this happens when the player vote is not enough)
				if (error.m_id == LGMError.errorGameVotingNotInvolved)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameVotingNotInvolved");
				}
				///	voting not activated
				///		(this happens when one player has not voted, and the other one player wants to vote)
				if (error.m_id == LGMError.errorGameVotingNotActivated)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameVotingNotActivated");
				}
				///	player who does not participate in the game cannot vote
				///		(this happens when the player vote to leave the game)
				if (error.m_id == LGMError.errorGameCantVote)
				{
					logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
					       "with error - "+error.m_id+" "+
					       "errorGameCantVote");
				}

				return;
			}
			
			m_model.votingFailed(m_subject);
		}
		
		/// <summary>
		/// Ends the vote: it hides the wait modal, reports success when result is 1 and failure for
		/// any other value, and turns a successful "miss" vote we started into m_misser. The state
		/// is then cleared before revote, because the replayed request sets m_subject and m_missTry
		/// again through its own approval. Example: result 1 with m_missTry true sets m_misser,
		/// while result 0 leaves m_misser as it was.
		/// </summary>
		public void	rootVotingClose(int result)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
			       "result = "+result);
			
			LGApplication.app().modalmanager().modalWaitHide(true);
			
			if(result == 1)
			{
				onVotingSuccessful(m_subject);
				m_model.votingSuccessful(m_subject);
				
				//	by successful vote i may miss
				if (m_missTry)
				{
					m_misser	=	true;
				}
			}
			else
			{
				onVotingFailed(m_subject);
				m_model.votingFailed(m_subject);
			}
			
			m_missTry	=	false;
			m_subject	=	string.Empty;
			
			if (m_votingsQueued.Count > 0)
			{
				revote();
			}
		}
		/// <summary>
		/// A dropped vote clears the same state as a close but reports neither success nor failure,
		/// then replays one queued request if there is one.
		/// </summary>
		public void	rootVotingDrop(LGMError error)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color>");
			LGApplication.app().modalmanager().modalWaitHide(true);

			m_missTry	=	false;
			m_subject	=	string.Empty;
			
			if (m_votingsQueued.Count > 0)
			{
				revote();
			}
		}
		#endregion LGSGameVotingComponent
		#region LGSGameRecover
		/// <summary>
		/// Server notice that recovery data with id sid was saved. A sid equal to m_recoverID is
		/// the data already loaded and is ignored. Otherwise, while recovery is still pending,
		/// fresh data is requested and the model is given the new id; once recovered, nothing
		/// happens.
		/// </summary>
		public void rootSaveRecoverData(LGMError error, int sid)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+"sid = "+sid);
			if (sid == m_recoverID)
			{
				return;
			}
			
			///	when client again established a connection with the server, check the states
			if (!m_recovered)
			{
				logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+
				       "Fuck, my recover data is old! Loading new data..");
					
				if (root != null)
				{
					root.gameLoadRecoverData();
				}
					
				m_model.saveRecoverData(error, sid);
			}
		}
		/// <summary>
		/// Recovery completes only when a local state has been saved, recovery is still pending,
		/// and onVerifyData accepts that state against the server's "RecoverData". The payload goes
		/// to the subclass and the model in every case. With the default onVerifyData, any saved
		/// state is enough for the check to pass.
		/// </summary>
		public void rootLoadRecoverData(LGMError error, LGData data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data.toPrettyString());
			
			///	when client again established a connection with the server, check the states
			if (m_currentGameState != null && !m_recovered &&
			    onVerifyData(m_currentGameState, data.node("data").node("RecoverData")))
			{
				m_recovered	=	true;
			}
			onLoadRecoverData(error, data.node("data"));
			m_model.loadRecoverData(error, data.node("data"), true);
		}
		#endregion LGSGameRecover
		#region LGSGameGenerator
		/// <summary>
		/// Generator results follow the same path as rootReceive: the subclass hook first, then the
		/// model.
		/// </summary>
		public void rootRandom(LGMError error, string data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data);
			onRandom(error, data);
			
			m_model.random(error, data);
		}
		public void rootShuffle(LGMError error, string data)
		{
			logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> "+data);
			onShuffle(error, data);
			m_model.shuffle(error, data);
		}
		#endregion LGSGameGenerator
		#region ILGGameDistributed2
		/// <summary>
		/// The methods from here down to gameShuffle forward to root. When root is null, sends are
		/// skipped and queries return false or 0.
		/// </summary>
		public void gameSend(LGData data, LGMUser u)
		{
			if (root != null)
			{
				root.gameSend(data, u);
			}
		}
		public void gameSendAll(LGData data)
		{
			if (root != null)
			{
				root.gameSendAll(data);
			}
		}
		public bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
		{
			if (root != null)
			{
				return root.gameSetUpTurnTimerAndGameTimer(turnTime, gameTime, place);
			}
			return false;
		}
		public bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
		{
			if (root != null)
			{
				return root.gameSetUpCurrentTurnTimerAndGameTimer(turnTime, gameTime, place);
			}
			return false;
		}
		public bool gameStartTimerForPlace(LGMPlace place)
		{
			if (root != null)
			{
				return root.gameStartTimerForPlace(place);
			}
			return false;
		}
		public void gameStopTimerForPlace(LGMPlace place)
		{
			if (root != null)
			{
				root.gameStopTimerForPlace(place);
			}
		}
		public bool gameIsTimerRunningForPlace(LGMPlace place)
		{
			if (root != null)
			{
				return root.gameIsTimerRunningForPlace(place);
			}
			return false;
		}
		public int gameCurrentTurnTimeForPlace(LGMPlace place)
		{
			if (root != null)
			{
				return root.gameCurrentTurnTimeForPlace(place);
			}
			return 0;
		}
		public int gameCurrentGameTimeForPlace(LGMPlace place)
		{
			if (root != null)
			{
				return root.gameCurrentGameTimeForPlace(place);
			}
			return 0;
		}
        public bool gameIsMiss()
        {
            return m_misser;
        }
		public void gameVotingMiss(LGData results)
		{
			if (root != null)
			{
				root.gameVotingMiss(results);
			}
		}
		public void gameVotingPlayerDrop(LGData results)
		{
			if (root != null)
			{
				root.gameVotingPlayerDrop(results);
			}
		}
		public void gameVotingPlaceDrop(LGMPlace place)
		{
			if (root != null)
			{
				root.gameVotingPlaceDrop(place);
			}
		}
		public void gameVotingRoundEnd(LGData results)
		{
			if (root != null)
			{
				root.gameVotingRoundEnd(results);
			}
		}
		public void gameVotingEnd(LGData results)
		{
			if (root != null)
			{
				root.gameVotingEnd(results);
			}
		}
		public void gameVotingCustom(LGData data, string subject)
		{
			if (root != null)
			{
				root.gameVotingCustom(data, subject);
			}
		}
		public void gameVotingDrop()
		{
			if (root != null)
			{
				root.gameVotingDrop();
			}
		}
		/// <summary>
		/// The latest state is always kept in m_currentGameState for rootLoadRecoverData to verify
		/// against. It is sent to the server only when m_joinType is 1 and recovery is complete,
		/// and after a save goes out any voting in the command chain is closed.
		/// </summary>
		public void gameSaveRecoverData(LGData data)
		{
			m_currentGameState	=	data;
			
			if (m_joinType != 1 ||
			    !m_recovered)
			{
				return;
			}
			if (root != null)
			{
				root.gameSaveRecoverData(data);
			}
			if(m_responsibles != null)
			{
				m_responsibles.closeVoting();
			}
		}
		public void gameLoadRecoverData()
		{
			if (root != null)
			{
				root.gameLoadRecoverData();
			}
		}
		public void gameRandom(int size, int max)
		{
			if (root != null)
			{
				root.gameRandom(size, max);
			}
		}
		public void gameShuffle(int size)
		{
			if (root != null)
			{
				root.gameShuffle(size);
			}
		}
        /// <summary>
        /// These entry points send their request at once; only gameSendGameEnd can defer to the
        /// command chain.
        /// </summary>
        public void gameSendMiss(int pid)
        {
            onSendMiss(pid);
        }
        public void gameSendPlayerDrop(int pid)
        {
            onSendPlayerDrop(pid);
        }
        public void gameSendPlaceDrop(int pid)
        {
            onSendPlaceDrop(pid);
        }
        public void gameSendDraw()
        {
            onSendDraw();
        }
        public void gameSendSurrender()
        {
            onSendSurrender();
        }
        public void gameSendRoundEnd()
        {
            onSendRoundEnd();
        }
        /// <summary>
        /// When onIsResponsible returns true (the default), the game-end request is sent at once.
        /// Otherwise the send is set as the chain's reaction, the chain subject is set to
        /// "game_end", and the chain votes; when the reaction runs is up to the chain. With no
        /// chain, that is before rootPlayerEnter or after a leave without error, the call does
        /// nothing.
        /// </summary>
        public void gameSendGameEnd()
        {
			if(onIsResponsible())
			{
				onSendGameEnd();
			}else if(m_responsibles != null)
			{
				// The lambda ignores its argument and only calls onSendGameEnd.
				System.Action<object>			action		=	(object o)=>
				{
					onSendGameEnd();
				};
				LGCallback			reaction	=	LGCallback.lgCallback(this, action);
				
				//	1. add command to the command chain
				m_responsibles.reaction	=	reaction;
				//	2. make a suggestion to the remote commission
				//	3. make a vote to the remote commission
				m_responsibles.subject	=	"game_end";
				m_responsibles.vote();
			}
        }
		#endregion ILGGameDistributed2
		#region LGGameWindowMajor
        /// <summary>
        /// Explicit ILGGameDistributed1 members each forward unchanged to the inherited method of
        /// the same name, so callers holding the interface reach the base behaviour.
        /// </summary>
        void ILGGameDistributed1.rootView(LGSGame window)
        {
            rootView(window);
        }
        void ILGGameDistributed1.rootCreate(LGAdapterStandard adapter)
        {
            rootCreate(adapter);
        }
        void ILGGameDistributed1.rootSleep()
        {
            rootSleep();
        }
        void ILGGameDistributed1.rootDestroy(bool down)
        {
            rootDestroy(down);
        }
        void ILGGameDistributed1.rootShow()
        {
            rootShow();
        }
        void ILGGameDistributed1.rootHide()
        {
            rootHide();
        }
        void ILGGameDistributed1.rootHardButton()
        {
            rootHardButton();
        }
        void ILGGameDistributed1.rootIntention(int intention)
        {
            rootIntention(intention);
        }
        void ILGGameDistributed1.rootCreatorEnter(LGMTable t)
        {
            rootCreatorEnter(t);
        }
        void ILGGameDistributed1.rootCreatorLeave(LGMError e)
        {
            rootCreatorLeave(e);
        }
        void ILGGameDistributed1.rootWaiterEnter(LGMError error, LGMTable table, LGData data)
        {
            rootWaiterEnter(error, table, data);
        }
        void ILGGameDistributed1.rootWaiterLeave(LGMError error)
        {
            rootWaiterLeave(error);
        }
        void ILGGameDistributed1.rootWatcherEnter(LGMError error, LGMTable table, LGData data)
        {
            rootWatcherEnter(error, table, data);
        }
        void ILGGameDistributed1.rootWatcherLeave(LGMError error)
        {
            rootWatcherLeave(error);
        }
        void ILGGameDistributed1.rootPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order)
        {
            rootPlayerAdd(error, place, order);
        }
        void ILGGameDistributed1.rootPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order)
        {
            rootPlayerDel(error, place, order);
        }
        void ILGGameDistributed1.rootWaiterAdd(LGMUser waiter)
        {
            rootWaiterAdd(waiter);
        }
        void ILGGameDistributed1.rootWaiterDel(LGMUser waiter)
        {
            rootWaiterDel(waiter);
        }
        void ILGGameDistributed1.rootPlayerAddToPlace(LGMPlace place, Dictionary<int, int> order)
        {
            rootPlayerAddToPlace(place, order);
        }
        void ILGGameDistributed1.rootPlayerDelFromPlace(LGMPlace place, Dictionary<int, int> order)
        {
            rootPlayerDelFromPlace(place, order);
        }
        void ILGGameDistributed1.rootWatcherAdd(LGMUser watcher)
        {
            rootWatcherAdd(watcher);
        }
        void ILGGameDistributed1.rootWatcherDel(LGMUser watcher)
        {
            rootWatcherDel(watcher);
        }
        void ILGGameDistributed1.rootGameAccept(LGMError error, LGMPlace place)
        {
            rootGameAccept(error, place);
        }
        void ILGGameDistributed1.rootTop(LGMError error, LGData top)
        {
            rootTop(error, top);
        }
        void ILGGameDistributed1.rootGameEnd(LGData data)
        {
            rootGameEnd(data);
        }
        void ILGGameDistributed1.rootError(LGMError error)
        {
            rootError(error);
        }
		#endregion LGGameWindowMajor
		
		//	Member LGGameBase
		string ILGGameDistributed2.gameHandle()
		{
			// Explicit ILGGameDistributed2 members forward in the same way to the inherited
			// getters and actions.
			return gameHandle();
		}
		int ILGGameDistributed2.roomId()
		{
			return roomId();
		}
		int ILGGameDistributed2.gameId()
		{
			return gameId();
		}
		int ILGGameDistributed2.gameTable()
		{
			return gameTable();
		}
		int ILGGameDistributed2.gameBet()
		{
			return gameBet();
		}
		int ILGGameDistributed2.gameFee()
		{
			return gameFee();
		}
		bool ILGGameDistributed2.isGameRun()
		{
			return isGameRun();
		}
		bool ILGGameDistributed2.isRoundRun()
		{
			return isRoundRun();
		}
		void ILGGameDistributed2.gameApplyConvention(LGMGameConvention convention)
		{
			gameApplyConvention(convention);
		}
		void ILGGameDistributed2.gamePlayerEnterToPlace()
		{
			gamePlayerEnterToPlace();
		}
		void ILGGameDistributed2.gamePlayerEnterToPlace(int pid)
		{
			gamePlayerEnterToPlace(pid);
		}
		void ILGGameDistributed2.gameWatcherEnter()
		{
			gameWatcherEnter();
		}
		void ILGGameDistributed2.gameAccept()
		{
			gameAccept();
		}
		///	actions can be after sending the request for a draw
		void ILGGameDistributed2.gameVotingDraw()
		{
			gameVotingDraw();
		}
		///	actions can be after sending the request for surrender
		void ILGGameDistributed2.gameVotingSurrender()
		{
			gameVotingSurrender();
		}
		///	who sent the request ends the voting by this
		void ILGGameDistributed2.gameVotingAccept()
		{
			gameVotingAccept();
		}
		///	players which received a request end the voting by this
		void ILGGameDistributed2.gameVotingDecline()
		{
			gameVotingDecline();
		}
		///	leave game
		void ILGGameDistributed2.gameDrop()
		{
			gameDrop();
		}
	}
}
