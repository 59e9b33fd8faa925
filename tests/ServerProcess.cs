/*
 * Starts the server as a dotnet process on two free loopback ports, collects its standard output
 * into a shared log, and kills it on dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// The server's stand-in, started for a test on free ports of this machine.
public sealed class ServerProcess : IDisposable
{
	/// <summary>
	/// Both ports are picked when the object is built, before the process starts, and are passed on
	/// its command line.
	/// </summary>
	public readonly int m_http = freePort(), m_tcp = freePort();
	public readonly StringWriter m_log = new StringWriter();
	private readonly Process m_process;

	// args: more settings of the stand-in, e.g. "--album 0".
	public ServerProcess(string args = "")
	{
		m_process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Server.dll") + " --http " + m_http + " --tcp " + m_tcp + " --ping 0 " + args)
		{
			RedirectStandardOutput = true,
			RedirectStandardInput = true,
			UseShellExecute = false,
		});
		ManualResetEventSlim ready = new ManualResetEventSlim();
		// Output lines arrive on another thread, so writes to m_log lock it, as log() does. The
		// first line starting with server: http marks the server as ready.
		m_process.OutputDataReceived += (s, e) => { if (e.Data == null) return; lock (m_log) m_log.WriteLine(e.Data); if (e.Data.StartsWith("server: http")) ready.Set(); };
		m_process.BeginOutputReadLine();
		if (!ready.Wait(30000))
			throw new Exception("the server's stand-in did not start");
	}

	public string url => "http://127.0.0.1:" + m_http;

	public string log()
	{
		lock (m_log) return m_log.ToString();
	}

	private static int freePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public void Dispose()
	{
		if (!m_process.HasExited)
			m_process.Kill();
		m_process.WaitForExit();
	}
}
