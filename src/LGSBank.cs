/*
 * Runs the bank screen: it asks the shared bank for its store and rebuilds a three-section list
 * from the reply. onEnter subscribes the navbar, toolbar and bank events, then either creates the
 * list, whose load callback requests the store, or requests the store at once when the list
 * already exists. onBankLoad clears the old sections and refills the free, action and buy sections
 * through createcell. Cell taps arrive in onSelect, and onLeave stops cell timers and empties the
 * list for the next entry.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Views.UI;
using SELSALIO.Common;
using SELSALIO.Common.LGV3D;
using SELSALIO.Common.UI;
using SELSALIO.Common.File;
using SELSALIO.Bank;
using SELSALIO.Models;
using SELSALIO.Views.Bank;

public class LGSBank : LGNavigatorScene
{
	/// <summary>
	/// Indexes of the three list sections, matching the order in which onBankLoad adds their
	/// headers.
	/// </summary>
	private const int							sectionFree = 0;
	private const int							sectionAction = 1;
	private const int							sectionBuy = 2;
	private List<GameObject>					cels;
	private	LGBank								m_bank;
	private ArrayList  							m_buys;

	/// <summary>
	/// Created on the first onEnter and kept across entries; onLeave only removes its sections.
	/// </summary>
	private	LGVListSectioned	 				m_list;


	public LGSBank()
	{}

	public void prevwindow()
	{
		if(m_navigator.canDoBack())
		LGApplication.app().navigator().sceneBack();
	}

	public void onInfoTouch()
	{
		if(m_navigator.canDoBack()){
		LGApplication.log("LGSBank", "onInfoTouch");
		m_navigator.sceneLoadWithAnimForw("LGSHelp");}
	}

	public override void onEventNavbarBackTouch( object o )
	{
		LGEvent e = (LGEvent)o;

		if ( e.m_name == ( (LGVNavBarLobby) m_navbar ).eventBackTouch )
		{
			LGApplication.log( "LGSBank Event", e.m_sender.ToString() + e.m_name );
			LGApplication.app().navigator().sceneBack();
		}
	}

	public override void onEventNavbarBankTouch( object o )
	{
		LGEvent e = (LGEvent)o;

		if ( e.m_name == ( (LGVNavBarLobby) m_navbar ).eventBankTouch )
		{
			LGApplication.log( this.name + " Event", e.m_sender.ToString() + e.m_name );
		}
	}

	public override void onEventProfileTouch( object o )
	{
		LGEvent e = (LGEvent)o;

		if ( e.m_name == ( (LGVToolBarLobby) m_toolbar ).eventProfileTouch )
		{
			m_navigator.sceneLoadWithAnimForw("LGSProfile");
			LGApplication.log( "LGSBank Event", e.m_sender.ToString() + e.m_name );
		}
	}

	/// <summary>
	/// Callback passed to the list constructor; the wait modal it shows stays up until onBankLoad
	/// or onWake hides it.
	/// </summary>
	protected		void ListLoaded(LGEvent e)
	{
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		m_bank.getStore();
	}

	private void onBankBuyFinished(LGEvent e)
	{
		logMsg("onBankGetPointsOk");

		m_list.deselectCell();
	}
	
	/// <summary>
	/// Unlike onBankBuyFinished, which only clears the selection, this also requests the store
	/// again under the wait modal.
	/// </summary>
	private void onBankGetPointsOk(LGEvent e)
	{
		logMsg("onBankGetPointsOk");
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		m_bank.getStore();
		m_list.deselectCell();

	}

	private void onBankLoad(LGEvent e)
	{
		// The wait modal is hidden before the error check, so a failed load leaves the current
		// list in place with no spinner.
		m_bank.stopLoading();
		LGApplication.app().modalmanager().modalWaitHide(true);

		if (e.m_error != 0)
		{
			return;
		}

		m_buys = e.m_data as ArrayList;

		LGApplication.log("LGSBank OnBankLoad " + (m_buys.Count).ToString());

		for (int i = 0; i < m_list.countInSection (sectionFree); i++) // чистка таймеров
		{
			LGVBankBuyCell bc = m_list.cellInSectionAt(sectionFree, i) as LGVBankBuyCell;
			bc.stop();
		}

		m_list.beginModify();
		
		//добавляем заголовки блока

		if(m_list.sectionsCount() > 0)
		{
			// Sections are removed from the highest index down, which keeps sectionAction and
			// sectionFree pointing at their sections even if removal renumbers the ones after it.
			m_list.removeSection(sectionBuy);
			m_list.removeSection(sectionAction);
			m_list.removeSection(sectionFree);
		}

		LGVBankSectionHeader a = LGVBankSectionHeader.create(m_list);

		a.setTitle(localizable ("bank.bankSectionFree", "jjjj"));
		m_list.addLastSection (a);
		a = LGVBankSectionHeader.create(m_list);
		a.setTitle(localizable ("bank.bankSectionAction", "jjjj"));
		m_list.addLastSection (a);
		a = LGVBankSectionHeader.create(m_list);
		a.setTitle(localizable ("bank.bankSectionBuy", "jjjj"));
		m_list.addLastSection (a);
		// The order of m_buys matters only within the action and free sections and among buy cells
		// with equal amounts.
		for (int i = 0; i < m_buys.Count; i++)
		{
			createcell(m_buys[i] as LGMBuy);
		}

		m_list.endModify();
	}

	/// <summary>
	/// Places one store item in a section by its cell type and returns false only for the item with
	/// id 10007, which gets no cell.
	/// </summary>
	private bool createcell(LGMBuy lgmbuy)
	{
		if(lgmbuy.m_id == 10007)
			return false;

		LGVBankBuyCell cel 							= LGVBankBuyCell.create( (LGVList)  m_list, lgmbuy);
		cel.m_bank									= this;
		// Action and bonus cells are appended to the action section, simple cells are sorted into
		// the buy section, and any other type goes to the free section: amount 2500 at index 1
		// when m_list.count() is above 1, amount 5000 first, anything else last.
		if(cel.m_type == LGVBankBuyCell.LGVBankCellType.LGVBankActionCell
		   || cel.m_type == LGVBankBuyCell.LGVBankCellType.LGVBankBonusCell)
		{ //бонусы и акции просто убираем вниз сами
			m_list.addLastInSection ( cel, sectionAction);
		}
		else if (cel.m_type == LGVBankBuyCell.LGVBankCellType.LGVBankSimpleCell)
		{ //сортируем по суммам
			// Keeps the buy section in ascending amount. The new cell goes before the first cell
			// with a larger amount, so equal amounts keep their arrival order: with 100, 500 and
			// 1000 present, a new 500 goes in at index 2, after the existing 500.
			for( int i = 0 ; i < m_list.countInSection(sectionBuy) ; i++)
			{
				if (lgmbuy.m_amount < ((LGVBankBuyCell) m_list.cellInSectionAt(sectionBuy, i)).model().m_amount)
				{
					m_list.addInSection( cel , sectionBuy, i);
					return true;
				}
			}
			m_list.addLastInSection ( cel, sectionBuy);

		}
		else if (lgmbuy.m_amount == 2500 && m_list.count() > 1)
		{ // только если акций нет
			m_list.addInSection( cel , sectionFree, 1); 
		}
		else if (lgmbuy.m_amount == 5000)
		{
			m_list.addFirstInSection( cel , sectionFree);
		}
		else
		{ //тупо ставим в конец
			m_list.addLastInSection ( cel, sectionFree);
		}

		return true;
	}

	public void  onSelect(LGVBankBuyCell b)
	{
		// An unavailable item only clears the selection, and nothing is bought.
		if(!b.model().m_available)
		{
			m_list.deselectCell();
			return;
		}

		// Model types 2 and 12 go through buyFeature, and every other type goes through
		// getFeature; both are keyed by the product id string.
		if(b.model().m_type == 2 || b.model().m_type == 12)
			m_bank.buyFeature(b.model().m_productId);
		else
			m_bank.getFeature(b.model().m_productId);

		// This runs after the feature call. For product 10003 it opens the bank's review URL and
		// saves "1" under a path made of userData and the app version, then the current user's id,
		// then review.
		if(b.model().m_productId == "10003")  // Залить ссылку на игру в апстор.
		{Application.OpenURL(m_bank.m_urlReview);
			LGFileString rfile = new LGFileString();
			rfile.contentStringSet("1");
			rfile.save("userData" + LGApplication.app().version() + "/" + LGMUser.lgMe().m_id.ToString() +"/review"); } // запись в файл.
	}

	protected override void onCreate( )
	{
		LGApplication.log( "<color=green>Create " + this.GetType().ToString() + "</color>");

		loadNavbar("LGVNavbar", true);

		LGVNavBarLobby f = (LGVNavBarLobby)m_navbar; 
		f.caption 					= localizable("bank.titleBank", "jjjj");
		f.backButtonVisible 		= true;
		f.bankButtonVisible			= false;
		f.headerButtonVisible		= false;
		f.notificationButtonVisible	= true;
		f.optionButtonVisible 		= false;

		loadToolbar("LGVToolbar", false);
		// подключаем банк
		m_bank = LGApplication.app().bank();
	}

	protected override void onEnter( )
	{
		LGApplication.app().tracker().gaTrackEvent("bank_enter","",0);
		LGApplication.log( "<color=green>Enter " + this.GetType().ToString() + "</color>");

		eventSign( ( (LGVNavBarLobby) m_navbar ).eventBackTouch, onEventNavbarBackTouch );
		eventSign( ( (LGVNavBarLobby) m_navbar ).eventBankTouch, onEventNavbarBankTouch );
		eventSign( ( (LGVNavBarLobby) m_navbar ).eventHeaderTouch, onEventNavbarHeaderTouch );
		eventSign( ( (LGVNavBarLobby) m_navbar ).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch );
		eventSign( ( (LGVNavBarLobby) m_navbar ).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch );
		eventSign( ( (LGVNavBarLobby) m_navbar ).eventNotificationMailTouch, onEventNavbarNotificationMailTouch );
		eventSign( ( (LGVNavBarLobby) m_navbar ).eventOptionsTouch, onEventNavbarOptionsTouch );
		eventSign( ( (LGVToolBarLobby) m_toolbar ).eventHelpTouch, onEventHelpTouch );
		eventSign( ( (LGVToolBarLobby) m_toolbar ).eventProfileTouch, onEventProfileTouch );
		eventSign( ( (LGVToolBarLobby) m_toolbar ).eventBankTouch, onEventBankTouch );

		LGApplication.app().manager().eventSign( this, "LGEventBankLoaded", onBankLoad );
		LGApplication.app().manager().eventSign( this, "LGEventBankGetPointsOk", onBankGetPointsOk );
		LGApplication.app().manager().eventSign( this, "LGBankPurchaseFinished", onBankBuyFinished );

		// The first entry builds the list and lets ListLoaded fetch the store; later entries reuse
		// the list and fetch the store at once.
		if(m_list == null)
			m_list = new LGVListSectioned (this,
			                               "Content",
			                               ListLoaded);
		else
		{
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			m_bank.getStore();
			
		}
	}

	protected override void onLeave()
	{
		LGApplication.log("<color=green>Leave " + this.GetType().ToString() + "</color>");

		LGApplication.app().manager().eventUnsignAll(this);
		// Only the cells in the free section have their timers stopped, and this happens before
		// the sections are removed.
		for (int i = 0; i < m_list.countInSection (sectionFree); i++) // чистка таймеров
			((LGVBankBuyCell) m_list.cellInSectionAt(sectionFree, i)).stop();
		
		if(m_list.sectionsCount() > 0)
		{
			m_list.removeSection(sectionBuy);
			m_list.removeSection(sectionAction);
			m_list.removeSection(sectionFree);
		}
	}

	protected override void onDestroy()
	{
		LGApplication.log("<color=green>Destroy " + this.GetType().ToString() + "</color>");
	}

	protected override void onWake()
	{
		LGApplication.app().modalmanager().modalWaitHide(true);
	}
}
