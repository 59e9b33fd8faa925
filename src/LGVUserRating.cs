/*
 * Shows a three-level star rating by enabling one filled and one empty widget per value; the value
 * is kept so onStart can apply what was set before the widgets were found.
 */
using UnityEngine;
using LG;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Net;
using SELSALIO.Common.Events;

public class LGVUserRating : LGVObject
{
	protected UIWidget m_rate1;
	protected UIWidget m_rate2;
	protected UIWidget m_rate3;

	protected UIWidget m_norate1;
	protected UIWidget m_norate2;
	protected UIWidget m_norate3;
	
	protected int lastValue;
	protected bool hidden;

	protected LGVUserRating()
	{

	}
	
	static public LGVUserRating attachToObject(UIWidget widg) {
		return widg.gameObject.AddComponent<LGVUserRating>();
	}

	public override void onStart()
	{
		m_rate1 = this.find<UIWidget>("Rate1");
		m_rate2 = this.find<UIWidget>("Rate2");
		m_rate3 = this.find<UIWidget>("Rate3");

		m_norate1 = this.find<UIWidget>("norate1");
		m_norate2 = this.find<UIWidget>("norate2");
		m_norate3 = this.find<UIWidget>("norate3");

		setRating(lastValue);
	}

	/// <summary>
	/// n selects Rate n and norate 3-n: n=2 shows Rate2 and norate1, n=3 only Rate3, n=0 only
	/// norate3; other values hide all.
	/// </summary>
	public void setRating(int n)
	{
		lastValue = n;
		if(m_rate1) m_rate1.gameObject.SetActive( n==1 );
		if(m_rate2) m_rate2.gameObject.SetActive( n==2 );
		if(m_rate3) m_rate3.gameObject.SetActive( n==3 );

		if(m_norate1) m_norate1.gameObject.SetActive(n==2);
		if(m_norate2) m_norate2.gameObject.SetActive(n==1);
		if(m_norate3) m_norate3.gameObject.SetActive(n==0);

	}
}
