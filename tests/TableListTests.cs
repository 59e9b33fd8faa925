/*
 * Checks the lobby's table lists against a live server. Other players, built as Player objects,
 * log on over the HTTP proxy and create, change, join or leave tables while the app shows the
 * list. Each test waits on the app's screen text for the change, then asserts labels or a
 * navigator line. Bets show a hundredth of the value sent: bet 5000 is expected as 50, and 200000
 * as 2 000.
 */
using System;
using System.Net.Http;
using System.Xml.Linq;
using Xunit;

// The lobby's table lists: LGSQuick (and LGSRoom) with the room's live updates, play, watch and private tables.
public class TableListTests
{
	// Another player, at the server's stand-in through its HTTP proxy: logs on with quick play and sends lobby requests.
	private sealed class Player
	{
		/// <summary>
		/// One client is shared by every Player, and each request blocks on its Result.
		/// </summary>
		private static readonly HttpClient s_http = new HttpClient();
		private readonly string m_url;
		private readonly string m_sid, m_hsh;

		public Player(ServerProcess server, string quick)
		{
			m_url = server.url + "/proxy";
			// The logon runs while m_sid is still null, so its pack goes without session
			// attributes. The sid and hsh from its answer's session element go with every later
			// request.
			XElement session = send("/session/user/logon", "<session language=\"en\"/><user quick=\"" + quick + "\"/>").Element("session");
			m_sid = (string)session.Attribute("sid");
			m_hsh = (string)session.Attribute("hsh");
		}

		public XElement send(string path, string body)
		{
			string pack = "<pack" + (m_sid == null ? "" : " sid=\"" + m_sid + "\" hsh=\"" + m_hsh + "\"") + "><cmd_ctr id=\"1\" path=\"" + path + "\">" + body + "</cmd_ctr></pack>";
			string reply = s_http.PostAsync(m_url, new StringContent(pack)).Result.Content.ReadAsStringAsync().Result;
			// The answer is the first child of msg_stc, and any name but ok fails the test here,
			// so callers only ever receive successful answers.
			XElement answer = (XElement)XElement.Parse(reply).Element("msg_stc").FirstNode;
			Assert.Equal("ok", answer.Name.LocalName);
			return answer;
		}

		// A new table of the room; its creator sits in place 1.
		public int create(string handle)
		{
			// Returns the id from the answer's table element; the tests use it for later join,
			// leave and convention calls and for Table{id} taps.
			return (int)send("/lobby/table_create", "<table room=\"1\" handle=\"" + handle + "\"/>").Element("table").Attribute("id");
		}

		public void convention(string handle, int id, string attributes)
		{
			// Always declares two places; the caller's attributes carry the bet, times, observe
			// and an optional key.
			send("/table/convention", "<table id=\"" + id + "\" room=\"1\" handle=\"" + handle + "\"/><convention places=\"2\" " + attributes + "/>");
		}

		public void join(string handle, int id, bool watch)
		{
			send("/lobby/table_join", "<table id=\"" + id + "\" room=\"1\" handle=\"" + handle + "\" watch=\"" + (watch ? "yes" : "no") + "\"/>");
		}

		public void leave(string handle, int id)
		{
			send("/lobby/table_leave", "<table id=\"" + id + "\" room=\"1\" handle=\"" + handle + "\"/>");
		}
	}

	// The lobby's long backgammon tile, then the room's tables as another player creates, changes and joins one.
	[Fact]
	public void longBackgammonListsTheRoomsTablesLive()
	{
		using ServerProcess server = new ServerProcess();
		// Bob creates his table before the app logs on, so the list already holds it, with bet 25
		// and time 1:00, when the room opens.
		Player bob = new Player(server, "bob");
		bob.create("nardid");
		using HostProcess app = new HostProcess(server);
		app.logOn();
		app.send("tap onNardidTouch");
		Assert.Contains("Places/Time: 1:00", app.showUntil("Places/Bet: 25"));

		Player eve = new Player(server, "eve");
		int second = eve.create("nardid");
		// The expected block shows bob's table first and eve's new table after it. quick1 and
		// quick3 are the nicks the test expects for bob and eve, who log on first and third.
		Assert.Contains("Nick: quick1\n  Places/Bet: 25\n  Places/Time: 1:00\n  LGVUserInTableTL/Nick: quick3", app.showUntil("Nick: quick3"));
		// turntime 30 is expected as 0:30, mars as the Mars info, and bet 5000 as 50.
		eve.convention("nardid", second, "bet=\"5000\" turntime=\"30\" roundtime=\"0\" observe=\"1\" mars=\"1\"");
		string screen = app.showUntil("Places/Bet: 50");
		Assert.Contains("Places/Time: 0:30", screen);
		Assert.Contains("Places/InfoMiddle: Mars", screen);
		Assert.Contains("/lobby/room_enter", server.log());
	}

