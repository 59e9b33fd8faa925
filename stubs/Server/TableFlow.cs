// Stand-in for the game's server: the game flow of a table: pushes, enter, offer and accept, begin, end and balances (GAME-PROTOCOL.md).
using System.Xml.Linq;
using static Xml;

partial class Table
{
    // The session whose request is being answered: its pushes wait until the answer is out.
    public static Session Requester;

    public bool Ready, Offered;
    public readonly HashSet<int> Accepted = new();
    public Game Game;

    public IEnumerable<Session> Members => Seats.Where(s => s != null).Concat(Watchers).ToList();
    public int PlaceOf(Session s) => Array.IndexOf(Seats, s) + 1;
    public string Attr(string name) => (string)Convention.Attribute(name);
    public long Bet => long.TryParse(Attr("bet"), out long b) ? b : 0;

    public static XElement User(Session s) => El("user", ("id", s.Account.Id), ("nick", Enc(s.Account.Nick)));

    public static void Send(Session to, XElement cmd)
    {
        if (to == Requester) to.Pushes.Add(cmd);
        else to.Push(cmd);
    }

    public XElement Cmd(string ev, params object[] content) => new("cmd_stc", new XAttribute("path", $"/{Room.Handle}/{Room.Id}/{Id}/{ev}"), content);

    // A push of the table to every member but `except`.
    public void Push(string ev, Session except, params object[] content)
    {
        foreach (var s in Members.Where(m => m != except)) Send(s, Cmd(ev, content));
    }

    Game NewGame() => Room.Handle == "nardid" ? new Nardi() : Room.Handle.StartsWith("durak2_") ? new Durak() : null;

    // The answer of /table/enter and of the requests that change the role: table, role and context.
    public XElement Enter(Session s)
    {
        int place = PlaceOf(s);
        string role = place == 0 ? "watcher" : place == 1 && !Ready ? "creator" : "player";
        var users = Seats.Select((x, i) => x == null ? null : new XElement("user", User(x).Attributes(), new XAttribute("places", i + 1),
            Game?.UserGame(i + 1) ?? (Room.Handle == "nardid" ? Nardi.Idle(this, i + 1) : El("game"))));
        return Ok(Data(), El("role", ("value", role), ("place", place)),
            new XElement("context", new XElement("data", Game?.Recover(s), new XElement("users", users), Game?.GameData(s) ?? El("game", ("run", 0)))));
    }

    // What a member still owes an answer to, pushed again after its enter.
    public void Owed(Session s)
    {
        int place = PlaceOf(s);
        if (place > 0 && Offered && !Accepted.Contains(place)) Send(s, Cmd("game_offer", Data()));
        Game?.Owed(s);
    }

    // A full, ready table with no game offers one to its players.
    public void CheckOffer()
    {
        if (!Ready || Game != null || Offered || Seats.Any(x => x == null)) return;
        Offered = true;
        Accepted.Clear();
        Push("game_offer", null, Data());
    }

    public void Accept(int place)
    {
        Accepted.Add(place);
        Push("game_accept", null, El("place", ("id", place)));
        if (Accepted.Count < Seats.Length) return;
        Offered = false;
        Game = NewGame();
        if (Game == null) return;
        Game.Table = this;
        Game.Players = Seats.ToArray();
        Push("game_begin", null, Data());
        Game.Start();
    }

    // The game's end: round_end, the balances moved by cash (one a seat), game_end, balance updates; a new offer if full.
    public void EndGame(XElement round, long[] cash)
    {
        var g = Game;
        Game = null;
        Push("round_end", null, round);
        var result = new XElement("result");
        for (int i = 0; i < cash.Length; i++)
        {
            var a = g.Players[i].Account;
            a.Balance += cash[i];
            result.Add(El("user", ("id", a.Id), ("result", cash[i] > 0 ? "win" : cash[i] < 0 ? "lose" : "draw"), ("cash", cash[i]), ("balance", a.Balance)));
        }
        Push("game_end", null, result);
        foreach (var a in g.Players.Select(p => p.Account))
            foreach (var s in Session.All.Where(s => s.Account == a))
                Send(s, new XElement("cmd_stc", new XAttribute("path", "/bankerfun/balance_update"), El("user", ("balance", a.Balance))));
        Program.Log($"table {Id}: game over, cash {string.Join(" ", cash)}");
        CheckOffer();
    }

    // The server takes a member off the table and tells it with /lobby/table_drop.
    public void Drop(Session s)
    {
        Leave(s);
        Send(s, El("cmd_stc", ("path", "/lobby/table_drop")));
    }

    public static void Tick()
    {
        foreach (var t in Room.All.SelectMany(r => r.Tables).ToList()) t.Game?.Tick();
    }
}
