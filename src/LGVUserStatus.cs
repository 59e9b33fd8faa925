/*
 * Shows a user's account status as one of five sprites found by name; the last value is stored and
 * reapplied in onStart. statusRamka builds the view from a prefab sized to a placeholder widget.
 */
using UnityEngine;
using LG;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Net;
using SELSALIO.Common.Events;

public class LGVUserStatus : LGVObject
{
	protected UISprite m_statusStandart;
	protected UISprite m_statusClub;
	protected UISprite m_statusVip;
	protected UISprite m_statusGold;
	protected UISprite m_statusPlat;
	protected int m_status = -1;

	protected LGVUserStatus()
	{
		
	}

	static public LGVUserStatus attachToObject(UIWidget widg) {
		return widg.gameObject.AddComponent<LGVUserStatus>();
	}

	public static LGVUserStatus statusRamka(UIWidget parent)
	{
		// The prefab root must hold both LGVUserStatus and UIWidget.
		Object ramkaObj = Resources.Load( LGApplication.getPathToPrefab("User/LGVUserStatusRamka") );
		GameObject go = NGUITools.AddChild(parent.gameObject , ramkaObj  as GameObject  );
		
		LGVUserStatus __ramka = go.GetComponent<LGVUserStatus>();
		
		UIWidget __widget = go.GetComponent<UIWidget>();
		__widget.width = parent.width;
		__widget.height = parent.height;
		
		return __ramka;
	}

	/// <summary>
	/// Status 1 to 5 picks standard, club, vip, gold or plat in that order; any other value, such
	/// as the -1 LGVUser sets while loading, hides them all.
	/// </summary>
	public void setStatus(int status)
	{
		m_status = status;
		if(m_statusStandart) m_statusStandart.gameObject.SetActive(status == 1);
		if(m_statusClub) m_statusClub.gameObject.SetActive(status == 2);
		if(m_statusVip) m_statusVip.gameObject.SetActive(status == 3);
		if(m_statusGold) m_statusGold.gameObject.SetActive(status == 4);
		if(m_statusPlat) m_statusPlat.gameObject.SetActive(status == 5);
	}

	public override void onStart()
	{
		m_statusStandart = this.find<UISprite>("StatusStandart");
		m_statusClub = this.find<UISprite>("StatusClub");
		m_statusVip = this.find<UISprite>("StatusVip");
		m_statusGold = this.find<UISprite>("StatusGold");
		m_statusPlat = this.find<UISprite>("StatusPlat");
		
		setStatus(m_status);
	}

}
