// Stand-in for Android Native's AndroidInAppPurchaseManager: an empty inventory (nothing ever purchased).
using System;
using UnityEngine;

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public static event Action<BillingResult> ActionProductConsumed;

	public AndroidInventory Inventory { get; } = new AndroidInventory();

	/// <summary>
	/// Reports every consume, for any id, in the next frame.
	/// </summary>
	public void Consume(string id)
	{
		Engine.post(() => ActionProductConsumed?.Invoke(new BillingResult()));
	}
}

public class AndroidInventory
{
	public bool IsProductPurchased(string id)
	{
		return false;
	}

	public GooglePurchaseTemplate GetPurchaseDetails(string id)
	{
		return null;
	}
}
