using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

// The program as the engine's Host runs it, driven by a player's commands on its input.
public sealed class HostProcess : IDisposable
{
	private readonly Process m_process;
	private readonly StringBuilder m_output = new StringBuilder();
	private int m_mark;
	public readonly string m_data;

	// server null: no LG_SERVER (offline). data: the device's folder, kept between two starts of the program.
	public HostProcess(ServerProcess server, string player = null, string data = null, string fbUser = null, string vkUser = null)
	{
		m_data = data ?? Path.Combine(Path.GetTempPath(), "lgdata-" + Guid.NewGuid().ToString("N"));
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
		{
			RedirectStandardOutput = true,
			RedirectStandardInput = true,
			UseShellExecute = false,
		};
		info.Environment["LG_SERVER"] = server?.url;
		info.Environment["LG_PLAYER"] = player;
		info.Environment["LG_FB_USER"] = fbUser;
		info.Environment["LG_VK_USER"] = vkUser;
		info.Environment["LG_DATA"] = m_data;
		info.Environment["LG_DEVICE"] = Path.GetFileName(m_data);
		m_process = Process.Start(info);
		m_process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_output) m_output.Append(e.Data).Append('\n'); };
		m_process.BeginOutputReadLine();
	}

	public void send(string command)
	{
		lock (m_output) m_mark = m_output.Length;
		m_process.StandardInput.WriteLine(command);
		m_process.StandardInput.Flush();
	}

	public string output()
	{
		lock (m_output) return m_output.ToString();
	}

	// Waits until the output since the last command holds the text; false after the timeout.
	public bool expect(string text, double seconds = 20)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < end)
		{
			lock (m_output)
				if (m_output.ToString(m_mark, m_output.Length - m_mark).Contains(text))
					return true;
			Thread.Sleep(50);
		}
		return false;
	}

	// Quick play from the log-on menu to the lobby, the rules agreed; the players who log on one after the other are
	// "quick1", "quick2"...
	public void logOn()
	{
		showUntil("scene LGSEnter");
		foreach (string command in new[] { "tap onQuickplayTouch", "wait 1", "tap onTouch Agree", "tap onAgreeChange", "tap onEnterTouch" })
			send(command);
		Assert.Contains("scene LGSLobby", showUntil("scene LGSLobby"));
	}

	// Shows the screen until it holds the text (e.g. "scene LGSLobby"); returns the last screen shown.
	public string showUntil(string text, double seconds = 20)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		string screen = null;
		do
		{
			send("show");
			if (expect("scene ", 5))
			{
				Thread.Sleep(100);
				lock (m_output) screen = m_output.ToString(m_mark, m_output.Length - m_mark);
				if (screen.Contains(text))
					return screen;
			}
			Thread.Sleep(400);
		}
		while (DateTime.Now < end);
		return screen;
	}

	public void Dispose()
	{
		if (!m_process.HasExited)
		{
			send("quit");
			if (!m_process.WaitForExit(5000))
				m_process.Kill();
		}
		m_process.WaitForExit();
	}
}
