// Stand-in for the game's server: the bank's payment.cgi (protocol.md §4.4 H4-H6): the store, free coins, receipts.
using System.Net;
using System.Xml.Linq;
using static Xml;

class BankItem
{
    // Type 1 free, 7 subscribe (a bonus), 12 a paid store product. Amounts and prices in hundredths.
    public int Id, Type, Amount, Price;
    public string ProductId, Title, Url = "";
    public long MinBalance;
    public TimeSpan Period;

    public BankItem(int id, int type, string productId, string title, int amount, int price = 0, long minBalance = 0, double hours = 0)
    {
        Id = id; Type = type; ProductId = productId; Title = title; Amount = amount; Price = price; MinBalance = minBalance;
        Period = hours > 0 ? TimeSpan.FromHours(hours) : TimeSpan.MaxValue;
    }
}

static class Bank
{
    const long Always = 1_000_000_000;

    // The catalogue: free coins (a daily bonus, a top-up when the balance is under 50.00, the review), a bonus, paid coins.
    static readonly List<BankItem> Items = new()
    {
        new(1, 1, "10001", "Daily bonus", 5000, minBalance: Always, hours: 24),
        new(2, 1, "10002", "Top up when low", 2500, minBalance: 5000, hours: 1),
        new(3, 1, "10003", "Review the game", 10000, minBalance: Always) { Url = "https://play.example/store/apps/details?id=nardi_and" },
        new(4, 7, "10004", "Subscribe to the news", 10000),
        new(11, 12, "coins_1000", "1 000 coins", 100000, price: 99),
        new(12, 12, "coins_5000", "5 000 coins", 500000, price: 399),
        new(13, 12, "coins_20000", "20 000 coins", 2000000, price: 1299),
    };

    // (account, item) -> when it was last claimed.
    static readonly Dictionary<(int, int), DateTime> Claims = new();

    public static XElement Payment(HttpListenerRequest req, XElement body)
    {
        var s = Session.All.Find(x => x.Key == req.QueryString["key"]);
        if (s == null) return Error(ErrSession);
        string cm = req.QueryString["cm"], product = req.QueryString["free_product_id"];
        var r = cm switch
        {
            "get_list" => Ok(Items.Select(i => Item(s.Account, i))),
            "add_free_points" => AddFreePoints(s.Account, product),
            "check_receipt" => Error(ErrTableRefused),
            _ => Error(ErrUnknownPath),
        };
        Program.Log($"bank {cm} {product} user={s.Account.Id} -> {(r.Name == "ok" ? "ok" : "error " + r.Attribute("code")?.Value)}");
        return r;
    }

    static XElement Item(Account a, BankItem i)
    {
        var e = El("item", ("id", i.Id), ("icon", ""), ("product_id", i.ProductId), ("title", Enc(i.Title)), ("price", i.Price),
            ("amount", i.Amount), ("available", 0), ("type", i.Type), ("date_begin", 0), ("date_end", 0));
        e.Add(El("info", ("next_buy", Claimed(a, i) ? 1 : 0), ("min_balance", i.MinBalance), ("url", Enc(i.Url))));
        return e;
    }

    static bool Claimed(Account a, BankItem i) =>
        Claims.TryGetValue((a.Id, i.Id), out var t) && (i.Period == TimeSpan.MaxValue || DateTime.UtcNow - t < i.Period);

    // Credits a free item's amount once a period, to a balance under its min_balance; every session of the account is told.
    static XElement AddFreePoints(Account a, string productId)
    {
        var i = Items.Find(x => x.ProductId == productId && x.Type != 12);
        if (i == null) return Error(ErrNotFound);
        if (Claimed(a, i) || i.Type == 1 && a.Balance >= i.MinBalance) return Error(ErrTableRefused);
        Claims[(a.Id, i.Id)] = DateTime.UtcNow;
        a.Balance += i.Amount;
        foreach (var s in Session.All.Where(x => x.Account == a))
            s.Push(new XElement("cmd_stc", new XAttribute("path", "/bankerfun/balance_update"), El("user", ("balance", a.Balance))));
        return Ok();
    }
}
