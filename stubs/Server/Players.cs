// Stand-in for the game's server: any player's info and photos, the gift catalogue, presents and awards, the user search (protocol.md §4.6).
using System.Globalization;
using System.Net;
using System.Xml.Linq;
using static Xml;

static class Players
{
    // The answers' elements, kept as they are given: <gift|award id gift_id|award_id user_id_to ...>.
    static readonly List<XElement> s_gifts = new(), s_awards = new();

    // id, name, unit (days), unit_def, unit_min, unit_max (counts of units), unit_price (points a unit).
    static readonly XElement[] s_catalog =
    {
        Gift(1, "Rose", 1, 7, 1, 30, 1), Gift(2, "Crown", 7, 1, 1, 4, 50), Gift(3, "Yacht", 30, 1, 1, 12, 5000),
    };

    static XElement Gift(int id, string name, int unit, int def, int min, int max, int price) => El("gift", ("id", id), ("name", Enc(name)),
        ("unit", unit), ("unit_def", def), ("unit_min", min), ("unit_max", max), ("unit_price", price));

    static Account User(string id) => Account.Find(a => a.Id.ToString() == id);
    static IEnumerable<XElement> Of(List<XElement> list, string attr, Account a) => list.Where(e => (string)e.Attribute(attr) == a.Id.ToString());
    static XElement ById(Session s, List<XElement> list, string id) =>
        s == null ? Error(ErrSession) : list.Find(e => (string)e.Attribute("id") == id) is XElement e ? Ok(e) : Error(ErrNotFound);
    static string Date(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    // The minimal data of any user: the user block without login and password, with the count of photos.
    public static XElement Info(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var a = User(A(cmd, "user", "id"));
        if (a == null) return Error(ErrNotFound);
        var u = a.Block();
        u.SetAttributeValue("login", null);
        u.SetAttributeValue("password", null);
        u.SetAttributeValue("photos", Photos.All.Count(p => p.User == a.Id));
        return Ok(u);
    }

    public static XElement GiftInfo(Session s, XElement cmd) => ById(s, s_gifts, A(cmd, "gift", "id"));
    public static XElement AwardInfo(Session s, XElement cmd) => ById(s, s_awards, A(cmd, "award", "id"));

    public static XElement Catalog(Session s, XElement cmd) => s == null ? Error(ErrSession) : Ok(new XElement("gifts", s_catalog));

    // <gift gift period user_from user_to info/>: period is a count of the gift's units in days; the sender pays
    // count * unit_price points, the present is kept and pushed to the receiver (/contact/user_gift).
    public static XElement GiftBuy(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var g = s_catalog.FirstOrDefault(c => c.Attribute("id").Value == A(cmd, "gift", "gift"));
        var to = User(A(cmd, "gift", "user_to"));
        if (g == null || to == null) return Error(ErrNotFound);
        int unit = (int)g.Attribute("unit"), period = int.Parse(A(cmd, "gift", "period")), count = period / unit;
        if (A(cmd, "gift", "user_from") != s.Account.Id.ToString() || period % unit != 0
            || count < (int)g.Attribute("unit_min") || count > (int)g.Attribute("unit_max")) return Error(ErrBadRequest);
        long price = (long)count * (int)g.Attribute("unit_price") * 100;
        if (price > s.Account.Balance || Contacts.Ignores(to, s.Account)) return Error(ErrTableRefused);
        s.Account.Balance -= price;
        foreach (var x in Session.All.Where(x => x.Account == s.Account))
            x.Push(new XElement("cmd_stc", new XAttribute("path", "/bankerfun/balance_update"), El("user", ("balance", s.Account.Balance))));
        string info = A(cmd, "gift", "info") ?? "";
        var p = El("gift", ("id", s_gifts.Count + 1), ("gift_id", g.Attribute("id").Value), ("user_id_to", to.Id), ("user_id_from", s.Account.Id),
            ("action_id", 0), ("own_from", Date(DateTime.UtcNow)), ("own_till", Date(DateTime.UtcNow.AddDays(period))), ("price", price / 100), ("info", info));
        s_gifts.Add(p);
        Contacts.Deliver(s.Account, to, "user_gift", El("message", ("text", info), ("gift", s_gifts.Count), ("period", period)));
        return Ok(p);
    }

    // <query text/> (URL-encoded): the users with that id or whose nick holds the text.
    public static XElement Find(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        string q = Dec(cmd, "query", "text");
        if (string.IsNullOrWhiteSpace(q)) return Error(ErrBadRequest);
        var found = Account.All.Where(a => a.Id.ToString() == q || (a.Nick ?? "").Contains(q, StringComparison.OrdinalIgnoreCase)).Take(50);
        return Ok(new XElement("users", found.Select(a => El("user", ("id", a.Id), ("nick", Enc(a.Nick))))));
    }

    // Not the client's: /server/photo?user=ID&title=T puts a photo in the user's album.
    public static XElement AddPhoto(HttpListenerRequest req, XElement body)
    {
        var a = User(req.QueryString["user"]);
        if (a == null) return Error(ErrNotFound);
        var p = new Photo { Id = Photos.NextId(), User = a.Id, Title = req.QueryString["title"] ?? "" };
        Photos.All.Add(p);
        return Ok(El("photo", ("id", p.Id)));
    }

    // Not the client's: /server/award?user=ID&award=N&period=D gives the user an award, pushed as /contact/user_award.
    public static XElement AddAward(HttpListenerRequest req, XElement body)
    {
        var a = User(req.QueryString["user"]);
        if (a == null) return Error(ErrNotFound);
        int period = int.TryParse(req.QueryString["period"], out int d) ? d : 30;
        var p = El("award", ("id", s_awards.Count + 1), ("award_id", req.QueryString["award"] ?? "1"), ("user_id_to", a.Id), ("user_id_from", 0),
            ("action_id", 0), ("own_from", Date(DateTime.UtcNow)), ("own_till", Date(DateTime.UtcNow.AddDays(period))), ("price", 0), ("info", ""));
        s_awards.Add(p);
        foreach (var s in Session.All.Where(s => s.Account == a))
            s.Push(new XElement("cmd_stc", new XAttribute("path", "/contact/user_award"), El("user", ("id", 0)),
                El("message", ("award", s_awards.Count), ("period", period))));
        return Ok(p);
    }
}
