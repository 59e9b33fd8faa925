// Stand-in for the game's server: a table of a room, its convention, seats and watchers (protocol.md §4.6).
using System.Xml.Linq;
using static Xml;

partial class Table
{
    static int s_count;

    public int Id = ++s_count;
    public Room Room;
    public XElement Convention;
    public string Key;
    public Session[] Seats;
    public readonly List<Session> Watchers = new();

    // A new table has the game's default convention (LGM*Convention.loadDefault) and its creator in place 1.
    public Table(Room room, Session creator)
    {
        Room = room;
        Seats = new Session[room.Handle.StartsWith("durak2_teams") ? 4 : 2];
        Convention = El("convention", ("places", Seats.Length), ("chcn", 1), ("chpr", 2500), ("bet", 2500),
            ("turntime", 20), ("roundtime", 60), ("observe", 1));
        Seats[0] = creator;
        creator.Table = this;
    }

    public static Table Find(string id) => Room.All.SelectMany(r => r.Tables).FirstOrDefault(t => t.Id.ToString() == id);

    // The creator's convention, as LGMGameConvention.saveConvention sends it; the key (URL-encoded) is kept apart.
    public void Apply(XElement c)
    {
        Key = (string)c.Attribute("key") is string k ? Uri.UnescapeDataString(k) : null;
        c.SetAttributeValue("key", Key == null ? null : "");
        Convention = c;
        Ready = true;
        int n = (int?)c.Attribute("places") ?? Seats.Length;
        if (Room.Handle.StartsWith("durak2_teams")) c.SetAttributeValue("places", n = 4);
        foreach (var s in Seats.Skip(n).Where(s => s != null)) s.Table = null;
        Array.Resize(ref Seats, n);
    }

    // A player's seat is freed before its running game is lost; the others are told.
    public void Remove(Session s)
    {
        int i = Array.IndexOf(Seats, s);
        if (i >= 0)
        {
            Seats[i] = null;
            Offered = false;
            Game?.Lose(i + 1);
            Push("player_del", null, El("place", ("id", i + 1)), User(s), Data());
        }
        else if (Watchers.Remove(s)) Push("watcher_del", null, User(s), Data());
        s.Table = null;
    }

    // The table goes when its last player leaves; its watchers get /lobby/table_drop.
    public void Leave(Session s)
    {
        Remove(s);
        if (Seats.Any(x => x != null)) { Room.Update("table_update", this); return; }
        Room.Tables.Remove(this);
        foreach (var w in Watchers)
        {
            w.Table = null;
            w.Push(El("cmd_stc", ("path", "/lobby/table_drop")));
        }
        Watchers.Clear();
        Room.Update("table_del", this);
    }

    // The table element of room lists and room_update pushes; a private table shows key="" (never the key).
    public XElement Data()
    {
        int occupied = Seats.Count(s => s != null);
        var customs = new[] { ("mars", "Mars"), ("swapsides", "Colour change") }
            .Where(c => (string)Convention.Attribute(c.Item1) == "1").Select(c => c.Item2);
        return new XElement("table", new XAttribute("id", Id), new XAttribute("room", Room.Id), new XAttribute("handle", Room.Handle),
            new XAttribute("occupied", occupied), new XAttribute("free", Seats.Length - occupied), new XElement(Convention),
            new XElement("places", Seats.Select((s, i) => s == null ? El("place", ("id", i + 1))
                : El("place", ("id", i + 1), ("user", s.Account.Id), ("nick", Enc(s.Account.Nick))))),
            new XElement("watchers", Watchers.Select(s => El("user", ("id", s.Account.Id), ("nick", Enc(s.Account.Nick))))),
            El("customs", ("info", string.Join(";", customs))));
    }
}
