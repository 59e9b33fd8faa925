// Stand-in for the game's server: the plain HTTP paths (protocol.md §4.4, §5) and the /proxy transport.
using System.Net;
using System.Xml.Linq;
using static Xml;

delegate XElement WebHandler(HttpListenerRequest req, XElement body);

static class Web
{
    // path -> handler, host ignored (the client maps every *.example host here). Later paths are added here.
    public static readonly Dictionary<string, WebHandler> Paths = new()
    {
        ["/tools/locator.php"] = Locator,
        ["/proxy"] = Proxy,
        ["/tools/passremind.php"] = Remind,
        ["/auth/index.php"] = SocialKey,
        ["/server/table_drop"] = Tables.DropHook,
        ["/server/nardi"] = Tables.NardiHook,
        ["/server/durak"] = Durak.Hook,
        ["/server/drop"] = Drop,
        ["/cgi-bin/payment.cgi"] = Bank.Payment,
        ["/server/photo"] = Players.AddPhoto,
        ["/server/award"] = Players.AddAward,
    };

    // The config: the proxy and the socket are this process.
    static XElement Locator(HttpListenerRequest req, XElement body) => Ok(
        El("client", ("language", A(body, "client", "interface") ?? "en"), ("country", ""), ("city", ""), ("ip", req.RemoteEndPoint.Address)),
        new XElement("config", El("proxy", ("id", 1), ("http", $"http://127.0.0.1:{Program.HttpPort}/proxy"),
            ("addr", "127.0.0.1"), ("port", Program.TcpPort))));

    // A pack of cmd_ctr/cmd_ctp in, a pack of their msg_stc answers out.
    static XElement Proxy(HttpListenerRequest req, XElement pack) =>
        pack?.Name == "pack" ? new XElement("pack", Dispatcher.Answers(pack, Dispatcher.Identify(pack), "proxy")) : Error(ErrBadRequest);

    // Not the client's: /server/drop?user=ID makes the server drop that user's sessions and close their sockets.
    static XElement Drop(HttpListenerRequest req, XElement body)
    {
        var list = Session.All.Where(s => s.Account.Id.ToString() == req.QueryString["user"]).ToList();
        list.ForEach(s => s.Drop(true));
        return list.Count > 0 ? Ok() : Error(ErrSession);
    }

    // No mail goes out: the stand-in only logs the address, an account's login (which may be an e-mail); an unknown
    // one is refused (an HTTP error, Program.Serve).
    static XElement Remind(HttpListenerRequest req, XElement body)
    {
        string email = Uri.UnescapeDataString((string)body?.Attribute("email") ?? "");
        Program.Log("remind: password asked for " + email);
        return Account.Find(x => x.Login == email) == null ? Error(ErrNotFound) : Ok();
    }

    // One account and one secret per (social, socid); the secret is the key of the social logon.
    static XElement SocialKey(HttpListenerRequest req, XElement body)
    {
        string social = A(body, "user", "social"), socid = A(body, "user", "socid");
        if (string.IsNullOrEmpty(social) || string.IsNullOrEmpty(socid)) return Error(ErrBadRequest);
        var a = Account.Find(x => x.Social == social && x.SocId == socid);
        if (a == null)
        {
            a = Account.Create("social", social + socid);
            a.Social = social;
            a.SocId = socid;
            a.Secret = Hex(16);
        }
        return Ok(El("user", ("external_key", a.Secret)));
    }
}
