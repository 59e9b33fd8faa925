// Stand-in for the game's server: Durak at a table, a distributed game: the relay of its messages, shuffles, random numbers, votes, recovery data, the result (GAME-PROTOCOL.md §7).
using System.Net;
using System.Xml.Linq;
using static Xml;

class Durak : Game
{
    // The error ids of LGMError that the client compares.
    public const int ErrVoteActive = 301, ErrSuggestion = 302, ErrSubject = 303, ErrVoted = 304, ErrNotInvolved = 305,
        ErrNoVote = 306, ErrCantVote = 307;
    static readonly string[] s_subjects = { "miss", "player_drop", "place_drop", "draw", "surrender", "round_end", "game_end" };
    static readonly Random s_rnd = new();

    XElement m_recover;
    int m_sid;
    bool m_over;
    readonly HashSet<int> m_missers = new();
    readonly HashSet<string> m_done = new();
    // The running vote: its subject, the place that asked, its data, the places that vote and those that did.
    string m_subject;
    int m_requester;
    XElement m_data;
    readonly List<int> m_voters = new();
    readonly HashSet<int> m_voted = new();
    // Suggestions of the command chain: subject, place, when it passes.
    readonly List<(string subject, int place, DateTime at)> m_suggestions = new();

    // A request of a member of a table whose Durak game runs; its pushes to the requester follow the answer.
    public static Handler At(Func<Durak, Func<Session, XElement, XElement>> f) => Tables.H((s, cmd) =>
    {
        if (s == null) return Error(ErrSession);
        var t = Table.Find(A(cmd, "table", "id"));
        if (t == null || s.Table != t) return Error(ErrNotFound);
        return t.Game is Durak d ? f(d)(s, cmd) : Error(ErrTableRefused);
    });

    // The payload: the first element after <table/> (and <voting/>, <to/>).
    static XElement Payload(XElement cmd) => cmd.Elements().FirstOrDefault(e => e.Name != "table" && e.Name != "voting" && e.Name != "to");

    int Place(Session s) => Table.PlaceOf(s);
    bool InGame(int place) => place > 0 && !m_missers.Contains(place);
    IEnumerable<Session> Those(IEnumerable<int> places) => places.Select(p => Table.Seats[p - 1]).Where(s => s != null);
    void To(IEnumerable<int> places, string ev, params object[] content)
    {
        foreach (var s in Those(places)) Table.Send(s, Table.Cmd(ev, content));
    }

    // The clients shuffle and deal themselves on game_begin.
    public override void Start() => Program.Log($"table {Table.Id}: durak begins, {Players.Length} places");

    public override XElement Turn(int place, XElement turn) => Error(ErrTableRefused);

    public override object Recover(Session to) => new object[] { new XAttribute("id", m_sid), m_recover };

    // A member that comes back still owes its vote.
    public override void Owed(Session s)
    {
        int p = Place(s);
        if (m_subject != null && m_voters.Contains(p) && !m_voted.Contains(p))
            Table.Send(s, Table.Cmd("voting_start", El("voting", ("subject", m_subject)), m_data));
    }

    // A message to every member, the sender included: each applies it when it comes back.
    public XElement SendAll(Session s, XElement cmd)
    {
        var data = Payload(cmd);
        if (data == null) return Error(ErrBadRequest);
        if (data.Name == "ShuffleDeck") Done("shuffle");
        Table.Push("receive", null, data);
        return Ok();
    }

    // A message to one member: <to user/>.
    public XElement Send(Session s, XElement cmd)
    {
        var data = Payload(cmd);
        var to = Table.Members.FirstOrDefault(m => m.Account.Id.ToString() == A(cmd, "to", "user"));
        if (data == null || to == null) return Error(ErrBadRequest);
        Table.Send(to, Table.Cmd("receive", data));
        return Ok();
    }

    // A permutation of the deck's indexes 0..size-1, for the one who asks (the hook's, once, if it set one).
    public XElement Shuffle(Session s, XElement cmd)
    {
        if (!int.TryParse(A(cmd, "shuffle", "size"), out int n) || n < 1 || Place(s) == 0) return Error(ErrTableRefused);
        var order = Enumerable.Range(0, n).ToArray();
        s_rnd.Shuffle(order);
        if (Decks.Remove(Table.Id, out string deck)) return Ok(El("shuffle", ("data", deck)));
        return Ok(El("shuffle", ("data", string.Join(",", order))));
    }

    // Not the client's: GET /server/durak?table=ID&deck=i0,i1,.. is the answer of the table's next shuffle.
    public static readonly Dictionary<int, string> Decks = new();
    public static XElement Hook(HttpListenerRequest req, XElement body)
    {
        if (!int.TryParse(req.QueryString["table"], out int id) || req.QueryString["deck"] == null) return Error(ErrBadRequest);
        Decks[id] = req.QueryString["deck"];
        return Ok();
    }

    // size numbers of 0..max-1.
    public XElement Random(Session s, XElement cmd)
    {
        if (!int.TryParse(A(cmd, "random", "size"), out int n) || !int.TryParse(A(cmd, "random", "max"), out int max) || n < 1 || max < 1)
            return Error(ErrBadRequest);
        return Ok(El("random", ("data", string.Join(",", Enumerable.Range(0, n).Select(_ => s_rnd.Next(max))))));
    }

