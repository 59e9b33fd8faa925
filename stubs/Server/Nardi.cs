// Stand-in for the game's server: long nardi (nardid) at a table: first dice, dice, the legal steps, commit, time, the result (GAME-PROTOCOL.md §4, §5).
using System.Xml.Linq;
using static Xml;

class Nardi : Game
{
    static readonly Random s_rnd = new();

    // Set by GET /server/nardi for a table id: the board of its next game and the values of its next rolls.
    public static readonly Dictionary<int, (string white, string black)> Boards = new();
    public static readonly Dictionary<int, Queue<int>> Rolls = new();

    // m_pos[colour][distance]: 0 white, 1 black; distance 24 is the head, 1..6 the home, 0 borne off.
    int[][] m_pos = { new int[25], new int[25] }, m_start;
    readonly int[] m_color = new int[2], m_first = new int[2];
    readonly bool[] m_played = new bool[2];
    readonly double[] m_turnLeft = new double[2], m_gameLeft = new double[2];
    readonly Dictionary<int, XElement> m_offers = new();
    readonly List<string> m_steps = new();
    List<int> m_dice = new(), m_diceStart;
    int m_mover = -1, m_roll, m_head, m_limit;
    bool m_over;

    // Wire cell of a colour's distance and back (the same map both ways): white's 24 is cell 24, black's 24 is cell 12.
    static int Cell(int c, int d) => d == 0 || c == 0 ? d : d > 12 ? d - 12 : d + 12;

    // A seat's <game/> before a game: place 1 has the convention's colour.
    public static XElement Idle(Table t, int place) =>
        El("game", ("color", (t.Attr("color") == "2") == (place == 1) ? 2 : 1), ("score", 0), ("scoreraund", 0));

    int Time(string name) => int.TryParse(Table.Attr(name), out int v) ? v : 0;

    public override void Start()
    {
        m_color[0] = Table.Attr("color") == "2" ? 1 : 0;
        m_color[1] = 1 - m_color[0];
        m_pos[0][24] = m_pos[1][24] = 15;
        if (Boards.Remove(Table.Id, out var b))
        {
            m_pos = new[] { new int[25], new int[25] };
            Parse(0, b.white);
            Parse(1, b.black);
        }
        m_gameLeft[0] = m_gameLeft[1] = Time("roundtime");
        Table.Push("round_begin", null, new XElement("users", Players.Select((p, i) => new XElement("user", new XAttribute("id", p.Account.Id), UserGame(i + 1)))),
            new XElement("game", Board(null)));
        OfferFirst();
    }

