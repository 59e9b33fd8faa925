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
    public readonly HashSet<string> Rooms = new();

    public static Session Find(string sid, string hsh) => sid == null ? null : All.Find(s => s.Sid == sid && s.Hsh == hsh);

    // A push (cmd_stc, no id) goes on the bound socket, else waits for the next /session/query.
    public void Push(XElement cmd)
    {
        if (Conn != null) Conn.Send(cmd);
        else Pushes.Add(cmd);
    }
}