    // A player's RecoverData; a new state gets the next sid, which every member hears of.
    public XElement RecoverSave(Session s, XElement cmd)
    {
        var data = cmd.Element("RecoverData");
        if (data == null || Place(s) == 0) return Error(ErrTableRefused);
        if (m_recover == null || !XNode.DeepEquals(m_recover, data))
        {
            m_recover = new XElement(data);
            Table.Push("recover_saved", null, El("recover", ("sid", ++m_sid)));
        }
        return Ok(El("recover", ("sid", m_sid)));
    }

    public XElement RecoverLoad(Session s, XElement cmd) => Ok(new XElement("data", Recover(s)));

    // A vote of a player still in the game: the other players still in it vote; none: it passes at once.
    public XElement Voting(Session s, XElement cmd)
    {
        int p = Place(s);
        string subject = A(cmd, "voting", "subject");
        if (!InGame(p) || m_over) return Error(ErrCantVote);
        if (!s_subjects.Contains(subject)) return Error(ErrSubject);
        if (m_subject != null) return Error(ErrVoteActive);
        m_subject = subject;
        m_requester = p;
        m_data = Payload(cmd);
        m_voted.Clear();
        m_voters.Clear();
        m_voters.AddRange(Enumerable.Range(1, Players.Length).Where(x => x != p && InGame(x) && Table.Seats[x - 1] != null));
        if (subject == "game_end") Done("game_end");
        To(m_voters, "voting_start", El("voting", ("subject", subject)), m_data);
        if (m_voters.Count == 0) Close(1);
        return Ok();
    }

    public static Func<Session, XElement, XElement> Vote(Durak d, bool yes) => (s, cmd) =>
    {
        int p = d.Place(s);
        if (d.m_subject == null) return Error(ErrNoVote);
        if (!d.m_voters.Contains(p)) return Error(ErrNotInvolved);
        if (!d.m_voted.Add(p)) return Error(ErrVoted);
        d.To(d.m_voters.Append(d.m_requester), yes ? "voting_accept" : "voting_decline", El("place", ("id", p)));
        if (!yes) d.Close(0);
        else if (d.m_voted.Count == d.m_voters.Count) d.Close(1);
        return Ok();
    };

    // The vote ends for its players; a passed miss takes the place out of the game, a passed game_end ends it.
    void Close(int result)
    {
        string subject = m_subject;
        To(m_voters.Append(m_requester), "voting_close", El("voting", ("subject", subject), ("result", result)));
        m_subject = null;
        if (result == 1 && subject == "miss") m_missers.Add(m_requester);
        if (result == 1 && subject == "game_end") End(m_data);
    }

    // A suggestion of the command chain (shuffle: place 1's; game_end: the last player's): if the one responsible has not
    // done it in the turn time, the first to suggest gets voting_custom result=1 and does it; result=0 when it is done.
    public XElement Custom(Session s, XElement cmd)
    {
        int p = Place(s);
        string subject = A(cmd, "voting", "subject");
        if (!InGame(p) || m_over) return Error(ErrCantVote);
        if (subject != "shuffle" && subject != "game_end") return Error(ErrSubject);
        if (m_done.Contains(subject) || m_suggestions.Any(x => x.subject == subject && x.place == p)) return Error(ErrSuggestion);
        int wait = int.TryParse(Table.Attr("turntime"), out int t) ? t : 20;
        m_suggestions.Add((subject, p, DateTime.UtcNow.AddSeconds(wait)));
        return Ok();
    }

    void Done(string subject, int to = 0)
    {
        m_done.Add(subject);
        foreach (var x in m_suggestions.Where(x => x.subject == subject).ToList())
        {
            m_suggestions.Remove(x);
            To(new[] { x.place }, "voting_custom", El("voting", ("subject", subject), ("result", x.place == to ? 1 : 0)));
        }
    }

    public override void Tick()
    {
        var due = m_suggestions.FirstOrDefault(x => x.at <= DateTime.UtcNow);
        if (due.subject != null && !m_over) Done(due.subject, due.place);
    }

    // Drops the requester's running vote, or with <voting subject/> its suggestion.
    public XElement VotingDrop(Session s, XElement cmd)
    {
        int p = Place(s);
        string subject = A(cmd, "voting", "subject");
        if (subject != null) m_suggestions.RemoveAll(x => x.subject == subject && x.place == p);
        else if (m_subject != null && m_requester == p) Drop();
        return Ok();
    }

    void Drop()
    {
        To(m_voters.Append(m_requester), "voting_drop", El("voting", ("subject", m_subject)));
        m_subject = null;
    }

    // A player still in the game left: the game ends, its bet shared by the others.
    public override void Lose(int place)
    {
        if (m_over || m_missers.Contains(place)) return;
        if (m_subject != null) Drop();
        int n = Players.Length;
        var result = new XElement("result", Players.Select((x, i) =>
            El("user", ("id", x.Account.Id), ("score", 0), ("win", i + 1 == place ? 0 : Table.Bet + Table.Bet / (n - 1)))));
        End(result);
    }

    // Each player gets its win (LGMDurak.getWinForPlace) for its bet: the balance moves by win - bet.
    void End(XElement result)
    {
        m_over = true;
        m_suggestions.Clear();
        long Win(Session x) => (long?)result?.Elements("user").FirstOrDefault(u => (string)u.Attribute("id") == x.Account.Id.ToString())?.Attribute("win") ?? 0;
        Table.EndGame(result ?? new XElement("result"), Players.Select(x => Win(x) - Table.Bet).ToArray());
    }
}
