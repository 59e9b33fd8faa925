// Stand-in for the game's server: the requests of a member at its table (/table/*, GAME-PROTOCOL.md §2) and the stand-in's own table hooks.
using System.Net;
using System.Xml.Linq;
using static Xml;

static class Tables
{
    // A table handler whose pushes to the requester follow its answer.
    public static Handler H(Handler h) => (s, cmd) =>
    {
        Table.Requester = s;
        try { return h(s, cmd); }
        finally { Table.Requester = null; }
    };

    // The requester's table named by <table id/>, or an error.
    static XElement At(Session s, XElement cmd, Func<Table, XElement> f)
    {
        if (s == null) return Error(ErrSession);
        var t = Table.Find(A(cmd, "table", "id"));
        return t == null || s.Table != t ? Error(ErrNotFound) : f(t);
    }

    public static XElement Enter(Session s, XElement cmd) => At(s, cmd, t =>
    {
        var r = t.Enter(s);
        t.Owed(s);
        return r;
    });

    // A watcher takes a free seat (the given one or the first).
    public static XElement PlaceEnter(Session s, XElement cmd) => At(s, cmd, t =>
    {
        int place = int.TryParse(A(cmd, "place", "id"), out int p) && p > 0 ? p : Array.IndexOf(t.Seats, null) + 1;
        if (t.PlaceOf(s) > 0 || t.Game != null || place < 1 || place > t.Seats.Length || t.Seats[place - 1] != null || s.Account.Balance < t.Bet)
            return Error(ErrTableRefused);
        t.Watchers.Remove(s);
        t.Seats[place - 1] = s;
        t.Push("watcher_del", s, Table.User(s), t.Data());
        t.Push("player_add", s, El("place", ("id", place)), Table.User(s), t.Data());
        t.Room.Update("table_update", t);
        var r = t.Enter(s);
        t.CheckOffer();
        return r;
    });

    // A seated player with no game running becomes a watcher.
    public static XElement Watch(Session s, XElement cmd) => At(s, cmd, t =>
    {
        if (t.PlaceOf(s) == 0 || t.Game != null || t.Attr("observe") != "1") return Error(ErrTableRefused);
        t.Remove(s);
        t.Watchers.Add(s);
        s.Table = t;
        t.Push("watcher_add", s, Table.User(s), t.Data());
        t.Room.Update("table_update", t);
        return t.Enter(s);
    });

    public static XElement Accept(Session s, XElement cmd) => At(s, cmd, t =>
    {
        int place = t.PlaceOf(s);
        if (place == 0 || !t.Offered) return Error(ErrTableRefused);
        t.Accept(place);
        return Ok();
    });

    // Leaves the seat (a running game is lost) and stays as a watcher where the table allows it.
    public static XElement Drop(Session s, XElement cmd) => At(s, cmd, t =>
    {
        if (t.PlaceOf(s) == 0) return Error(ErrTableRefused);
        t.Leave(s);
        if (t.Attr("observe") == "1" && t.Room.Tables.Contains(t))
        {
            t.Watchers.Add(s);
            s.Table = t;
            t.Push("watcher_add", s, Table.User(s), t.Data());
        }
        return Ok();
    });

    public static XElement Turn(Session s, XElement cmd) => At(s, cmd, t =>
        t.PlaceOf(s) == 0 || t.Game == null ? Error(ErrTableRefused) : t.Game.Turn(t.PlaceOf(s), cmd.Element("turn")));

    public static XElement Chat(Session s, XElement cmd) => At(s, cmd, t =>
    {
        string text = A(cmd, "message", "text");
        if (string.IsNullOrEmpty(text)) return Error(ErrBadRequest);
        t.Push("chat", null, Table.User(s), El("message", ("text", text)));
        return Ok();
    });

    // Not the client's: GET /server/table_drop?user=ID takes that user off its table with /lobby/table_drop.
    public static XElement DropHook(HttpListenerRequest req, XElement body)
    {
        var list = Session.All.Where(s => s.Table != null && s.Account.Id.ToString() == req.QueryString["user"]).ToList();
        list.ForEach(s => s.Table.Drop(s));
        return list.Count > 0 ? Ok() : Error(ErrNotFound);
    }

    // Not the client's: GET /server/nardi?table=ID[&white=cell:n,..&black=..][&dice=v,..] sets the board of the
    // table's next game (cells as on the wire) and the values of its next rolls (first dice 1..6, dice 11..66).
    public static XElement NardiHook(HttpListenerRequest req, XElement body)
    {
        var q = req.QueryString;
        if (!int.TryParse(q["table"], out int id)) return Error(ErrBadRequest);
        if (q["white"] != null || q["black"] != null) Nardi.Boards[id] = (q["white"], q["black"]);
        if (q["dice"] != null) Nardi.Rolls[id] = new Queue<int>(q["dice"].Split(',').Select(int.Parse));
        return Ok();
    }
}
