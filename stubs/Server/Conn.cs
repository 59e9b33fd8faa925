// Stand-in for the game's server: one socket connection, NUL-terminated <pack> frames both ways (protocol.md §1.3).
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

class Conn
{
    static int s_count;
    readonly TcpClient m_client;
    readonly NetworkStream m_stream;
    readonly int m_n = Interlocked.Increment(ref s_count);
    public Session Session;

    public Conn(TcpClient client)
    {
        m_client = client;
        m_stream = client.GetStream();
        client.NoDelay = true;
    }

    public void Run()
    {
        Program.Log($"tcp #{m_n} open {m_client.Client.RemoteEndPoint}");
        var frame = new MemoryStream();
        var buf = new byte[8192];
        try
        {
            for (int n; (n = m_stream.Read(buf)) > 0;)
                for (int i = 0; i < n; i++)
                {
                    if (buf[i] != 0) { frame.WriteByte(buf[i]); continue; }
                    Receive(Encoding.UTF8.GetString(frame.ToArray()));
                    frame.SetLength(0);
                }
        }
        catch (Exception e) { if (e is not IOException) Program.Log($"tcp #{m_n} error {e}"); }
        lock (Program.Lock)
            if (Session?.Conn == this)
            {
                Session.Conn = null;
                Session.Seen = DateTime.UtcNow;
            }
        Program.Log($"tcp #{m_n} closed");
        m_client.Close();
    }

    // The first pack with a valid sid/hsh binds the connection to its session.
    void Receive(string text)
    {
        if (text.Trim().Length == 0) return;
        var pack = Xml.Parse(text);
        if (pack == null) { Program.Log($"tcp #{m_n} bad frame"); return; }
        lock (Program.Lock)
        {
            var s = pack.Attribute("sid") != null ? Dispatcher.Identify(pack) : Session;
            if (s != null && s != Session)
            {
                if (s.Conn != null) s.Conn.Session = null;
                s.Conn = this;
                Session = s;
            }
            foreach (var a in Dispatcher.Answers(pack, s, $"tcp #{m_n}")) Send(a);
            if (s != null && s == Session)
            {
                foreach (var p in s.Pushes) Send(p);
                s.Pushes.Clear();
            }
        }
    }

    // One packet per pack; called under Program.Lock.
    public void Send(XElement packet)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(new XElement("pack", packet).ToString(SaveOptions.DisableFormatting) + "\0");
        try { m_stream.Write(bytes); } catch (Exception) { } // closed: the reader ends the connection
    }

    public void Close() => m_client.Close();
}
