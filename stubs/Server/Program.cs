// Stand-in for the game's server: settings, the HTTP and TCP listeners on 127.0.0.1, the log.
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

static class Program
{
    public static readonly object Lock = new();
    public static int HttpPort, TcpPort;

    static void Main(string[] args)
    {
        HttpPort = Setting(args, "--http", "LG_HTTP_PORT", 8765);
        TcpPort = Setting(args, "--tcp", "LG_TCP_PORT", 8766);
        int ping = Setting(args, "--ping", "LG_PING", 60), expire = Setting(args, "--expire", "LG_EXPIRE", 300);
        Photos.Limit = Setting(args, "--album", "LG_ALBUM", 20);
        var http = new HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{HttpPort}/");
        http.Prefixes.Add($"http://localhost:{HttpPort}/");
        http.Start();
        var tcp = new TcpListener(IPAddress.Loopback, TcpPort);
        tcp.Start();
        new Thread(() => HttpLoop(http)) { IsBackground = true }.Start();
        new Thread(() => TcpLoop(tcp)) { IsBackground = true }.Start();
        using var tick = new Timer(_ => { lock (Lock) { Session.Tick(ping, expire); Table.Tick(); } }, null, 1000, 1000);
        Console.WriteLine($"server: http 127.0.0.1:{HttpPort} tcp 127.0.0.1:{TcpPort} ping {ping}s expire {expire}s");

        // Stops on Ctrl-C or SIGTERM only: stdin may be closed at once under a test or a pipe.
        var stop = new ManualResetEventSlim();
        using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
        using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
        stop.Wait();
        http.Stop();
        tcp.Stop();
        Console.WriteLine("server: stopped");
    }

    static int Setting(string[] args, string flag, string env, int def)
    {
        int i = Array.IndexOf(args, flag);
        string v = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(env);
        return int.TryParse(v, out int n) ? n : def;
    }

    public static void Log(string line) => Console.WriteLine(line);

    static void HttpLoop(HttpListener l)
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = l.GetContext(); } catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Serve(c));
        }
    }

    static void Serve(HttpListenerContext c)
    {
        if (Photos.Serve(c)) return;
        string path = c.Request.Url.AbsolutePath;
        int status = 200;
        XElement reply;
        try
        {
            string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
            lock (Lock)
            {
                if (Web.Paths.TryGetValue(path, out var h)) reply = h(c.Request, Xml.Parse(body));
                else { status = 404; reply = Xml.Error(Xml.ErrUnknownPath); }
                // The client reads a refused reminder by its HTTP status alone (LGSession.onRemindQuery).
                if (path == "/tools/passremind.php" && reply.Name == "error") status = 404;
            }
        }
        catch (Exception e) { status = 500; reply = Xml.Error(Xml.ErrBadRequest); Log("error " + e); }
        if (path != "/proxy") Log($"http {c.Request.HttpMethod} {path} -> {status} {reply.Name}");
        byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
        try
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = "text/xml; charset=utf-8";
            c.Response.ContentLength64 = bytes.Length;
            c.Response.OutputStream.Write(bytes);
            c.Response.Close();
        }
        catch (Exception) { } // the client went away
    }

    static void TcpLoop(TcpListener l)
    {
        while (true)
        {
            TcpClient c;
            try { c = l.AcceptTcpClient(); } catch (SocketException) { return; }
            new Thread(new Conn(c).Run) { IsBackground = true }.Start();
        }
    }
}
