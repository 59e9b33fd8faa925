// Stand-in for the game's server: the lobby's counters, rooms and tables (protocol.md §4.2, §4.3, §4.6).
using System.Xml.Linq;
using static Xml;

static class Lobby
{
    static Dictionary<string, int> s_counts = new();

    // Users in a lobby point: subscribed to its room, or seated or watching at one of its tables.
    static int Count(string point) => Session.All.Where(s => s.Rooms.Any(r => r.Name == point) || s.Table?.Room.Name == point)
        .Select(s => s.Account).Distinct().Count();

    static XElement Point(List<string> names) => El("point", ("info", string.Join(";", names.Select(n => n + ":" + Count(n)))));

    // After any change of rooms or tables: /lobby/lobby_update to every session that asked for counters, if one changed.
    public static void Changed()
    {
        var counts = Room.All.ToDictionary(r => r.Name, r => Count(r.Name));
        if (counts.All(c => s_counts.GetValueOrDefault(c.Key) == c.Value)) return;
        s_counts = counts;
        foreach (var s in Session.All.Where(s => s.Points.Count > 0))
            s.Push(new XElement("cmd_stc", new XAttribute("path", "/lobby/lobby_update"), new XElement("handle_set", Point(s.Points))));
    }

    // "name:count;..." for the names asked, which the session's later lobby_update pushes repeat.
    public static XElement PointInfo(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        s.Points = (A(cmd, "point", "path") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
        return Ok(Point(s.Points));
    }

    static XElement InRoom(Session s, XElement cmd, Func<Room, XElement> f)
    {
        if (s == null) return Error(ErrSession);
        var r = Room.Find(A(cmd, "room", "handle"), A(cmd, "room", "id"));
        return r == null ? Error(ErrNotFound) : f(r);
    }

    // update="on" subscribes the session to <room path>/room_update.
    public static XElement RoomEnter(Session s, XElement cmd) => InRoom(s, cmd, r =>
    {
        if (A(cmd, "room", "update") == "on") s.Rooms.Add(r);
        Changed();
        return Ok(r.TableList());
    });

    public static XElement RoomInfo(Session s, XElement cmd) =>
        InRoom(s, cmd, r => Ok(new XElement("room", new XAttribute("id", r.Id), new XAttribute("handle", r.Handle), r.TableList())));

    public static XElement RoomLeave(Session s, XElement cmd) => InRoom(s, cmd, r =>
    {
        s.Rooms.Remove(r);
        Changed();
        return Ok();
    });

    public static XElement TableCreate(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var r = Room.Find(A(cmd, "table", "handle"), A(cmd, "table", "room"));
        if (r == null) return Error(ErrNotFound);
        s.Table?.Leave(s);
        var t = new Table(r, s);
        r.Tables.Add(t);
        r.Update("table_add", t);
        return Ok(t.Data());
    }

    // watch="no" takes the first free place, "yes" watches; a private table needs its key.
    public static XElement TableJoin(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var t = Table.Find(A(cmd, "table", "id"));
        if (t == null) return Error(ErrNotFound);
        if (t.Key != null && A(cmd, "table", "key") != t.Key) return Error(ErrTableKey);
        bool watch = A(cmd, "table", "watch") == "yes";
        if (s.Table == t && watch == t.Watchers.Contains(s)) return Ok(t.Data());
        int place = Array.IndexOf(t.Seats, null);
        if (watch ? t.Attr("observe") != "1" : place < 0 || t.Game != null || s.Account.Balance < t.Bet) return Error(ErrTableRefused);
        if (s.Table == t) t.Remove(s);
        else s.Table?.Leave(s);
        if (watch) t.Watchers.Add(s);
        else t.Seats[place] = s;
        s.Table = t;
        if (watch) t.Push("watcher_add", s, Table.User(s), t.Data());
        else t.Push("player_add", s, El("place", ("id", place + 1)), Table.User(s), t.Data());
        t.Room.Update("table_update", t);
        t.CheckOffer();
        return Ok(t.Data());
    }

    public static XElement TableLeave(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        if (s.Table?.Id.ToString() == A(cmd, "table", "id")) s.Table.Leave(s);
        return Ok();
    }

    public static XElement LobbyReturn(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        s.Table?.Leave(s);
        return Ok();
    }

    // <table id room handle/><convention .../> from the table's creator (the one in place 1).
    public static XElement TableConvention(Session s, XElement cmd) => Tables.H(Convention)(s, cmd);

    static XElement Convention(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var t = Table.Find(A(cmd, "table", "id"));
        if (t == null || cmd.Element("convention") == null) return Error(ErrNotFound);
        if (t.Seats[0] != s || t.Game != null) return Error(ErrTableRefused);
        t.Apply(cmd.Element("convention"));
        t.Room.Update("table_update", t);
        var r = t.Enter(s);
        t.CheckOffer();
        return r;
    }
}
