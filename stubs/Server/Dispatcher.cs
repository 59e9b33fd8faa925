// Stand-in for the game's server: the packet dispatcher (protocol.md §2, §6.2) shared by the socket, /proxy and /session/query.
using System.Xml.Linq;
using static Xml;

delegate XElement Handler(Session s, XElement cmd);

static class Dispatcher
{
    // path -> handler; s is the session named by the pack (null if none). Later paths are added here.
    public static readonly Dictionary<string, Handler> Paths = new()
    {
        ["/session/user/register"] = Register,
        ["/session/user/logon"] = Logon,
        ["/session/user/logout"] = Logout,
        ["/session/user/wake"] = Wake,
        ["/session/query"] = Query,
        ["/session/user/profile/common/load"] = ProfileLoad,
        ["/bankerfun/balance_get"] = BalanceGet,
        ["/session/user/profile/common/save"] = ProfileSave,
        ["/lobby/pong"] = Pong,
        ["/lobby/point_info"] = Lobby.PointInfo,
        ["/lobby/room_enter"] = Lobby.RoomEnter,
        ["/lobby/room_info2"] = Lobby.RoomInfo,
        ["/lobby/room_leave"] = Lobby.RoomLeave,
        ["/lobby/table_create"] = Lobby.TableCreate,
        ["/lobby/table_join"] = Lobby.TableJoin,
        ["/lobby/table_leave"] = Lobby.TableLeave,
        ["/lobby/lobby_return"] = Lobby.LobbyReturn,
        ["/table/enter"] = Tables.H(Tables.Enter),
        ["/table/place_enter"] = Tables.H(Tables.PlaceEnter),
        ["/table/watch"] = Tables.H(Tables.Watch),
        ["/table/accept"] = Tables.H(Tables.Accept),
        ["/table/drop"] = Tables.H(Tables.Drop),
        ["/table/turn"] = Tables.H(Tables.Turn),
        ["/table/chat"] = Tables.H(Tables.Chat),
        ["/table/convention"] = Lobby.TableConvention,
        ["/table/send_all"] = Durak.At(d => d.SendAll),
        ["/table/send"] = Durak.At(d => d.Send),
        ["/table/shuffle"] = Durak.At(d => d.Shuffle),
        ["/table/random"] = Durak.At(d => d.Random),
        ["/table/recover_save"] = Durak.At(d => d.RecoverSave),
        ["/table/recover_load"] = Durak.At(d => d.RecoverLoad),
        ["/table/voting"] = Durak.At(d => d.Voting),
        ["/table/voting_custom"] = Durak.At(d => d.Custom),
        ["/table/voting_accept"] = Durak.At(d => Durak.Vote(d, true)),
        ["/table/voting_decline"] = Durak.At(d => Durak.Vote(d, false)),
        ["/table/voting_drop"] = Durak.At(d => d.VotingDrop),
        ["/user/info/common"] = Players.Info,
        ["/user/info/photo_list"] = Photos.List,
        ["/user/info/photo_info"] = Photos.Info,
        ["/user/info/gift_info"] = Players.GiftInfo,
        ["/user/info/award_info"] = Players.AwardInfo,
        ["/user/gift/catalog"] = Players.Catalog,
        ["/user/gift/buy"] = Players.GiftBuy,
        ["/user/find"] = Players.Find,
        ["/contact/open"] = Contacts.Open,
        ["/contact/info"] = Contacts.Info,
        ["/contact/add"] = Contacts.Change("add"),
        ["/contact/change"] = Contacts.Change("change"),
        ["/contact/del"] = Contacts.Change("del"),
        ["/contact/ignore_add"] = Contacts.Change("ignore_add"),
        ["/contact/ignore_del"] = Contacts.Change("ignore_del"),
        ["/contact/message"] = Contacts.Message,
        ["/chat/enter"] = Chat.Enter,
        ["/chat/leave"] = Chat.Leave,
        ["/chat/send"] = Chat.Send,
    };

    public static Session Identify(XElement pack)
    {
        var s = Session.Find((string)pack.Attribute("sid"), (string)pack.Attribute("hsh"));
        if (s != null) s.Seen = DateTime.UtcNow;
        return s;
    }

    // One msg_stc answer for every cmd_* element of a pack, in order.
    public static List<XElement> Answers(XElement pack, Session s, string via) =>
        pack.Elements().Where(e => e.Name.LocalName.StartsWith("cmd_")).Select(e => Answer(e, s, via)).ToList();

    static XElement Answer(XElement cmd, Session s, string via)
    {
        string id = (string)cmd.Attribute("id") ?? "0", path = (string)cmd.Attribute("path") ?? "";
        XElement r;
        try { r = Paths.TryGetValue(path, out var h) ? h(s, cmd) : Error(ErrUnknownPath); }
        catch (Exception e) { r = Error(ErrBadRequest); Program.Log($"{via} {path}: {e.Message}"); }
        Program.Log($"{via} {cmd.Name} {path} id={id} user={s?.Account.Id} -> {(r.Name == "ok" ? "ok" : "error " + r.Attribute("code")?.Value)}");
        return new XElement("msg_stc", new XAttribute("id", id), new XAttribute("path", path), r);
    }

