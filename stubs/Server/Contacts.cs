// Stand-in for the game's server: each player's contacts (relation, ignore), messages between players, online and offline (protocol.md §4.6).
using System.Xml.Linq;
using static Xml;

static class Contacts
{
    class Entry { public int Relation; public bool Ignore; }

    // owner -> the users in its list; a user who writes or sends a present joins the receiver's list.
    static readonly Dictionary<Account, Dictionary<Account, Entry>> s_lists = new();

    static Dictionary<Account, Entry> List(Account a) => s_lists.TryGetValue(a, out var l) ? l : s_lists[a] = new();
    static bool Online(Account a) => Session.All.Any(s => s.Account == a);
    public static bool Ignores(Account owner, Account u) => List(owner).GetValueOrDefault(u)?.Ignore == true;

    // The user as the list's owner sees it.
    static XElement User(Account owner, Account u)
    {
        var e = List(owner).GetValueOrDefault(u);
        return El("user", ("id", u.Id), ("nick", Enc(u.Nick)), ("relation", e?.Relation ?? 0), ("ignore", e?.Ignore == true ? 1 : 0), ("online", Online(u) ? 1 : 0));
    }

    // /contact/<ev> with the user, and a message if any, to every session of the owner.
    public static void Push(Account owner, string ev, Account u, XElement message = null)
    {
        foreach (var s in Session.All.Where(s => s.Account == owner).ToList())
            s.Push(new XElement("cmd_stc", new XAttribute("path", "/contact/" + ev), User(owner, u), message));
    }

    // Every owner that lists a hears that a came or went.
    static void Presence(Account a, string ev)
    {
        foreach (var owner in s_lists.Where(l => l.Value.ContainsKey(a)).Select(l => l.Key).ToList()) Push(owner, ev, a);
    }

    // Called when a session has gone: the account is offline once its last session is.
    public static void Gone(Session s)
    {
        if (!Online(s.Account)) Presence(s.Account, "user_offline");
    }

    public static XElement Open(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        Presence(s.Account, "user_online");
        return Ok();
    }

    public static XElement Info(Session s, XElement cmd) =>
        s == null ? Error(ErrSession) : Ok(new XElement("users", List(s.Account).Keys.Select(u => User(s.Account, u))));

    static Account Other(XElement cmd) => int.TryParse(A(cmd, "user", "id"), out int id) ? Account.Find(a => a.Id == id) : null;

    // add / change set the relation (contact_add for a user not yet listed), del forgets the user, ignore_add / ignore_del
    // set the flag; the owner's sessions are told.
    public static Handler Change(string op) => (s, cmd) =>
    {
        if (s == null) return Error(ErrSession);
        var u = Other(cmd);
        if (u == null || u == s.Account) return Error(ErrNotFound);
        var list = List(s.Account);
        if (op == "del")
        {
            list.Remove(u);
            Push(s.Account, "contact_del", u);
            return Ok();
        }
        bool listed = list.TryGetValue(u, out var e);
        if (!listed) e = list[u] = new Entry();
        if (op.StartsWith("ignore_")) e.Ignore = op == "ignore_add";
        else
        {
            e.Relation = int.Parse(A(cmd, "user", "relation"));
            op = listed ? "contact_change" : "contact_add";
        }
        Push(s.Account, op, u);
        return Ok();
    };

    // <user id/><message text/> (text URL-encoded): refused when the receiver ignores the sender.
    public static XElement Message(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var u = Other(cmd);
        if (u == null) return Error(ErrNotFound);
        if (Ignores(u, s.Account)) return Error(ErrTableRefused);
        Deliver(s.Account, u, "user_message", El("message", ("text", A(cmd, "message", "text") ?? "")));
        return Ok();
    }

    public static void Deliver(Account from, Account to, string ev, XElement message)
    {
        var list = List(to);
        if (!list.ContainsKey(from)) list[from] = new Entry();
        Push(to, ev, from, message);
    }
}
