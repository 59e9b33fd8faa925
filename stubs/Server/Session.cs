// Stand-in for the game's server: a logged-on session, its socket connection and its queued pushes.
using System.Xml.Linq;

class Session
{
    public static readonly List<Session> All = new();

    public string Sid = Xml.Hex(8), Hsh = Xml.Hex(16), Key = Xml.Hex(64);
    public Account Account;
    public Conn Conn;
    public string Language, Country, City;
    public readonly List<XElement> Pushes = new();
    public readonly HashSet<Room> Rooms = new();
    public List<string> Points = new();
    public Table Table;
    public DateTime Seen = DateTime.UtcNow, Pinged = DateTime.UtcNow;

    public static Session Find(string sid, string hsh) => sid == null ? null : All.Find(s => s.Sid == sid && s.Hsh == hsh);

    // A push (cmd_stc, no id) goes on the bound socket, else waits for the next /session/query.
    public void Push(XElement cmd)
    {
        if (Conn != null) Conn.Send(cmd);
        else Pushes.Add(cmd);
    }

    // The session ends: it leaves its rooms and table; a kicked one is told (/lobby/lobby_drop) and loses its socket.
    public void Drop(bool kick)
    {
        if (kick) Push(Xml.El("cmd_stc", ("path", "/lobby/lobby_drop")));
        All.Remove(this);
        if (Conn != null)
        {
            if (kick) Conn.Close();
            Conn.Session = null;
            Conn = null;
        }
        Rooms.Clear();
        Table?.Leave(this);
        Lobby.Changed();
        Contacts.Gone(this);
        Program.Log($"session of user {Account.Id} dropped");
    }

    // Every second: /lobby/ping to bound sessions every `ping` seconds (0: never); a session with
    // neither socket nor poll for `expire` seconds is dropped, so its wake is refused.
    public static void Tick(int ping, int expire)
    {
        var now = DateTime.UtcNow;
        foreach (var s in All.ToList())
        {
            if (s.Conn == null && (now - s.Seen).TotalSeconds > expire) s.Drop(false);
            else if (s.Conn != null && ping > 0 && (now - s.Pinged).TotalSeconds >= ping)
            {
                s.Pinged = now;
                s.Push(new XElement("cmd_stc", new XAttribute("path", "/lobby/ping"),
                    Xml.El("timer", ("value", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()))));
            }
        }
    }
}
