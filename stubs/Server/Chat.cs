// Stand-in for the game's server: the lobby chat rooms ("chat.1"): who is in, the last messages, sending (protocol.md §4.6).
using System.Xml.Linq;
using static Xml;

static class Chat
{
    static readonly List<XElement> s_history = new();

    static Room Find(string name) => Room.All.Find(r => r.Handle == "chat" && r.Name == name);

    // <room name/>: the session is in the room (counted by the lobby) and gets its last messages.
    public static XElement Enter(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var r = Find(A(cmd, "room", "name"));
        if (r == null) return Error(ErrNotFound);
        s.Rooms.Add(r);
        Lobby.Changed();
        return Ok(new XElement("messages", s_history.Where(m => (string)m.Attribute("room") == r.Name)));
    }

    public static XElement Leave(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var r = Find(A(cmd, "room", "name"));
        if (r == null) return Error(ErrNotFound);
        s.Rooms.Remove(r);
        Lobby.Changed();
        return Ok();
    }

    // <message room text/> (text URL-encoded): /chat/message to everyone in the room, the sender too.
    public static XElement Send(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var r = Find(A(cmd, "message", "room"));
        if (r == null || !s.Rooms.Contains(r)) return Error(ErrNotFound);
        var m = El("message", ("room", r.Name), ("from", s.Account.Id), ("nick", Enc(s.Account.Nick)), ("text", A(cmd, "message", "text") ?? ""),
            ("time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
        s_history.Add(m);
        if (s_history.Count > 50) s_history.RemoveAt(0);
        foreach (var x in Session.All.Where(x => x.Rooms.Contains(r)))
            x.Push(new XElement("cmd_stc", new XAttribute("path", "/chat/message"), m));
        return Ok();
    }
}