	// Each Durak handler of the lobby opens LGSQuick on its own room.
	[Fact]
	public void durakHandlersListTheirRooms()
	{
		using ServerProcess server = new ServerProcess();
		new Player(server, "bob").create("durak2_teams");
		using HostProcess app = new HostProcess(server);
		app.logOn();
		foreach (string game in new[] { "Podkidnoy", "Dozavala", "Perevodnoy", "TeamsP", "Teams" })
		{
			app.send("tap onDurak" + game + "Touch");
			// Builds the room handle from the button name. Podkidnoy gives durak2_podkidnoy, and
			// TeamsP becomes teamsp and then durak2_teams_p. Teams stays durak2_teams, since teams
			// holds no teamsp.
			string handle = "durak2_" + game.ToLowerInvariant().Replace("teamsp", "teams_p");
			Assert.Contains("Navbar/Caption: " + handle, app.showUntil("Navbar/Caption: " + handle));
			// Every game but the last returns to the lobby, so the loop ends in the Teams room,
			// where bob's durak2_teams table must show bet 25.
			if (game != "Teams")
			{
				app.send("tap onBackTouch Navbar");
				app.showUntil("scene LGSLobby");
			}
		}
		Assert.Contains("Places/Bet: 25", app.showUntil("Places/Bet: 25"));
	}

	// LGSRoom, where the server's location leads: the player left the program in a room and logs on again.
	[Fact]
	public void theLocationLeadsToTheRoomsTableCellsLive()
	{
		using ServerProcess server = new ServerProcess();
		// A fresh temp data path is shared by both app runs, so the second start keeps what the
		// first left.
		string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lgdata-" + Guid.NewGuid().ToString("N"));
		using (HostProcess first = new HostProcess(server, data: data))
		{
			first.logOn();
			first.send("tap onNardidTouch");
			// The first run is disposed while it is in the nardid room; that is the location the
			// second logon follows.
			first.showUntil("scene LGSQuick");
		}
		Player bob = new Player(server, "bob");
		int id = bob.create("nardid");
		using HostProcess app = new HostProcess(server, data: data);
		app.showUntil("scene LGSEnter");
		// The second run quick-plays again and lands on LGSRoom, where the cell first reads 1/2
		// for bob's table.
		foreach (string command in new[] { "tap onQuickplayTouch", "wait 1", "tap onTouch Agree", "tap onAgreeChange", "tap onEnterTouch" })
			app.send(command);
		Assert.Contains("LGVRoomTableCell0/UserCount: 25", app.showUntil("LGVRoomTableCell0/GameName: 1/2"));
		new Player(server, "eve").join("nardid", id, true);
		// A watcher adds (1) to the cell's game name. When bob, the table's only seated player,
		// leaves, the cell goes.
		Assert.Contains("LGVRoomTableCell0/GameName: 1/2(1)", app.showUntil("LGVRoomTableCell0/GameName: 1/2(1)"));
		bob.leave("nardid", id);
		app.send("wait 1");
		Assert.DoesNotContain("LGVRoomTableCell0", app.showUntil("scene LGSRoom"));
		app.send("tap onBackTouch Navbar");
		app.showUntil("scene LGSLobby");
		// Going back leaves the room, which the server logs as room_leave.
		Assert.Contains("/lobby/room_leave", server.log());
	}

