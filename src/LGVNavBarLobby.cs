/*
 * Keeps a top bar in step with the session and with incoming contact news. onStart signs the
 * balance and contact events and draws the balance and badges once. The contact handler only sets
 * static flags shared by every bar, and Update redraws the badges whenever their combined state
 * changes. Each button handler turns a touch into an event whose name ends in this bar's id, so a
 * scene must take the names from the bar it listens to.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;

/// <summary>
/// Top bar of the "LGVNavbar" prefabs. Each button's handler sends this bar's own event, which the
/// scene compares with e.m_name. The bank button shows the balance.
/// </summary>
public class LGVNavBarLobby : LGVObject
{
	/// <summary>
	/// The mail badge shows while a mail is unread and this bar wants it.
	/// </summary>
	public static bool m_MailNotify = false;
	/// <summary>
	/// Static, so every bar in any scene reads and clears the same gift and award flags.
	/// </summary>
	public static bool m_GiftNotify = false;
	public static bool m_AwardNotify = false;
	/// <summary>
	/// Set false on a bar that should never show the mail badge; the shared mail flag itself is
	/// left as it is.
	/// </summary>
	public bool m_needMailNotify = true;
	/// <summary>
	/// Bit mask of the badges last drawn: mail 1, gift 2, award 4. The start value -1 matches no
	/// mask, so the first Update always redraws.
	/// </summary>
	protected int m_shown = -1;

	/// <summary>
	/// The id keeps names apart between bars, e.g. the back event of bar 7 is
	/// "/event/navbar/back/7".
	/// </summary>
	public string eventBackTouch { get { return "/event/navbar/back/" + m_uniqueId; } }
	public string eventBankTouch { get { return "/event/navbar/bank/" + m_uniqueId; } }
	public string eventHeaderTouch { get { return "/event/navbar/header/" + m_uniqueId; } }
	public string eventOptionsTouch { get { return "/event/navbar/options/" + m_uniqueId; } }
	public string eventNotificationAwardTouch { get { return "/event/navbar/notification/award/" + m_uniqueId; } }
	public string eventNotificationGiftTouch { get { return "/event/navbar/notification/gift/" + m_uniqueId; } }
	public string eventNotificationMailTouch { get { return "/event/navbar/notification/mail/" + m_uniqueId; } }

	public string caption
	{
		set { find<UILabel>("Caption").text = value; }
	}

	public bool backButtonVisible
	{
		set { find<UIButton>("Back").gameObject.SetActive(value); }
	}

	public bool bankButtonVisible
	{
		set { find<UIButton>("Bank").gameObject.SetActive(value); }
	}

	public bool headerButtonVisible
	{
		set { find<UIButton>("Header").gameObject.SetActive(value); }
	}

	public bool notificationButtonVisible
	{
		set { find<UIWidget>("Notification").gameObject.SetActive(value); }
	}

	public bool optionButtonVisible
	{
		set { find<UIButton>("Options").gameObject.SetActive(value); }
	}

	public void showNotification()
	{
		notify("MailNotify", m_MailNotify && m_needMailNotify);
		notify("GiftNotify", m_GiftNotify);
		notify("AwardNotify", m_AwardNotify);
	}

	protected void notify(string name, bool on)
	{
		UIWidget badge = find<UIWidget>(name);
		badge.gameObject.SetActive(on);
		// The label is found even when inactive; a badge without a label is only switched on or
		// off.
		UILabel label = badge.GetComponentInChildren<UILabel>(true);
		if (label != null)
			label.text = on ? "new" : string.Empty;
	}

	public override void onStart()
	{
		// Both signs are dropped in OnDestroy through eventUnsignAll.
		eventSign(LGSession.eventBalance, onBalance);
		eventSign(LGApplication.app().contact().eventName(), onContact);
		// Fills the bank label without waiting for the first balance event. The balance is divided
		// by 100 here, as in LGVProfile.fillCard.
		onBalance(null);
		showNotification();
	}

	/// <summary>
	/// A message, a present or an award that arrives lights its badge on every bar.
	/// </summary>
	void onContact(LGEvent e)
	{
		// The contact event's data must be an LGContactMessage, or the cast throws. Only the flags
		// change here; Update draws them.
		LGContactMessage message = (LGContactMessage)e.m_data;
		if (message.m_type == LGContactMessage.typeUserMessage())
			m_MailNotify = true;
		if (message.m_type == LGContactMessage.typeUserGift())
			m_GiftNotify = true;
		if (message.m_type == LGContactMessage.typeUserAward())
			m_AwardNotify = true;
	}

	// The badges follow the flags, which any scene may clear.
	void Update()
	{
		// For example, mail and award lit gives 1 + 4 = 5. Mail counts only while this bar wants
		// it.
		int shown = (m_MailNotify && m_needMailNotify ? 1 : 0) + (m_GiftNotify ? 2 : 0) + (m_AwardNotify ? 4 : 0);
		if (shown != m_shown)
			showNotification();
		m_shown = shown;
	}

	void onBalance(LGEvent e)
	{
		find<UIButton>("Bank").GetComponentInChildren<UILabel>(true).text = LGCommon.moneyFormatted(LGApplication.app().session().balance() / 100);
	}

	public void onBackTouch()
	{
		eventSend(eventBackTouch, null, 0);
	}

	public void onBankTouch()
	{
		eventSend(eventBankTouch, null, 0);
	}

	public void onHeaderTouch()
	{
		eventSend(eventHeaderTouch, null, 0);
	}

	public void onOptionsTouch()
	{
		eventSend(eventOptionsTouch, null, 0);
	}

	public void onNotificationAwardTouch()
	{
		// Clearing the shared flag hides this badge on every bar at their next Update.
		m_AwardNotify = false;
		eventSend(eventNotificationAwardTouch, null, 0);
	}

	public void onNotificationGiftTouch()
	{
		m_GiftNotify = false;
		eventSend(eventNotificationGiftTouch, null, 0);
	}

	public void onNotificationMailTouch()
	{
		eventSend(eventNotificationMailTouch, null, 0);
	}
}
