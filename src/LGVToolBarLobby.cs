using UnityEngine;

/// <summary>
/// Bottom bar of the "LGVToolbar" prefab: profile, bank and help buttons, each sending this bar's
/// own event.
/// </summary>
public class LGVToolBarLobby : LGVObject
{
	public string eventProfileTouch { get { return "/event/toolbar/profile/" + m_uniqueId; } }
	public string eventBankTouch { get { return "/event/toolbar/bank/" + m_uniqueId; } }
	public string eventHelpTouch { get { return "/event/toolbar/help/" + m_uniqueId; } }

	public void onProfileTouch()
	{
		eventSend(eventProfileTouch, null, 0);
	}

	public void onBankTouch()
	{
		eventSend(eventBankTouch, null, 0);
	}

	public void onHelpTouch()
	{
		eventSend(eventHelpTouch, null, 0);
	}
}
