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
	public bool m_needMailNotify = true;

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
		find<UIWidget>("MailNotify").gameObject.SetActive(m_MailNotify && m_needMailNotify);
	}

	public override void onStart()
	{
		eventSign(LGSession.eventBalance, onBalance);
		onBalance(null);
		showNotification();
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
		eventSend(eventNotificationAwardTouch, null, 0);
	}

	public void onNotificationGiftTouch()
	{
		eventSend(eventNotificationGiftTouch, null, 0);
	}

	public void onNotificationMailTouch()
	{
		eventSend(eventNotificationMailTouch, null, 0);
	}
}
