// Stand-in for the game's server: a lobby room ("handle.id"), its tables and the sessions that follow its pushes.
using System.Xml.Linq;

class Room
{
    // One room for each lobby point of the client (LGSLobby, LGGames).
    public static readonly List<Room> All = new[] { "nardid", "nardik", "durak2_dozavala", "durak2_podkidnoy",
        "durak2_teams", "durak2_perevodnoy", "durak2_teams_p", "chat" }.Select(h => new Room { Handle = h }).ToList();

    public string Handle;
    public int Id = 1;
    public readonly List<Table> Tables = new();

    public string Name => Handle + "." + Id;
    public string Path => $"/{Handle}/{Id}";

    public static Room Find(string handle, string id) => All.Find(r => r.Handle == handle && r.Id.ToString() == id);

    public XElement TableList() => new("tables", Tables.Select(t => t.Data()));

    // <path>/room_update to the subscribers: op is table_add, table_update or table_del.
    public void Update(string op, Table t)
    {
        foreach (var s in Session.All.Where(s => s.Rooms.Contains(this)))
            s.Push(new XElement("cmd_stc", new XAttribute("path", Path + "/room_update"), new XElement(op, t.Data())));
        Lobby.Changed();
    }
}
