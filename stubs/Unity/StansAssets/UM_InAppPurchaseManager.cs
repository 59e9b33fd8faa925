// Stand-in for Ultimate Mobile's UM_InAppPurchaseManager: the store connects, every purchase comes back unpaid.
using System;
using UnityEngine;

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
	public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;
	public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;

	public bool IsInited { get; private set; }

	public void Init()
	{
		Engine.post(() =>
		{
			IsInited = true;
			OnBillingConnectFinishedAction?.Invoke(new UM_BillingConnectionResult { isSuccess = true });
		});
	}

	public void Purchase(string id)
	{
		// An id missing from UltimateMobileSettings gets a product carrying only that id.
		UM_InAppProduct product = UltimateMobileSettings.Instance.InAppProducts.Find(p => p.id == id) ?? new UM_InAppProduct { id = id };
		Engine.post(() => OnPurchaseFlowFinishedAction?.Invoke(new UM_PurchaseResult { product = product }));
	}
}