    // Logon answer: a new session for the account (protocol.md §4.1 P1-P6). The location names the room
    // an earlier session of the account is still in (the program ended there), so the player goes back to it.
    static XElement Open(Account a, XElement cmd)
    {
        var room = Session.All.FirstOrDefault(x => x.Account == a && x.Rooms.Count > 0)?.Rooms.First();
        var s = new Session { Account = a, Language = A(cmd, "session", "language"), Country = A(cmd, "session", "country"), City = A(cmd, "session", "city") };
        Session.All.Add(s);
        return Ok(El("session", ("sid", s.Sid), ("key", s.Key), ("hsh", s.Hsh)), a.Block(),
            El("location", ("handle", room?.Handle ?? ""), ("room", room?.Id.ToString() ?? ""), ("table", "")));
    }

    static XElement Register(Session _, XElement cmd)
    {
        string login = Dec(cmd, "user", "login"), password = Dec(cmd, "user", "password"), nick = Dec(cmd, "user", "nick");
        if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password)) return Error(ErrBadRequest);
        if (Account.Find(x => x.Login == login) != null) return Error(ErrLoginTaken);
        var a = Account.Create("galvira", string.IsNullOrEmpty(nick) ? login : nick);
        a.Login = login;
        a.Password = password;
        return Open(a, cmd);
    }

    static XElement Logon(Session _, XElement cmd)
    {
        var u = cmd.Element("user");
        if (u == null) return Error(ErrBadRequest);
        string quick = Dec(cmd, "user", "quick"), gcid = Dec(cmd, "user", "gcid"), secret = Dec(cmd, "user", "secret");
        string login = Dec(cmd, "user", "login"), password = Dec(cmd, "user", "password");
        Account a;
        if (u.Attribute("guest") != null) a = Account.Create("guest", null);
        else if (quick != null && gcid != null)
        {
            gcid = PlayerId(gcid, quick);
            a = Account.Find(x => x.Kind == "gc" && x.Gcid == gcid) ?? Account.Create("gc", null);
        }
        else if (quick != null) a = Account.Find(x => x.Kind == "quick" && x.Quick == quick) ?? Account.Create("quick", null);
        else if (secret != null) a = Account.Find(x => x.Secret == secret);
        else a = Account.Find(x => x.Login != null && x.Login == login && x.Password == password);
        if (a == null) return Error(ErrLogon);
        if (quick != null) { a.Quick = quick; a.Gcid = gcid; }
        return Open(a, cmd);
    }

    // The game service's player id in a gcid as the client sends it: the id's UTF-8 bytes XOR the device's quick key,
    // in hex, with dashes (LGCommon.xorEncode2); so one player finds one account from every device.
    static string PlayerId(string gcid, string quick)
    {
        byte[] id = Convert.FromHexString(gcid.Replace("-", "")), key = System.Text.Encoding.UTF8.GetBytes(quick);
        for (int i = 0; i < id.Length; i++) id[i] ^= key[i % key.Length];
        return System.Text.Encoding.UTF8.GetString(id);
    }

    // Wake and logout name the session by its sid, hsh, key and user id.
    static Session Named(XElement cmd)
    {
        var s = Session.Find(A(cmd, "session", "sid"), A(cmd, "session", "hsh"));
        return s != null && s.Key == A(cmd, "session", "key") && s.Account.Id.ToString() == A(cmd, "user", "id") ? s : null;
    }

    static XElement Wake(Session _, XElement cmd)
    {
        var s = Named(cmd);
        if (s == null) return Error(ErrSession);
        s.Seen = DateTime.UtcNow;
        return Ok();
    }

    static XElement Logout(Session _, XElement cmd)
    {
        var s = Named(cmd);
        if (s == null) return Error(ErrSession);
        s.Drop(false);
        return Ok();
    }

    // The poll: answers the batched cmd_cts, then hands over the queued pushes.
    static XElement Query(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var ok = Ok(Answers(cmd.Element("query") ?? new XElement("query"), s, "query"), s.Pushes);
        s.Pushes.Clear();
        return ok;
    }

    static XElement ProfileLoad(Session s, XElement cmd) => s == null ? Error(ErrSession) : Ok(s.Account.Block());

    // Balance in hundredths, plain decimal (protocol.md §1.10).
    static XElement BalanceGet(Session s, XElement cmd) => s == null ? Error(ErrSession) : Ok(El("user", ("balance", s.Account.Balance)));

    // The client applies what it sent; an empty login stays none.
    static XElement ProfileSave(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var a = s.Account;
        string login = Dec(cmd, "user", "login");
        if (login == "") login = null;
        if (login != null && Account.Find(x => x != a && x.Login == login) != null) return Error(ErrLoginTaken);
        a.Login = login;
        a.Password = Dec(cmd, "user", "password");
        a.Nick = Dec(cmd, "user", "nick");
        a.Gender = int.Parse(A(cmd, "user", "gender"));
        a.Birthday = A(cmd, "user", "birthday");
        a.Language = int.Parse(A(cmd, "user", "language"));
        a.Country = int.Parse(A(cmd, "user", "country"));
        a.Avatar = int.Parse(A(cmd, "user", "avatar"));
        a.Color = A(cmd, "user", "color");
        return Ok();
    }

    // The answer to the server's /lobby/ping: late = now - the ping's value, in ms.
    static XElement Pong(Session s, XElement cmd) => s == null ? Error(ErrSession)
        : Ok(El("timer", ("late", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - long.Parse(A(cmd, "timer", "value")))));
}