	// The create entry opens LGSGame with a table of the room's game and id 0 (LGSGame creates it).
	[Fact]
	public void theCreateEntryOpensTheGame()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		app.logOn();
		app.send("tap onNardidTouch");
		app.showUntil("scene LGSQuick");
		app.send("wait 1");
		app.send("tap onCreateTouch");
		// Only the navigator line that opens LGSGame is checked.
		Assert.True(app.expect("navigator: open LGSGame"));
	}

	// Play and watch open LGSGame; a private table asks its password first.
	[Fact]
	public void playWatchAndAPrivateTableOpenTheGame()
	{
		using ServerProcess server = new ServerProcess();
		Player bob = new Player(server, "bob");
		int id = bob.create("nardid");
		using HostProcess app = new HostProcess(server);
		app.logOn();
		app.send("tap onNardidTouch");
		app.showUntil("Places/Bet: 25");
		app.send("wait 1");
		// Watch and play both tap the table by its id, and back returns to the list between them.
		app.send("tap onTableWatch Table" + id);
		Assert.True(app.expect("navigator: open LGSGame"));
		app.send("wait 1");
		app.send("back");
		app.showUntil("Places/Bet: 25");
		app.send("wait 1");
		app.send("tap onTablePlay Table" + id);
		Assert.True(app.expect("navigator: open LGSGame"));
		app.send("wait 1");
		app.send("back");
		app.showUntil("Places/Bet: 25");

		// The key makes the table private: a tap on its free seat leads to LGSTablePassword, and
		// the right password abc opens the game.
		bob.convention("nardid", id, "bet=\"3000\" observe=\"1\" key=\"abc\"");
		app.showUntil("Places/Bet: 30");
		app.send("tap onButtonTouch LGVUserInTableBR/LGVAvatar");
		Assert.Contains("Navbar/Caption: Table password", app.showUntil("scene LGSTablePassword"));
		app.send("wait 1");
		app.send("type password abc");
		app.send("tap onEnterTouch");
		Assert.True(app.expect("navigator: open LGSGame"));
	}

	// A player's avatar at a table opens LGSUserInfo for that player.
	[Fact]
	public void aSeatedPlayersAvatarOpensTheUserInfo()
	{
		using ServerProcess server = new ServerProcess();
		new Player(server, "bob").create("nardid");
		using HostProcess app = new HostProcess(server);
		app.logOn();
		app.send("tap onNardidTouch");
		app.showUntil("Places/Bet: 25");
		// The tap goes to the avatar of the occupied seat, bob's, since he is the table's only
		// player.
		app.send("tap onButtonTouch LGVUserInTableTL/LGVAvatar");
		Assert.True(app.expect("navigator: open LGSUserInfo"));
	}

	// A wrong password comes back to LGSError over LGSTablePassword.
	[Fact]
	public void aWrongTablePasswordShowsTheError()
	{
		using ServerProcess server = new ServerProcess();
		Player bob = new Player(server, "bob");
		int id = bob.create("nardid");
		bob.convention("nardid", id, "bet=\"2500\" observe=\"1\" key=\"abc\"");
		using HostProcess app = new HostProcess(server);
		app.logOn();
		app.send("tap onNardidTouch");
		app.showUntil("Places/Bet: 25");
		// abd differs from the key abc, so the join fails into LGSError. Back returns to the
		// password scene, and the log shows the join request reached the server.
		app.send("tap onTablePlayPass Table" + id);
		app.showUntil("scene LGSTablePassword");
		app.send("wait 1");
		app.send("type password abd");
		app.send("tap onEnterTouch");
		app.showUntil("scene LGSError");
		app.send("back");
		Assert.Contains("scene LGSTablePassword", app.showUntil("scene LGSTablePassword"));
		Assert.Contains("/lobby/table_join", server.log());
	}

	// A table removed while the list shows it goes from the list.
	[Fact]
	public void aTableRemovedWhileShownGoes()
	{
		using ServerProcess server = new ServerProcess();
		Player bob = new Player(server, "bob");
		int id = bob.create("nardid");
		using HostProcess app = new HostProcess(server);
		app.logOn();
		app.send("tap onNardidTouch");
		app.showUntil("Places/Bet: 25");
		// Bob was the table's only player, so leaving removes the table. The wait ends on the
		// screen whose lines stop after the Bank label, with no bet left.
		bob.leave("nardid", id);
		Assert.DoesNotContain("Places/Bet", app.showUntil("scene LGSQuick\n  Navbar/Caption: nardid\n  Bank/UILabel: 1 000\n"));
	}

	// A bet over the balance locks the free seat; within the balance the seat plays.
	[Fact]
	public void aBetOverTheBalanceLocksTheSeats()
	{
		using ServerProcess server = new ServerProcess();
		Player bob = new Player(server, "bob");
		int id = bob.create("nardid");
		// The app's balance is 1 000, and bet 200000 shows as 2 000, so the free seat's tap fires
		// onTablePlayLock and the list stays. At 100000, shown as 1 000, the bet is within the
		// balance and the tap opens the game.
		bob.convention("nardid", id, "bet=\"200000\" observe=\"1\"");
		using HostProcess app = new HostProcess(server);
		app.logOn();
		app.send("tap onNardidTouch");
		app.showUntil("Places/Bet: 2 000");
		app.send("tap onButtonTouch LGVUserInTableBR/LGVAvatar");
		Assert.True(app.expect("onTablePlayLock"));
		Assert.Contains("scene LGSQuick", app.showUntil("scene LGSQuick"));

		bob.convention("nardid", id, "bet=\"100000\" observe=\"1\"");
		app.showUntil("Places/Bet: 1 000");
		app.send("tap onButtonTouch LGVUserInTableBR/LGVAvatar");
		Assert.True(app.expect("navigator: open LGSGame"));
	}
}
