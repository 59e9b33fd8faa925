// Stand-in for the game's server: a player's account, kept in memory for the process's life.
using System.Xml.Linq;

class Account
{
    public static readonly List<Account> All = new();

    public int Id;
    public string Kind, Login, Password, Nick, Quick, Gcid, Secret, Social, SocId;
    public DateTime Registered = DateTime.UtcNow;
    public long Balance = 100000;
    public int Gender = 1, Language, Country, Avatar;
    public string Birthday = "", Color = "FFFFFF";

    public static Account Find(Predicate<Account> match) => All.Find(match);

    // Every account gets a login and password (the client keeps them and its last-account screen logs on with them).
    public static Account Create(string kind, string nick)
    {
        var a = new Account { Id = All.Count + 1, Kind = kind, Password = Xml.Hex(4) };
        a.Nick = nick ?? kind + a.Id;
        a.Login = kind + a.Id;
        while (Find(x => x.Login == a.Login) != null) a.Login += "_";
        All.Add(a);
        return a;
    }

    // The user block of the logon, register and profile load answers (protocol.md §4.1).
    public XElement Block() => Xml.El("user", ("id", Id), ("login", Xml.Enc(Login)), ("password", Xml.Enc(Password)),
        ("nick", Xml.Enc(Nick)), ("register", Registered.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)), ("gender", Gender),
        ("birthday", Birthday), ("avatar", Avatar), ("color", Color), ("status", 0), ("rating", 0),
        ("language", Language), ("place_language", 0), ("country", Country), ("place_country", 0),
        ("place_city", 0), ("place_city_ru", ""), ("place_city_en", ""));
}
