/*
 * Drives two or three programs against one server through the long backgammon room. Taps on each
 * program are mixed with /server/... requests that set a table's board and dice or drop a player.
 * The helpers build on each other: player logs on and opens the room, create and join seat the
 * first two, game sets the board and has both accept, and step makes one move by its two taps.
 * Moves are checked through the program's log lines (pathAdd, turnMoveFrom, turnCommit, set=...),
 * and the end of a game through the result and bank labels. The last test runs the model's turn
 * and offer queues in-process instead.
 */
using System;
using System.Net.Http;
using System.Threading;
using Xunit;

// Long backgammon at a table: create it, join it, play a whole game, watch, leave, pause, chat, a player's info.
// The players log on one after the other: the first is user 1 ("quick1", white at place 1), the second "quick2".
public class NardiTests
{
	/// <summary>
	/// Logs on by quick play, opens the room and waits for LGSQuick, then lets one second pass
	/// before the caller's first tap.
	/// </summary>
	private static HostProcess player(ServerProcess server)
	{
		HostProcess app = new HostProcess(server);
		app.logOn();
		app.send("tap onNardidTouch");
		app.showUntil("scene LGSQuick");
		app.send("wait 1");
		return app;
	}

	private static void serverGet(ServerProcess server, string path)
	{
		using HttpClient http = new HttpClient();
		// A reply without <ok fails the test at once, so a refused setup is not mistaken for a
		// fault in the game.
		Assert.Contains("<ok", http.GetStringAsync(server.url + path).Result);
	}

	// From the room's tables: a new table with the convention form's defaults.
	private static void create(HostProcess app)
	{
		app.send("tap onCreateTouch");
		// The password input appearing shows that the convention form is open.
		app.showUntil("input LGVNardidConvention/Password");
		app.send("tap onCreateTouch LGVNardidConvention");
		// Creating the table seats its creator, so PlaceMy shows quick1.
		Assert.Contains("PlaceMy/Name: quick1", app.showUntil("PlaceMy/Name"));
	}

	private static string join(HostProcess app, string how = "onTablePlay")
	{
		// Bet: 25 in the list shows that table 1 is there to be tapped.
		app.showUntil("Bet: 25");
		app.send("tap " + how + " Table1");
		// how is onTablePlay to sit down or onTableWatch to watch; either way the screen returned
		// shows quick1 at place 1.
		return app.showUntil("Place1/Name: quick1");
	}

	// Two players at table 1, the board and the rolls set on the server's stand-in, then both accept the game.
	private static (HostProcess, HostProcess) game(ServerProcess server, string board)
	{
		HostProcess a = player(server), b = player(server);
		create(a);
		join(b);
		// Table 1 is the table that create has just made on this new server.
		serverGet(server, "/server/nardi?table=1&" + board);
		foreach (HostProcess app in new[] { a, b })
		{
			app.showUntil("ButtonWhite");
			// Each program accepts the game with the ButtonWhite on its own place.
			app.send("tap onButtonWhiteTouch PlaceMy");
		}
		return (a, b);
	}

	private static bool wait(Func<bool> done, double seconds = 40)
	{
		// Calls done every 200 ms until it returns true, and returns false once the time is up, 40
		// seconds by default.
		for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
			if (done())
				return true;
		return false;
	}

	// Two taps: the checker (again until the offer has lit it), then the cell; the step goes to the server.
	private static void step(HostProcess app, int from, int to)
	{
		Assert.True(wait(() =>
		{
			// Each round taps the checker and waits up to one second for stepNextShashka, inside
			// wait's 40-second budget.
			app.send("tap OnClick Checker" + from);
			return app.expect("stepNextShashka", 1);
		}));
		app.send("tap OnClick Cell" + to);
		// The move is logged with both cells, so a wrong cell fails the test here.
		Assert.True(app.expect("turnMoveFrom SELSALIO.Game.Nardi.Place.LGMNardiPlaceMy from = " + from + " to = " + to));
	}