    void Parse(int c, string cells)
    {
        foreach (var e in (cells ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            m_pos[c][Cell(c, int.Parse(e.Split(':')[0]))] += int.Parse(e.Split(':')[1]);
    }

    public override XElement UserGame(int place)
    {
        int i = place - 1;
        var g = El("game", ("color", m_color[i] + 1), ("score", 0), ("scoreraund", 0));
        if (m_mover < 0 && m_first[i] > 0) g.Add(new XAttribute("firstbrick", m_first[i]));
        if (m_mover == i && m_roll > 0) g.Add(new XAttribute("brick", m_roll));
        return g;
    }

    public override XElement GameData(Session to) => new("game", new XAttribute("run", 1), Board(to));

    // What `to` has seen: the mover's steps of this turn reach the others at the commit.
    XElement Board(Session to)
    {
        var pos = m_start != null && to != Players[Math.Max(m_mover, 0)] ? m_start : m_pos;
        string Cells(int c) => string.Join(",", Enumerable.Range(0, 25).Reverse().Where(d => pos[c][d] > 0).Select(d => Cell(c, d) + ":" + pos[c][d]));
        return El("board", ("white", Cells(0)), ("black", Cells(1)));
    }

    XElement Offer(int i, string name, object value)
    {
        var turn = El("turn", (name, value));
        m_offers[i] = turn;
        Table.Push("turn_offer", null, OfferCmd(i, turn));
        return turn;
    }

    object[] OfferCmd(int i, XElement turn) => new object[] { new XElement("user", new XAttribute("id", Players[i].Account.Id), turn),
        El("place", ("id", i + 1), ("turntime", (int)m_turnLeft[i]), ("gametime", (int)m_gameLeft[i])) };

    public override void Owed(Session s)
    {
        foreach (var o in m_offers) Table.Send(s, Table.Cmd("turn_offer", OfferCmd(o.Key, o.Value)));
    }

    // turn_make: every place's user in place order, the acting one with its turn; to the members `to` picks.
    void Make(int i, XElement turn, Func<Session, bool> to = null)
    {
        var users = Players.Select((p, k) => new XElement("user", new XAttribute("id", p.Account.Id), k == i ? turn : null));
        foreach (var s in Table.Members.Where(to ?? (_ => true)))
            Table.Send(s, Table.Cmd("turn_make", users, El("place", ("id", i + 1))));
    }

    int Roll(int max)
    {
        if (Rolls.TryGetValue(Table.Id, out var q) && q.Count > 0) return q.Dequeue();
        return max == 6 ? s_rnd.Next(1, 7) : s_rnd.Next(1, 7) * 10 + s_rnd.Next(1, 7);
    }

    void OfferFirst()
    {
        for (int i = 0; i < 2; i++)
        {
            m_turnLeft[i] = Time("turntime");
            Offer(i, "firstbrick", 1);
        }
    }

    void OfferBrick()
    {
        m_roll = 0;
        m_turnLeft[m_mover] = Time("turntime");
        Offer(m_mover, "brick", 1);
    }

    public override XElement Turn(int place, XElement turn)
    {
        int i = place - 1;
        if (m_over || turn == null || !m_offers.TryGetValue(i, out var offer)) return Error(ErrTableRefused);
        bool Has(XElement e, string a) => e.Attribute(a) != null;
        if (Has(turn, "firstbrick") && Has(offer, "firstbrick")) First(i);
        else if (Has(turn, "brick") && Has(offer, "brick")) Dice(i);
        else if (Has(turn, "begin") && Has(offer, "step")) { if (!Step(i, (int)turn.Attribute("begin"), (int?)turn.Attribute("end") ?? 0)) return Error(ErrTableRefused); }
        else if (Has(turn, "commit") && Has(offer, "nostep")) Commit(i);
        else if (Has(turn, "rollback") && m_steps.Count > 0) Rollback();
        else return Error(ErrTableRefused);
        return Ok();
    }

    void First(int i)
    {
        m_offers.Remove(i);
        m_first[i] = Roll(6);
        int j = 1 - i;
        bool both = m_first[j] > 0, tie = both && m_first[i] == m_first[j];
        var turn = El("turn", ("firstbrick", m_first[i]));
        if (tie) turn.Add(new XAttribute("retry", 1));
        Make(i, turn);
        if (!both) return;
        if (tie)
        {
            m_first[0] = m_first[1] = 0;
            OfferFirst();
            return;
        }
        m_mover = m_first[0] > m_first[1] ? 0 : 1;
        OfferBrick();
    }

    void Dice(int i)
    {
        m_offers.Remove(i);
        m_roll = Roll(66);
        int d1 = m_roll / 10, d2 = m_roll % 10;
        m_dice = d1 == d2 ? new List<int> { d1, d1, d1, d1 } : new List<int> { d1, d2 };
        m_diceStart = m_dice.ToList();
        m_start = m_pos.Select(p => p.ToArray()).ToArray();
        m_head = 0;
        m_limit = !m_played[i] && d1 == d2 && d1 is 6 or 4 or 3 ? 2 : 1;
        m_steps.Clear();
        Make(i, El("turn", ("brick", m_roll)));
        OfferSteps();
    }

    void OfferSteps()
    {
        var moves = Legal();
        if (moves.Count == 0) Offer(m_mover, "nostep", 1);
        else Offer(m_mover, "step", string.Join(";", moves.GroupBy(m => m.from).Select(g => g.Key + "," + string.Join(",", g.Select(m => m.to).Distinct()))));
    }

    bool Step(int i, int from, int to)
    {
        var ms = Legal().Where(m => m.from == from && m.to == to).OrderBy(m => m.die).ToList();
        if (ms.Count == 0) return false;
        m_offers.Remove(i);
        int c = m_color[i], d = ms[0].d;
        Move(c, d, d - ms[0].die, 1);
        m_dice.Remove(ms[0].die);
        if (d == 24) m_head++;
        m_steps.Add(from + "," + to);
        Make(i, El("turn", ("step", from + "," + to)), s => s == Players[i]);
        if (m_pos[c][0] == 15)
        {
            Set();
            End(i, m_pos[1 - c][0] == 0 && Table.Attr("mars") == "1" ? 2 : 1);
        }
        else OfferSteps();
        return true;
    }

    // The mover's steps of the turn to the others.
    void Set()
    {
        if (m_steps.Count > 0) Make(m_mover, El("turn", ("set", string.Join(";", m_steps))), s => s != Players[m_mover]);
        m_steps.Clear();
        m_start = null;
    }

    void Commit(int i)
    {
        m_offers.Remove(i);
        Set();
        m_played[i] = true;
        m_mover = 1 - i;
        OfferBrick();
    }

    void Rollback()
    {
        m_pos = m_start.Select(p => p.ToArray()).ToArray();
        m_dice = m_diceStart.ToList();
        m_head = 0;
        m_steps.Clear();
        m_offers.Remove(m_mover);
        OfferSteps();
    }

    public override void Lose(int place)
    {
        if (m_over) return;
        int i = place - 1;
        End(1 - i, m_pos[m_color[i]][0] == 0 && Table.Attr("mars") == "1" ? 2 : 1);
    }

    // The winner takes bet x points from the loser (2 points: mars).
    void End(int winner, int points)
    {
        m_over = true;
        m_offers.Clear();
        long[] cash = new long[2];
        var round = new XElement("result");
        for (int i = 0; i < 2; i++)
        {
            bool w = i == winner;
            cash[i] = (w ? 1 : -1) * Table.Bet * points;
            round.Add(El("user", ("id", Players[i].Account.Id), ("result", w ? "win" : "lose"), ("score", w ? points : 0),
                ("scoreraund", w ? points : 0), ("mars", points == 2 ? 1 : 0)));
        }
        Table.EndGame(round, cash);
    }

    // The clock of a place that owes an answer: its turn time, then its game's reserve; when both are spent it is dropped.
    public override void Tick()
    {
        foreach (int i in m_offers.Keys.ToList())
        {
            if (m_turnLeft[i] > 0) m_turnLeft[i]--;
            else if (--m_gameLeft[i] <= 0)
            {
                Program.Log($"table {Table.Id}: place {i + 1} is out of time");
                Table.Drop(Players[i]);
                return;
            }
        }
    }

    void Move(int c, int d, int t, int n)
    {
        m_pos[c][d] -= n;
        m_pos[c][Math.Max(t, 0)] += n;
    }

    // The single-die steps of the mover that keep the most dice playable (the higher die if only one can be).
    List<(int from, int to, int die, int d)> Legal()
    {
        int c = m_color[m_mover];
        var all = new List<(int d, int k, int use)>();
        foreach (int k in m_dice.Distinct())
            for (int d = 1; d <= 24; d++)
                if (Can(c, d, k, m_head))
                {
                    Move(c, d, d - k, 1);
                    var rest = m_dice.ToList();
                    rest.Remove(k);
                    all.Add((d, k, 1 + MaxUse(c, rest, m_head + (d == 24 ? 1 : 0))));
                    Move(c, d, d - k, -1);
                }
        int best = all.Count == 0 ? 0 : all.Max(m => m.use);
        var ok = all.Where(m => m.use == best).ToList();
        if (best == 1 && m_dice.Count == 2 && m_dice[0] != m_dice[1] && ok.Any(m => m.k == m_dice.Max()))
            ok = ok.Where(m => m.k == m_dice.Max()).ToList();
        return ok.Select(m => (Cell(c, m.d), Cell(c, Math.Max(m.d - m.k, 0)), m.k, m.d)).ToList();
    }

    int MaxUse(int c, List<int> dice, int head)
    {
        int best = 0;
        foreach (int k in dice.Distinct())
            for (int d = 1; d <= 24 && best < dice.Count; d++)
                if (Can(c, d, k, head))
                {
                    Move(c, d, d - k, 1);
                    var rest = dice.ToList();
                    rest.Remove(k);
                    best = Math.Max(best, 1 + MaxUse(c, rest, head + (d == 24 ? 1 : 0)));
                    Move(c, d, d - k, -1);
                }
        return best;
    }

    bool Can(int c, int d, int k, int head)
    {
        int[] me = m_pos[c], op = m_pos[1 - c];
        if (me[d] == 0 || d == 24 && head >= m_limit) return false;
        int t = d - k;
        if (t >= 1)
        {
            if (op[Cell(1 - c, Cell(c, t))] > 0) return false;
            Move(c, d, t, 1);
            bool blocks = Blocks(c);
            Move(c, d, t, -1);
            return !blocks;
        }
        for (int j = 7; j <= 24; j++) if (me[j] > 0) return false;
        for (int j = d + 1; t < 0 && j <= 6; j++) if (me[j] > 0) return false;
        return true;
    }

    // Six points in a row of colour c on the opponent's way with none of the opponent's checkers past them.
    bool Blocks(int c)
    {
        int o = 1 - c;
        for (int e = 1, run = 0; e <= 24; e++)
        {
            run = m_pos[c][Cell(c, Cell(o, e))] > 0 ? run + 1 : 0;
            if (run >= 6 && !Enumerable.Range(1, e - run).Any(j => m_pos[o][j] > 0)) return true;
        }
        return false;
    }
}
