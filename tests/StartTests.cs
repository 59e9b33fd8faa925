/*
 * Starts the app against a server, with a player id, or with no server at all. Each test checks
 * that the start ends on the LGSEnter menu with the expected labels, and the last one opens the
 * help and comes back.
 */
using Xunit;

// The start job: from the starter scene to the log-on menu, with and without the server.
public class StartTests
{
	[Fact]
	public void reachesTheLogOnMenuWithTheConfigFromTheServer()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		string screen = app.showUntil("scene LGSEnter");
		Assert.Contains("scene LGSEnter", screen);
		Assert.Contains("Login/label: GalviRa account", screen);
		Assert.Contains("QuickPlay/label: Quick play", screen);
		// The locator request in the server's log shows the menu's config came from the server.
		Assert.Contains("/tools/locator.php", server.log());
	}

	[Fact]
	public void showsOnlyTheGameServiceButtonWhenItConnects()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server, player: "player-7");
		string screen = app.showUntil("scene LGSEnter");
		Assert.Contains("GooglePlayCenter/label", screen);
		Assert.DoesNotContain("QuickPlay/label", screen);
	}

	[Fact]
	public void reachesTheLogOnMenuOffline()
	{
		using HostProcess app = new HostProcess(null);
		Assert.Contains("scene LGSEnter", app.showUntil("scene LGSEnter"));
		// Even with no server, the app reaches the menu and its output holds no exception.
		Assert.DoesNotContain("Exception", app.output());
	}

	[Fact]
	public void opensTheHelpAndComesBack()
	{
		using HostProcess app = new HostProcess(null);
		app.showUntil("scene LGSEnter");
		app.send("tap onInfoTouch");
		Assert.Contains("LGVRulesText: Long backgammon", app.showUntil("scene LGSHelp"));
		app.send("tap onBackTouch Navbar");
		Assert.Contains("scene LGSEnter", app.showUntil("scene LGSEnter"));
	}
}
