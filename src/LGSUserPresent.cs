/*
 * Lets the player buy a gift for another user. onCreate finds the gift list and buy panel widgets
 * and reads the target user from the context. It builds gift cells from the user's present list,
 * or, when that list is null or empty, shows a wait modal, subscribes to the user's present list
 * event and requests the list, rebuilding in onPresentList. Touching a cell fills the buy panel
 * through setGiftToBuy and swaps the list for the panel. onBuyTouch swaps back and sends the
 * purchase; its reply, handled in onGift, adds the gift to the recipient and goes back a scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Views.UI;
using SELSALIO.Modals;
using SELSALIO.Models;

public class LGSUserPresent : SELSALIO.Common.Navigator.LGNavigatorScene
{
	protected UIScrollView m_scrollPresents;
	protected LGVObject m_groupBuy;
	protected UITable m_tablePresents;
    protected LGMUser m_user;
    protected List<LGVGiftCell> m_giftsView;
    protected UILabel m_presentName;
    protected UILabel m_presentPriceLabel;
    protected UILabel m_presentPrice;
    protected UILabel m_presentPeriodLabel;
    protected UILabel m_presentPeriod;
    /// <summary>
    /// Holds the unit count picked, as text. It starts at the gift's m_unitDef, and gift() turns it
    /// into an int.
    /// </summary>
    protected String m_presentPeriodSelected;
    protected LGVImagePresent m_presentIcon;
    protected UIInput m_presentText;
    /// <summary>
    /// Set by setGiftToBuy; onPriceTouch and gift() read it, so a cell must have been touched
    /// first.
    /// </summary>
    protected LGMGift m_selectedGift;
    public LGSUserPresent()
	{
	}
	
	public void prevwindow()
	{
		if (m_navigator.canDoBack())
		{
			LGApplication.app().navigator().sceneBack();
		}
	}

    /// <summary>
    /// Picker callback: the value is shown and the key is stored. The list built in onPriceTouch
    /// maps each number to itself, so both hold the same text.
    /// </summary>
    public void onPriceChange(String value, String key)
    {
        m_presentPeriod.text = value;
        m_presentPeriodSelected = key;
    }

    public void onPriceTouch()
    {
        Dictionary<string, string> list = new Dictionary<string, string>();
        // Both bounds are offered: min 1 and max 5 gives "1" to "5". If min is above max, the
        // picker is empty.
        for (int i = m_selectedGift.m_unitMin; i <= m_selectedGift.m_unitMax; i++)
        {
            String num = i.ToString();
            list.Add(num, num);
        }
        LGVSinglePicker picker = LGCommon.StringPickerShow("Picker/LGVPicker", list, onPriceChange) as LGVSinglePicker;
        // Preselects the current period, so the picker opens at the value shown in the panel.
        picker.selectedItem = m_presentPeriodSelected;
    }

    /// <summary>
    /// The wait modal is hidden first, so it clears on failure too. A transport error (m_error
    /// above zero) or a server error returns early and leaves the scene open. On success, the
    /// reply's gift node is parsed and added to its recipient, m_userTo.
    /// </summary>
    public void onGift(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide();
        LGSessionRequest r = (LGSessionRequest)e.m_data;
        if (e.m_error > 0 || r.isError()) return;

        LGData data = r.msg();
        LGMUserGift ug = LGMUserGift.giftFromData(data.node("gift"));
        ug.m_userTo.giftAdd(ug);
        LGApplication.app().navigator().sceneBack();
    }

    protected void gift()
    {
        LGApplication.app().modalmanager().modalWaitShow();
        LGData data = LGData.lgData("data");
        data.nodeAdd("gift");
        data.attrAddInt("gift.gift", m_selectedGift.m_id);
        // The period sent is the picked count times the gift's m_unit: picking "3" with m_unit 2
        // sends 6.
        data.attrAddInt("gift.period", LGCommon.stringToInt(m_presentPeriodSelected)*m_selectedGift.m_unit);
        data.attrAddInt("gift.user_from", LGMUser.lgMe().m_id);
        data.attrAddInt("gift.user_to", m_user.m_id);
        // The message text is URL-encoded before it goes into the request.
        data.attrAddStr("gift.info", LGCommon.urlEncode(m_presentText.value));
        // onGift receives the response event for this request.
        LGApplication.app().session().sendProxy("/user/gift/buy", data, this, onGift);
    }

    public void onBuyTouch()
    {
        // Hides the buy panel and shows the list again before the request starts, behind the wait
        // modal.
        onCancelTouch();
        gift();
    }

    public void onCancelTouch()
    {
        m_scrollPresents.gameObject.SetActive(true);
        m_groupBuy.gameObject.SetActive(false);
    }
    public void onTextEnd()
    {
    }

    public void onTextChange()
    {
    }
    protected void setGiftToBuy(LGMGift g)
    {
        m_selectedGift = g;
        // Clears the icon before the download starts, so the previous gift's image does not linger
        // while the new one loads.
        m_presentIcon.setImage(null);
        m_presentIcon.presentDownloadfromHttp(m_selectedGift);
        m_presentName.text = m_selectedGift.m_name;
        m_presentPeriod.text = m_selectedGift.m_unitDef.ToString();
        m_presentPeriodLabel.text = localizable("gifts.period_days", "Valid days:");
        m_presentPrice.text = LGCommon.moneyFormatted(m_selectedGift.m_unitPrice);
        m_presentPriceLabel.text = localizable("gifts.price_points", "Price points:");
        m_presentPeriodSelected = m_selectedGift.m_unitDef.ToString();
        // Each newly selected gift starts with an empty message.
        m_presentText.value = String.Empty;
    }

    public void onGiftCellTouch(LGMGift g)
    {
        setGiftToBuy(g);
        m_scrollPresents.gameObject.SetActive(false);
        m_groupBuy.gameObject.SetActive(true);
    }

    /// <summary>
    /// Creates a cell prefab under the table, matches its width to the body and routes its touch to
    /// onGiftCellTouch. Every BoxCollider on the cell's root gets a UIDragScrollView that points at
    /// the present list, so a drag that starts on a cell scrolls the list.
    /// </summary>
    protected LGVGiftCell createGiftCell(LGMGift gift)
    {
        GameObject giftPrefab = Resources.Load(LGApplication.getPathToPrefab("LGVGiftCell")) as GameObject;
        GameObject giftObject = NGUITools.AddChild(m_tablePresents.gameObject, giftPrefab);
        UIWidget giftWidget = giftObject.GetComponent<UIWidget>();
        giftWidget.width = m_body.width;

        LGVGiftCell giftView = giftObject.GetComponent<LGVGiftCell>();
        giftView.setGift(gift);
        giftView.onGiftCellTouch = onGiftCellTouch;
        giftWidget.transform.localPosition = new Vector3(0.0f, -200.0f, 0.0f);
        BoxCollider[] boxes = giftObject.GetComponents<BoxCollider>();
        foreach(BoxCollider col in boxes) 
        {
            NGUITools.AddMissingComponent<UIDragScrollView>(col.gameObject).scrollView = m_scrollPresents;
        }
        return giftView;
    }

    /// <summary>
    /// The first call creates the view list. Later calls destroy the existing cell objects and
    /// clear the list, then build one cell per entry of m_presentList, in order. Finally the table
    /// is laid out and the scroll is reset.
    /// </summary>
    protected void reloadData()
    {
        if (m_giftsView == null)
        {
            m_giftsView = new List<LGVGiftCell>();
        }
        else
        {
            foreach (LGVGiftCell view in m_giftsView)
            {
                NGUITools.Destroy(view.gameObject);
            }
            m_giftsView.Clear();
        }

        for (int i = 0; i < m_user.m_presentList.Count; ++i)
        {
            LGVGiftCell giftView = createGiftCell(m_user.m_presentList[i]);
            m_giftsView.Add(giftView);
        }

        m_tablePresents.Reposition();
        m_tablePresents.repositionNow = true;
        m_scrollPresents.ResetPosition();
    }
    /// <summary>
    /// Hides the wait modal either way; on error the table stays as it was.
    /// </summary>
    public void onPresentList(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide();
        if (e.m_error > 0) return;
        reloadData();
	}

	public override void onEventNavbarBackTouch(System.Object o)
	{
		LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
		{
			LGApplication.log("LGSRules Event", e.m_sender.ToString() + e.m_name);
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	public override void onEventProfileTouch(System.Object o)
	{
        LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventProfileTouch)
		{
            m_navigator.sceneLoadWithAnimForw("LGSProfile");
			LGApplication.log ("LGSGame Event", e.m_sender.ToString() + e.m_name);
		}
	}
	
	public override void onEventBankTouch(System.Object o)
	{
        LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventBankTouch)
		{
            m_navigator.sceneLoadWithAnimForw("LGSBank");
			LGApplication.log ("LGSProfile Event", e.m_sender.ToString() + e.m_name);
		}
	}
	
	protected override void onCreate()
	{
		LGApplication.log("<color=green>Create " + this.GetType().ToString() + "</color>");

		loadNavbar("LGVNavbar", true);
		LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
		navbar.caption = this.localizable("gifts.titlePresent", "Buy gift");
		navbar.backButtonVisible = true;
		navbar.bankButtonVisible = false;
		navbar.headerButtonVisible = false;
		navbar.notificationButtonVisible = true;
		navbar.optionButtonVisible = false;

		loadToolbar("LGVToolbar", false);
        m_groupBuy = find<LGVObject>("PresentBuy");
        m_scrollPresents = find<UIScrollView>("PresentList");
        m_tablePresents = find<UITable>();

        m_presentIcon = LGVImagePresent.imagePresent(m_groupBuy.find<UIWidget>("Icon"), "ui_gift_unknown");
        m_presentName = m_groupBuy.find<UILabel>("Name");
        m_presentPeriod = m_groupBuy.find<UILabel>("Period");
        m_presentPeriodLabel = m_groupBuy.find<UILabel>("PeriodLabel");
        m_presentPrice = m_groupBuy.find<UILabel>("Price");
        m_presentPriceLabel = m_groupBuy.find<UILabel>("PriceLabel");
        m_presentText = m_groupBuy.find<UIInput>("Text");
        m_groupBuy.find<UIButton>("Buy").GetComponentInChildren<UILabel>().text = localizable("gifts.buy", "Buy");
        m_groupBuy.find<UIButton>("Cancel").GetComponentInChildren<UILabel>().text = localizable("gifts.buy_cancel", "Cancel");
        m_presentText.GetComponentInChildren<UILabel>().text = String.Empty;

        // With a context that is not an LGMUser, m_user is null and the avatar, nick and list
        // setup are skipped, leaving an empty table.
        m_user = m_context as LGMUser;
        if (m_user != null)
        {

            LGVAvatar b = LGVAvatar.avatar(m_groupBuy.find<UIWidget>("Avatar"));
            b.avatarDownloadfromHttp(m_user.m_avatarUrlDownload);
            m_groupBuy.find<LGVObject>("Nick").find<UILabel>().text = m_user.m_nick;
            // Fetches only when the list is missing or empty, so a user with no presents is
            // requested again each time the scene is created.
            if (m_user.m_presentList == null || m_user.m_presentList.Count == 0)
            {
                LGApplication.app().modalmanager().modalWaitShow();
                eventSign(m_user.eventPresentList, onPresentList);
                LGApplication.app().storage().giftList(m_user.m_id);
            }
            else
            {
                reloadData();
            }
        }
        // Runs on every path; when the list is being fetched, the table is still empty here.
        m_tablePresents.Reposition();
        m_tablePresents.repositionNow = true;
        m_scrollPresents.ResetPosition();
        // The buy panel starts hidden until a gift cell is touched.
        m_groupBuy.gameObject.SetActive(false);
	}
	
	protected override void onEnter()
	{
		LGApplication.log("<color=green>Enter " + this.GetType().ToString() + "</color>");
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
	}
	
	protected override void onLeave()
	{
		LGApplication.log("<color=green>Leave " + this.GetType().ToString() + "</color>");
		// Drops every event subscription this scene holds, undoing the eventSign calls made in
		// onEnter.
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	protected override void onDestroy()
	{
		LGApplication.log("<color=green>Destroy " + this.GetType().ToString() + "</color>");
	}
}
