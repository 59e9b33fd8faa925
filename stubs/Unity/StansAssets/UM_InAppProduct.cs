// Stand-in for Ultimate Mobile's UM_InAppProduct and its store templates (the store has no prices: 0 USD).
public class UM_InAppProduct
{
	public string id;
	public string AndroidId;
	public string IOSId;
	public string WP8Id;

	/// <summary>
	/// Each read makes a new template, titled with the id and with an empty description.
	/// </summary>
	public UM_InAppProductTemplate template
	{
		get { return new UM_InAppProductTemplate { id = id, title = id, description = "", price = "0" }; }
	}

	public GoogleProductTemplate AndroidTemplate
	{
		get { return new GoogleProductTemplate(); }
	}

	public IOSProductTemplate IOSTemplate
	{
		get { return new IOSProductTemplate(); }
	}
}

public class UM_InAppProductTemplate
{
	public string id;
	public string title;
	public string description;
	public string price;
}

public class GoogleProductTemplate
{
	public long PriceAmountMicros;
	public string PriceCurrencyCode = "USD";
}

public class IOSProductTemplate
{
	public string CurrencyCode = "USD";
}
