// Stand-in for the game's server: players' photos and pictures (protocol.md §4.4 H7, H8, H10, §4.6).
using System.Net;
using System.Text;
using System.Xml.Linq;
using StbImageWriteSharp;
using static Xml;

class Photo
{
    public int Id, User;
    public string Title = "";
    public byte[] Data;
    public string File => $"ph_{Id}.jpg";
}

static class Photos
{
    public static readonly List<Photo> All = new();
    public static int Limit = 20;
    static int s_next = 1;

    public static int NextId() => s_next++;

    static List<Photo> Of(int user) => All.Where(p => p.User == user).Reverse().ToList();

    // /user/info/photo_list: a user's photos, the newest first.
    public static XElement List(Session s, XElement cmd) => s == null ? Error(ErrSession)
        : Ok(new XElement("photos", Of(int.Parse(A(cmd, "user", "id"))).Select(p => El("photo", ("id", p.Id)))));

    public static XElement Info(Session s, XElement cmd)
    {
        if (s == null) return Error(ErrSession);
        var p = All.Find(x => x.Id.ToString() == A(cmd, "photo", "id"));
        return p == null ? Error(ErrNotFound) : Ok(El("photo", ("id", p.Id), ("title", Enc(p.Title)), ("file", p.File), ("user", p.User)));
    }

    // The plain HTTP side: adduserpic.php (AddUserpic: a multipart JPEG; DelUserpic) and the pictures under /userpic/. False for other paths.
    public static bool Serve(HttpListenerContext c)
    {
        string path = c.Request.Url.AbsolutePath, query = c.Request.Url.Query;
        if (path != "/tools/adduserpic.php" && !path.StartsWith("/userpic/")) return false;
        var body = new MemoryStream();
        c.Request.InputStream.CopyTo(body);
        int status = 200;
        byte[] reply;
        lock (Program.Lock)
        {
            var s = Session.All.Find(x => x.Key == c.Request.QueryString["key"]);
            if (path.StartsWith("/userpic/"))
            {
                reply = Picture(path.Substring(path.LastIndexOf('/') + 1));
                if (reply == null) status = 404;
            }
            else if (s == null) reply = Bytes(Error(ErrSession));
            else if (query.Contains("DelUserpic"))
            {
                var ids = (c.Request.QueryString["images"] ?? "").Split(',');
                int n = All.RemoveAll(p => p.User == s.Account.Id && ids.Contains(p.Id.ToString()));
                reply = Bytes(n > 0 ? Ok() : Error(ErrNotFound));
            }
            else reply = Bytes(Add(s, body.ToArray(), c.Request.ContentType));
        }
        string shown = path.StartsWith("/userpic/") ? reply.Length + " bytes" : Encoding.UTF8.GetString(reply);
        Program.Log($"http {c.Request.HttpMethod} {path}{query.Split('&')[0]} -> {status} {shown}");
        try
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = status == 200 && path.StartsWith("/userpic/") ? "image/jpeg" : "text/xml; charset=utf-8";
            c.Response.ContentLength64 = reply.Length;
            c.Response.OutputStream.Write(reply);
            c.Response.Close();
        }
        catch (Exception) { } // the client went away
        return true;
    }

    static byte[] Bytes(XElement e) => Encoding.UTF8.GetBytes(e.ToString(SaveOptions.DisableFormatting));

    // The file part of the form: after the part's blank line, up to the closing boundary. A full album refuses.
    static XElement Add(Session s, byte[] body, string type)
    {
        string boundary = type?.Split("boundary=").ElementAtOrDefault(1);
        string text = Encoding.Latin1.GetString(body);
        int start = text.IndexOf("\r\n\r\n", text.IndexOf("name=\"Filedata\"") + 1), end = text.LastIndexOf("\r\n--" + boundary);
        if (boundary == null || text.IndexOf("name=\"Filedata\"") < 0 || start < 0 || end < start + 4) return Error(ErrBadRequest);
        if (Of(s.Account.Id).Count >= Limit) return Error(ErrTableRefused);
        var p = new Photo { Id = s_next++, User = s.Account.Id, Data = body[(start + 4)..end] };
        All.Add(p);
        return Ok(new XAttribute("url", $"http://img.photohost.example/userpic/ph/{p.File}"));
    }

    // A photo's file, or a user's avatar av_<id>.jpg: a plain square in a colour of its own (also for a photo given without a file).
    static byte[] Picture(string file)
    {
        var p = All.Find(x => x.File == file);
        if (p?.Data != null) return p.Data;
        var a = file.StartsWith("av_") ? Account.Find(x => $"av_{x.Id}.jpg" == file) : null;
        if (a == null && p == null) return null;
        int shade = a?.Id ?? p.Id;
        byte[] rgb = new byte[64 * 64 * 3];
        for (int i = 0; i < rgb.Length; i++) rgb[i] = (byte)(shade * 50 * (i % 3 + 1));
        var m = new MemoryStream();
        new ImageWriter().WriteJpg(rgb, 64, 64, ColorComponents.RedGreenBlue, m, 90);
        return m.ToArray();
    }
}
