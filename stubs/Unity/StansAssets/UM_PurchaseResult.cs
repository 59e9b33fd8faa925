// Stand-in for Ultimate Mobile's purchase and billing results and the per-store receipt types.
public class UM_PurchaseResult
{
	public bool isSuccess;
	public UM_InAppProduct product;
	public GooglePurchaseTemplate Google_PurchaseInfo;
	public IOSStoreKitResult IOS_PurchaseInfo;
	public WP8PurchseResponce WP8_PurchaseInfo;
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
}

public class GooglePurchaseTemplate
{
	public string originalJson;
	public string token;
	public string signature;
}

public class IOSStoreKitResult
{
	public string Receipt;
}

public class WP8PurchseResponce
{
	public string receipt;
}

public class BillingResult
{
}