	[Fact]
	public void createsATableWithTheConventionForm()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = player(server);
		a.send("tap onCreateTouch");
		Assert.Contains("Bet/Label: 25", a.showUntil("input LGVNardidConvention/Password"));
		// The picker moves bet and colour one step forward and turn time one step back. Mars and
		// Private are toggled, and the password holds an & so its escaping in the kept file can be
		// checked.
		foreach (string command in new[] { "tap onBetTouch LGVNardidConvention", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker",
			"tap onTimeTurnTouch LGVNardidConvention", "tap onPrevTouch LGVPicker", "tap onDoneTouch LGVPicker",
			"tap onVyborCvetaTouch LGVNardidConvention", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker",
			"tap onTouch ChangeMars", "tap onChangeMarsChange LGVNardidConvention",
			"tap onTouch Private", "tap onPrivateChange LGVNardidConvention", "type Password k&3y", "tap onPasswordEnd LGVNardidConvention" })
			a.send(command);
		// The form is read once the turn time shows 1:00, which the kept file stores as
		// turntime="60".
		string form = a.showUntil("TimeTurn/Label: 1:00");
		// One step up from the default bet of 25 shows 100, kept in the file as bet="10000".
		Assert.Contains("Bet/Label: 100", form);
		a.send("tap onCreateTouch LGVNardidConvention");
		Assert.Contains("PlaceMy/Name: quick1", a.showUntil("PlaceMy/Name"));
		// Once the table is made the form closes, and the game scene no longer lists it.
		Assert.DoesNotContain("LGVNardidConvention", a.showUntil("scene LGSGame"));
		Assert.Matches("/table/convention id=\\d+ user=1 -> ok", server.log());
		// The form's choices are the convention sent, which the program keeps for the next table.
		string kept = System.IO.File.ReadAllText(System.IO.Directory.GetFiles(System.IO.Path.Combine(a.m_data, "data"), "game.7.1.*.convention")[0]);
		// Every chosen value is in the file; the & of the password is written as &amp;, as XML
		// attributes require.
		foreach (string attr in new[] { "bet=\"10000\"", "turntime=\"60\"", "roundtime=\"180\"", "color=\"2\"", "mars=\"1\"", "key=\"k&amp;3y\"" })
			Assert.Contains(attr, kept);
	}

	[Fact]
	public void aSecondPlayerJoinsAndTheGameBegins()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess a, HostProcess b) = game(server, "dice=5,2");
		using (a) using (b)
		{
			Assert.Contains("Place2/Name: quick2", a.showUntil("Place2/Name: quick2"));
			Assert.Contains("PlaceMy/Name: quick2", b.showUntil("PlaceMy/Name"));
			foreach (HostProcess app in new[] { a, b })
			{
				// Both players see the first-dice view and have logged turnFirstDice.
				Assert.Contains("LGVNardiFirstDice/Title", app.showUntil("LGVNardiFirstDice/Title"));
				Assert.Contains("turnFirstDice", app.output());
			}
			// After that, Dice2/Value shows on the first player's screen.
			Assert.Contains("Dice2/Value", a.showUntil("Dice2/Value"));
		}
	}

	[Fact]
	public void playsAWholeGameWithTheServersDiceAndOfferedSteps()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess a, HostProcess b) = game(server, "white=8:1,0:14&black=20:1,0:14&dice=6,1,21,66");
		using (a) using (b)
		{
			// Whichever program logs pathAdd first has the first move, and the other one waits.
			Assert.True(wait(() => a.output().Contains("pathAdd") || b.output().Contains("pathAdd")));
			bool aFirst = a.output().Contains("pathAdd");
			HostProcess first = aFirst ? a : b, second = aFirst ? b : a;
			// The first mover rolled 2 and 1: a cell the server did not offer is not taken.
			first.send("tap OnClick Checker" + (aFirst ? 8 : 20));
			first.send("tap OnClick Cell" + (aFirst ? 3 : 15));
			Assert.False(first.expect("turnMoveFrom", 2));
			// 8 to 6 and then 6 to 5 (for black, 20 to 18 to 17) uses both dice. The turn is then
			// committed, and the other program receives the set holding both steps.
			step(first, aFirst ? 8 : 20, aFirst ? 6 : 18);
			step(first, aFirst ? 6 : 18, aFirst ? 5 : 17);
			Assert.True(first.expect("turnCommit"));
			Assert.True(second.expect(aFirst ? "set=\"8,6;6,5\"" : "set=\"20,18;18,17\""));
			// The second rolled 6-6 and bears off its last checker.
			Assert.True(wait(() => second.output().Contains("pathAdd")));
			// The second mover plays 20 to 14 and bears off at 25 as black, or plays 8 to 2 and
			// bears off at 0 as white.
			step(second, aFirst ? 20 : 8, aFirst ? 14 : 2);
			step(second, aFirst ? 14 : 2, aFirst ? 25 : 0);
			string winner = aFirst ? "quick2" : "quick1", loser = aFirst ? "quick1" : "quick2";
			Assert.Contains(winner + " win +25", second.showUntil("Result"));
			// The bank starts at 1 000, so the winner's +25 makes it 1 025 and the loser's -25
			// makes it 975.
			Assert.Contains("Bank/UILabel: 1 025", second.showUntil("Bank/UILabel: 1 025"));
			string lost = first.showUntil("Bank/UILabel: 975");
			Assert.Contains("Bank/UILabel: 975", lost);
			Assert.Contains(loser + " lose -25", lost);
		}
	}

	[Fact]
	public void aThirdPlayerCannotJoinTheFullTableButWatchesTheMoves()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess a, HostProcess b) = game(server, "white=1:1,0:14&black=13:1,0:14&dice=6,1,21");
		using (a) using (b)
		using (HostProcess c = player(server))
		{
			c.showUntil("Bet: 25");
			c.send("tap onTablePlay Table1");
			// A tap to play at the full table ends in LGSError.
			Assert.Contains("scene LGSError", c.showUntil("scene LGSError"));
			c.send("back");
			c.showUntil("scene LGSQuick");
			c.send("wait 1");
			// onTableWatch opens the table as a watcher, who sees both seated players.
			Assert.Contains("Place2/Name: quick2", join(c, "onTableWatch"));
			Assert.True(wait(() => a.output().Contains("pathAdd") || b.output().Contains("pathAdd")));
			bool aFirst = a.output().Contains("pathAdd");
			// A single step, 1 to 0 for white or 13 to 25 for black, ends the game. The watcher
			// receives that step's set and then sees the winner's result.
			step(aFirst ? a : b, aFirst ? 1 : 13, aFirst ? 0 : 25);
			Assert.True(c.expect(aFirst ? "set=\"1,0\"" : "set=\"13,0\"", 30));
			Assert.Contains((aFirst ? "quick1" : "quick2") + " win +25", c.showUntil("Result"));
		}
	}

	[Fact]
	public void aPlayerWhoLeavesDuringTheGameLosesIt()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess a, HostProcess b) = game(server, "dice=5,2");
		using (a) using (b)
		{
			// b leaves while the first dice are shown, and a is given the win: 1 000 + 25 shows as
			// 1 025.
			b.showUntil("LGVNardiFirstDice/Title");
			b.send("tap onBackTouch Navbar");
			Assert.Contains("scene LGSQuick", b.showUntil("scene LGSQuick"));
			Assert.Contains("quick1 win +25", a.showUntil("Result"));
			Assert.Contains("Bank/UILabel: 1 025", a.showUntil("Bank/UILabel: 1 025"));
			a.send("back");
			Assert.Contains("scene LGSQuick", a.showUntil("scene LGSQuick"));
			Assert.Matches("table_leave id=\\d+ user=1 -> ok", server.log());
		}
	}

	[Fact]
	public void aPlayerDroppedByTheServerLeavesTheTable()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = player(server);
		using HostProcess b = player(server);
		create(a);
		join(b);
		// The server drops user 2, the second player to log on, from the table.
		serverGet(server, "/server/table_drop?user=2");
		Assert.Contains("scene LGSQuick", b.showUntil("scene LGSQuick"));
		// showUntil returns as soon as LGSGame shows, so wait repeats it until Place2 is gone from
		// a's table.
		Assert.True(wait(() => !a.showUntil("scene LGSGame").Contains("Place2/Name")));
	}

	[Fact]
	public void theGameSleepsAndWakesAndComesBackFromHelp()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess a, HostProcess b) = game(server, "dice=5,2");
		using (a) using (b)
		{
			a.showUntil("Dice2/Value");
			// After two seconds of pause, resume leads to onContext being logged, and the board
			// then shows 15 on Checker24 and Checker12.
			a.send("pause");
			a.send("wait 2");
			a.send("resume");
			Assert.True(a.expect("onContext"));
			string screen = a.showUntil("Checker24/UILabel: 15");
			Assert.Contains("Place2/Name: quick2", screen);
			Assert.Contains("Checker12/UILabel: 15", screen);
			// Help opens over the game and back returns to the same table; a second back leaves
			// the table for the room.
			a.send("tap onInfoTouch");
			a.showUntil("scene LGSHelp");
			a.send("tap onBackTouch Navbar");
			Assert.Contains("Place2/Name: quick2", a.showUntil("scene LGSGame"));
			a.send("tap onBackTouch Navbar");
			Assert.Contains("scene LGSQuick", a.showUntil("scene LGSQuick"));
		}
	}

	[Fact]
	public void aChatMessageReachesTheOtherPlayer()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = player(server);
		using HostProcess b = player(server);
		create(a);
		join(b);
		// The sender's chat shows its own message as Line0, and the other player's chat opens with
		// the same line.
		a.send("tap onChatTouch LGVNardi");
		a.showUntil("modal LGVGameChat");
		a.send("type Message good luck");
		a.send("tap onSendTouch LGVGameChat");
		Assert.Contains("Line0: quick1: good luck", a.showUntil("Line0"));
		b.send("tap onChatTouch LGVNardi");
		Assert.Contains("Line0: quick1: good luck", b.showUntil("Line0"));
	}

	[Fact]
	public void aPlayersAvatarOpensTheirInfo()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = player(server);
		create(a);
		// Touching the avatar at User1 opens LGSUserInfo, which is checked in the log rather than
		// on screen.
		a.send("tap onTouch User1");
		Assert.True(a.expect("open LGSUserInfo"));
	}

	/// <summary>
	/// Sets m_gameRun so that the helper counts as a running game in the queue test below.
	/// </summary>
	private class RunningNardi : SELSALIO.Game.Nardi.LGANardi
	{
		public RunningNardi() { m_gameRun = true; }
	}

	// An offer queued behind a turn waits while that turn animates, and comes once the animation ends.
	[Fact]
	public void anOfferWaitsForTheTurnQueuedBeforeIt()
	{
		// The model gets only what the queues use: a running helper and two empty queues.
		SELSALIO.Game.Nardi.LGMNardi model = new SELSALIO.Game.Nardi.LGMNardi { m_adapterHelper = new RunningNardi() };
		model.m_offerQueue = new System.Collections.Generic.Queue<SELSALIO.Common.LGCallback>();
		model.m_turnQueue = new System.Collections.Generic.Queue<SELSALIO.Common.LGCallback>();
		System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string>();
		// The turn callback raises m_animate, as a turn's animation would, so the offer queued
		// after it has to wait again.
		Action<object> turn = o => { seen.Add("turn"); model.m_animate++; }, offer = o => seen.Add("offer");
		// m_animate starts at 1, so neither the turn nor the offer runs when it is added.
		model.m_animate = 1;
		model.addTurnToTheQueue(SELSALIO.Common.LGCallback.lgCallback(model, turn));
		model.addOfferToTheQueue(SELSALIO.Common.LGCallback.lgCallback(model, offer));
		// Bringing m_animate to 0 runs the turn, which sets it back to 1, so only "turn" has been
		// seen.
		model.m_animate--;
		Assert.Equal(new[] { "turn" }, seen);
		// The second drop to 0 finally lets the offer through.
		model.m_animate--;
		Assert.Equal(new[] { "turn", "offer" }, seen);
	}
}
