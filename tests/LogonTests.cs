/*
 * Drives each log-on path of the program against a ServerProcess and checks both the screens the
 * HostProcess shows and the lines the server logs. The helpers chain: at waits on showUntil and
 * then lets the slide end, logon and agreeAndEnter build on at, and quickPlay strings them from
 * LGSEnter to the lobby. Each test starts its own server and program, so user ids begin again at
 * 1. A second HostProcess given the first one's m_data folder is the same device started again.
 * Setup on the server side goes over HTTP, through /proxy for a registration or /server/... to act
 * on a session.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The log-on jobs: every way in from LGSEnter to the lobby, the last account, and the session kept through pause and loss.
public class LogonTests
{
	/// <summary>
	/// With no body this is a GET, with one a POST of the body as plain content; both block on
	/// .Result and return the reply text, and for the POST that holds even when the status is an
	/// error.
	/// </summary>
	private static string get(ServerProcess server, string path, string body = null)
	{
		using HttpClient http = new HttpClient();
		return body == null ? http.GetStringAsync(server.url + path).Result
			: http.PostAsync(server.url + path, new StringContent(body)).Result.Content.ReadAsStringAsync().Result;
	}

	// An account made on the server beforehand, as another device would register it.
	private static void register(ServerProcess server, string login, string password, string nick)
	{
		get(server, "/proxy", "<pack><cmd_ctr id=\"1\" path=\"/session/user/register\"><user login=\"" + login + "\" password=\"" + password + "\" nick=\"" + nick + "\"/></cmd_ctr></pack>");
	}

	// Waits until the server's log holds the text.
	private static bool serverSaw(ServerProcess server, string text)
	{
		// Polls the log up to 100 times, 100 ms apart, which is about ten seconds, then reads it
		// once more after the loop so that a line arriving during the last pause still counts.
		for (int i = 0; i < 100 && !server.log().Contains(text); i++)
			Thread.Sleep(100);
		return server.log().Contains(text);
	}

	// Shows the screen until it holds the text, then lets its slide end (a touch during the slide does nothing).
	private static string at(HostProcess app, string text)
	{
		string screen = app.showUntil(text);
		// Sent after the screen is found, so the screen returned is the one seen before the pause,
		// and the caller's next command reaches a screen whose slide is over.
		app.send("wait 0.5");
		return screen;
	}

	/// <summary>
	/// Starts on LGSEnter and ends once the log-on request is tapped; the caller waits for
	/// whichever screen the answer leads to.
	/// </summary>
	private static void logon(HostProcess app, string login, string password)
	{
		app.send("tap onLoginTouch");
		at(app, "scene LGSLogon");
		app.send("type login " + login);
		app.send("type password " + password);
		app.send("tap onLogonTouch");
	}

	// From LGSEnter (or the screen shown, screenTap null) through the Agree toggle to the Enter button.
	private static void agreeAndEnter(HostProcess app, string screenTap, string screen, string enter)
	{
		// A null screenTap serves callers that are already on the target screen, for example after
		// a back or after an Enter that was refused.
		if (screenTap != null)
			app.send("tap " + screenTap);
		at(app, "scene " + screen);
		// The Agree toggle is touched and its change handler tapped before Enter, because Enter
		// stays disabled until the rules are agreed, as the quick play test checks.
		app.send("tap onTouch Agree");
		app.send("tap onAgreeChange");
		app.send("tap " + enter);
	}

	/// <summary>
	/// Returns the lobby screen once the quick account has logged in.
	/// </summary>
	private static string quickPlay(HostProcess app)
	{
		at(app, "scene LGSEnter");
		agreeAndEnter(app, "onQuickplayTouch", "LGSLogonQuick", "onEnterTouch Enter");
		return at(app, "scene LGSLobby");
	}

	[Fact]
	public void logsOnWithLoginAndPasswordToTheLobbyAndItsCounters()
	{
		using ServerProcess server = new ServerProcess();
		// bob1 exists on the server before the program starts, so the log on below reaches the
		// lobby without any registration.
		register(server, "bob1", "secret", "Bob");
		using HostProcess app = new HostProcess(server);
		at(app, "scene LGSEnter");
		logon(app, "bob1", "secret");
		string screen = at(app, "scene LGSLobby");
		Assert.Contains("scene LGSLobby", screen);
		// nardid.1 is the lobby's long backgammon entry, and its counter reads 0 on this new
		// server.
		Assert.Contains("nardid.1/Name: Long backgammon", screen);
		Assert.Contains("nardid.1/Count: 0", screen);
		// serverSaw polls for the point_info request because it may be logged only after the lobby
		// is already on screen.
		Assert.True(serverSaw(server, "cmd_cts /lobby/point_info"));
	}

	[Fact]
	public void sendsNothingForAShortLoginAndShowsTheErrorForAWrongPassword()
	{
		using ServerProcess server = new ServerProcess();
		register(server, "bob1", "secret", "Bob");
		using HostProcess app = new HostProcess(server);
		at(app, "scene LGSEnter");
		// bob is one letter short of the registered bob1. It is refused on the device, so the
		// screen stays on LGSLogon and the server log holds no logon line.
		logon(app, "bob", "secret");
		// wait 1 gives a request, if one had been sent, time to reach the server before its log is
		// read.
		app.send("wait 1");
		Assert.Contains("scene LGSLogon", at(app, "scene LGSLogon"));
		Assert.DoesNotContain("/session/user/logon", server.log());
		app.send("type login bob1");
		app.send("type password wrong");
		app.send("tap onLogonTouch");
		Assert.Contains("scene LGSError", at(app, "scene LGSError"));
		// The wrong password does reach the server, which answers with error 4.
		Assert.Contains("/session/user/logon id=1 user= -> error 4", server.log());
		app.send("tap onBackTouch Navbar");
		// Back from LGSError returns to LGSLogon, and the login field still holds bob1.
		Assert.Contains("input loginpassword/login: bob1", at(app, "scene LGSLogon"));
	}

	[Fact]
	public void registersANewAccountAfterATakenLoginEndsInTheError()
	{
		using ServerProcess server = new ServerProcess();
		// carol is taken before the program tries to register, so the program's second attempt
		// clashes with it.
		register(server, "carol", "secret", "Carol");
		using HostProcess app = new HostProcess(server);
		at(app, "scene LGSEnter");
		app.send("tap onRegisterTouch");
		Assert.Contains("nick/label: nick", at(app, "scene LGSRegister"));
		// The login car is refused on the device: the Assert.Single below finds only the one
		// registration made by register above.
		app.send("type login car");
		app.send("type password pw");
		app.send("type nick Carol");
		app.send("tap onRegisterTouch Register");
		app.send("wait 1");
		Assert.Contains("scene LGSRegister", at(app, "scene LGSRegister"));
		Assert.Single(Regex.Matches(server.log(), "/session/user/register"));
		app.send("type login carol");
		app.send("tap onRegisterTouch Register");
		Assert.Contains("scene LGSError", at(app, "scene LGSError"));
		// The taken login does reach the server and comes back as error 5.
		Assert.Contains("/session/user/register id=1 user= -> error 5", server.log());
		app.send("tap onBackTouch Navbar");
		at(app, "scene LGSRegister");
		// Only the login changes here; the form has kept the password pw and the nick Carol typed
		// earlier.
		app.send("type login carol2");
		app.send("tap onRegisterTouch Register");
		Assert.Contains("scene LGSLobby", at(app, "scene LGSLobby"));
		// carol was user 1, so the new account carol2 becomes user 2.
		Assert.Contains("session: user = 2", app.output());
		using HostProcess again = new HostProcess(server);
		at(again, "scene LGSEnter");
		// A second program with its own new data folder logs on with the new account and gets the
		// same user 2.
		logon(again, "carol2", "pw");
		at(again, "scene LGSLobby");
		Assert.Contains("session: user = 2", again.output());
	}

	[Fact]
	public void remindsAPasswordOfAKnownAccountOnly()
	{
		using ServerProcess server = new ServerProcess();
		// This account's login is a mail address, which is what the reminder form takes as its
		// email.
		register(server, "bob@mail.example", "secret", "Bob");
		using HostProcess app = new HostProcess(server);
		at(app, "scene LGSEnter");
		app.send("tap onLoginTouch");
		at(app, "scene LGSLogon");
		app.send("tap onRemindTouch");
		at(app, "scene LGSRemind");
		app.send("type email nobody@nowhere.example");
		app.send("tap onRemindTouch Remind");
		// Waits for any result line at all, since the unknown address gives the not-sent result.
		Assert.Contains("result: The reminder is not sent", at(app, "result:"));
		app.send("type email bob@mail.example");
		app.send("tap onRemindTouch Remind");
		Assert.Contains("result: The reminder is sent", at(app, "result: The reminder is sent"));
		Assert.Contains("remind: password asked for bob@mail.example", server.log());
	}

	[Fact]
	public void quickPlayOpensOnlyWhenAgreedAndReachesTheSameAccountAtTheNextStart()
	{
		using ServerProcess server = new ServerProcess();
		string data;
		// The using block disposes the first program before the second one starts on the same
		// folder.
		using (HostProcess app = new HostProcess(server))
		{
			at(app, "scene LGSEnter");
			app.send("tap onQuickplayTouch");
			at(app, "scene LGSLogonQuick");
			app.send("tap onEnterTouch Enter");
			// Enter without agreeing opens nothing; the host only logs that Enter is disabled.
			Assert.True(app.expect("host: Enter is disabled"));
			agreeAndEnter(app, null, "LGSLogonQuick", "onEnterTouch Enter");
			Assert.Contains("scene LGSLobby", at(app, "scene LGSLobby"));
			// The device folder is kept for the restart below.
			data = app.m_data;
		}
		using HostProcess again = new HostProcess(server, data: data);
		// Started again on the same folder, the program opens LGSLogonLast with the saved quick1
		// account instead of LGSEnter, and Enter there gives back user 1.
		string last = at(again, "scene LGSLogonLast");
		Assert.Contains("Nick/UILabel: quick1", last);
		again.send("tap onEnterTouch Enter");
		Assert.Contains("scene LGSLobby", at(again, "scene LGSLobby"));
		Assert.Contains("session: user = 1", again.output());
	}

	[Fact]
	public void logsOnByTheGameServiceFromItsScreenAndFromTheSocialScreenOnEveryDevice()
	{
		using ServerProcess server = new ServerProcess();
		// data keeps only the first device's folder, which is player-7's, for the restart after
		// the loop.
		string data = null;
		// The same player on a second device is the same user; another player is another.
		foreach ((string player, int user) in new[] { ("player-7", 1), ("player-7", 1), ("player-8", 2) })
			using (HostProcess app = new HostProcess(server, player: player))
			{
				// Waits for the game service button's label rather than for a scene name.
				at(app, "GooglePlayCenter/label");
				agreeAndEnter(app, "onGooglePlayCenterTouch", "LGSLogonGooglePlay", "onEnterTouch Enter");
				Assert.Contains("scene LGSLobby", at(app, "scene LGSLobby"));
				Assert.Contains("session: user = " + user, app.output());
				data ??= app.m_data;
			}
		using HostProcess again = new HostProcess(server, player: "player-7", data: data);
		at(again, "scene LGSLogonLast");
		again.send("tap onLeaveTouch Leave");
		at(again, "scene LGSEnter");
		agreeAndEnter(again, "onSocialTouch", "LGSLogonSocial", "onEnter2Touch Enter2");
		Assert.Contains("scene LGSLobby", at(again, "scene LGSLobby"));
		Assert.Contains("session: user = 1", again.output());
	}

	[Theory]
	[InlineData("onEnter1Touch Enter1", "vk")]
	[InlineData("onEnter3Touch Enter3", "fb")]
	public void logsOnWithTheSocialNetworksTestUser(string enter, string social)
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server, vkUser: "vk-5", fbUser: "fb-5");
		// Both social test users are set, so each InlineData chooses one by its Enter button:
		// Enter1 ends with social = vk and Enter3 with social = fb.
		at(app, "scene LGSEnter");
		agreeAndEnter(app, "onSocialTouch", "LGSLogonSocial", enter);
		Assert.Contains("scene LGSLobby", at(app, "scene LGSLobby"));
		Assert.Contains("LGSession onSecretKey social = " + social, app.output());
		Assert.Contains("http POST /auth/index.php -> 200 ok", server.log());
	}

	[Fact]
	public void aCancelledSocialLoginEndsInTheError()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		at(app, "scene LGSEnter");
		// This HostProcess is given no vkUser, so the Enter1 social log on ends in LGSError and no
		// logon request reaches the server.
		agreeAndEnter(app, "onSocialTouch", "LGSLogonSocial", "onEnter1Touch Enter1");
		Assert.Contains("scene LGSError", at(app, "scene LGSError"));
		Assert.DoesNotContain("/session/user/logon", server.log());
	}

	[Fact]
	public void readsTheRulesAndTheLobbysBackAsksToExit()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		at(app, "scene LGSEnter");
		app.send("tap onQuickplayTouch");
		at(app, "scene LGSLogonQuick");
		app.send("tap onRulesTouch Rules");
		Assert.Contains("LGVRulesText: Long backgammon", at(app, "scene LGSRules"));
		// back from the rules returns to LGSLogonQuick, where agreeAndEnter carries on without a
		// screen tap.
		app.send("back");
		agreeAndEnter(app, null, "LGSLogonQuick", "onEnterTouch Enter");
		at(app, "scene LGSLobby");
		// back in the lobby does not leave it; it opens the exit modal instead.
		app.send("back");
		Assert.Contains("Title: Exit game?", at(app, "modal LGVModalExit"));
		app.send("tap onNoTouch LGVModalExit");
		// wait 1 lets the modal close before the lobby screen is checked for it.
		app.send("wait 1");
		Assert.DoesNotContain("modal LGVModalExit", at(app, "scene LGSLobby"));
	}

	[Fact]
	public void theSessionSleepsAndWakesWithThePause()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		quickPlay(app);
		// pause puts the session to sleep, and resume wakes it with a wake request for user 1.
		app.send("pause");
		Assert.True(app.expect("session: now is sleeping"));
		app.send("resume");
		Assert.True(app.expect("session: wake session ok"));
		Assert.DoesNotContain("modal", at(app, "scene LGSLobby"));
		string log = server.log();
		Assert.Contains("/session/user/wake id=1 user=1 -> ok", log);
		// After the wake the lobby's point_info request is expected again, in a log line tagged
		// tcp #2.
		Assert.True(serverSaw(server, "tcp #2 cmd_cts /lobby/point_info"));
	}

	[Fact]
	public void aDroppedSessionShowsTheFatalErrorAndCloseGoesBack()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		quickPlay(app);
		get(server, "/server/drop?user=1");
		// Dropping user 1 on the server while the program sits in the lobby leads to LGSFatal.
		Assert.Contains("scene LGSFatal", at(app, "scene LGSFatal"));
		app.send("tap onCloseTouch close");
		Assert.Contains("scene LGSEnter", at(app, "scene LGSEnter"));
	}

	[Fact]
	public void theWakeOfAnExpiredSessionGoesBackToTheLogOnMenu()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		quickPlay(app);
		app.send("pause");
		Assert.True(app.expect("session: now is sleeping"));
		get(server, "/server/drop?user=1");
		// The session is dropped while it sleeps, so the wake on resume finds it expired and the
		// program returns to LGSEnter, which now offers the last account.
		app.send("resume");
		Assert.True(app.expect("session has expired"));
		Assert.Contains("Last/label: Use last account", at(app, "scene LGSEnter"));
	}
}
