/*
 * Each test starts its own ServerProcess and a HostProcess joined to it, both disposed by using.
 * The tests drive the app with text commands such as tap, wait, show, pause and resume. Results
 * are read three ways: expect waits for a line in the app's output, showUntil returns a screen
 * dump once it holds a given text, and server.log gives the requests the server recorded.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The bank: its store from the server, free coins, the review reward, an unpaid purchase, pause and resume.
public class BankTests
{
	// Quick play to the lobby, then the bank from the lobby's tile, its store shown.
	private static string toBank(HostProcess app)
	{
		app.logOn();
		app.send("tap onBankTouch");
		return app.showUntil("Buy coins");
	}

	// The cell that shows the title, e.g. LGVBankBuyCell1 for "Daily bonus".
	private static string cell(string screen, string title)
	{
		// A title that no cell shows gives an empty string, because Groups[1].Value is empty on a
		// failed match, so the tap that follows names no cell.
		return Regex.Match(screen, @"(LGVBankBuyCell\d+)/Title: " + title).Groups[1].Value;
	}

	private static int count(string text, string part)
	{
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	private static string backToLobby(HostProcess app)
	{
		app.send("tap onBackTouch Navbar");
		app.send("wait 1");
		return app.showUntil("scene LGSLobby");
	}

	[Fact]
	public void opensTheStoreFromTheLobbyTheNavbarAndTheToolbar()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		app.logOn();
		app.send("tap onBankTouch");
		// Showing right after the tap catches the wait modal while the store loads; by the time
		// Buy coins appears, it must be gone.
		app.send("show");
		Assert.True(app.expect("modal LGVModalWait"));
		string screen = app.showUntil("Buy coins");
		Assert.Contains("Navbar/Caption: Bank", screen);
		Assert.Contains("/Title: Free coins", screen);
		Assert.Contains("/Title: Special offers", screen);
		Assert.Contains(cell(screen, "Daily bonus") + "/Amount: 50", screen);
		Assert.Contains(cell(screen, "Daily bonus") + "/Price: Free", screen);
		Assert.Contains(cell(screen, "Subscribe to the news") + "/Amount: 100", screen);
		// With no saved launch count the review offer is absent;
		// givesTheReviewRewardOnceAndOpensItsPage writes a count of 7 first to bring it.
		Assert.DoesNotContain("Review the game", screen);
		Assert.DoesNotContain("modal LGVModalWait", screen);
		backToLobby(app);
		app.send("tap onBankTouch Navbar");
		Assert.Contains("Daily bonus", app.showUntil("Daily bonus"));
		backToLobby(app);
		app.send("tap onBankTouch Toolbar");
		Assert.Contains("Daily bonus", app.showUntil("Daily bonus"));
		Assert.DoesNotContain("Exception", app.output());
	}

	[Fact]
	public void collectsFreeCoinsOnceUntilTheirNextBuy()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		string screen = toBank(app);
		app.send("tap onTouch " + cell(screen, "Daily bonus"));
		Assert.True(app.expect("Free item purchase successful"));
		Assert.True(app.expect("LGSBank OnBankLoad"));
		// The server keeps hundredths of the shown coins. The start of 1 000 is 100000, and the
		// bonus of 50 adds 5000, giving 105000, which the lobby shows as 1 050.
		Assert.True(app.expect("balance query ok = 105000"));
		// A second tap on the reloaded bank must add nothing: the lobby still shows 1 050, and the
		// server saw a single add_free_points.
		app.send("tap onTouch " + cell(app.showUntil("Daily bonus"), "Daily bonus"));
		app.send("wait 1");
		Assert.Contains("Bank/UILabel: 1 050", backToLobby(app));
		Assert.Equal(1, count(server.log(), "bank add_free_points"));
	}

	[Fact]
	public void givesTheReviewRewardOnceAndOpensItsPage()
	{
		using ServerProcess server = new ServerProcess();
		string data = Path.Combine(Path.GetTempPath(), "lgdata-" + Guid.NewGuid().ToString("N"));
		// A launch count of 7 in user 1's data folder makes the bank offer the review reward.
		Directory.CreateDirectory(Path.Combine(data, "data", "userData1.00", "1"));
		File.WriteAllText(Path.Combine(data, "data", "userData1.00", "1", "launchCount"), "7");
		using HostProcess app = new HostProcess(server, data: data);
		string screen = toBank(app);
		app.send("tap onTouch " + cell(screen, "Review the game"));
		Assert.True(app.expect("Application.OpenURL: https://play.example/store/apps/details?id=nardi_and"));
		Assert.True(app.expect("balance query ok = 110000"));
		Assert.DoesNotContain("Review the game", app.showUntil("Daily bonus"));
		Assert.Equal("1", File.ReadAllText(Path.Combine(data, "data", "userData1.00", "1", "review")));
		// Item 10003 is the review reward; its 100 coins take the balance from 100000 to 110000.
		Assert.Contains("bank add_free_points 10003 user=1 -> ok", server.log());
	}

	[Fact]
	public void anUnpaidPurchaseAddsNothingAndTheBankGoesOn()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		string screen = toBank(app);
		app.send("tap onTouch " + cell(screen, "coins_1000"));
		// Buying the paid item fails. The test then checks that the bank still takes a free
		// purchase and that no receipt check reached the server.
		Assert.True(app.expect("purchase Failed"));
		screen = app.showUntil("scene LGSBank");
		Assert.DoesNotContain("modal LGVModalWait", screen);
		app.send("tap onTouch " + cell(screen, "Subscribe to the news"));
		Assert.True(app.expect("balance query ok = 110000"));
		Assert.Contains("Bank/UILabel: 1 100", backToLobby(app));
		Assert.DoesNotContain("check_receipt", server.log());
	}

	[Fact]
	public void hidesTheWaitOnWakeAndGoesOn()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		string screen = toBank(app);
		app.send("tap onTouch " + cell(screen, "Daily bonus"));
		// Pausing straight after the tap puts the app to sleep while the bonus purchase's wait
		// modal can still be up; after resume it must be gone.
		app.send("pause");
		Assert.True(app.expect("app: sleep ok"));
		app.send("resume");
		Assert.True(app.expect("session: wake session ok"));
		screen = app.showUntil("Daily bonus");
		Assert.DoesNotContain("modal LGVModalWait", screen);
		app.send("tap onTouch " + cell(screen, "Subscribe to the news"));
		// 115000 counts both rewards: 100000, plus 5000 for the bonus tapped before the pause,
		// plus 10000 for the subscription.
		Assert.True(app.expect("balance query ok = 115000"));
	}

	[Fact]
	public void refusesTheTopUpWhileTheBalanceIsOverItsMinimum()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		string screen = toBank(app);
		app.send("tap onTouch " + cell(screen, "Top up when low"));
		app.send("wait 1");
		Assert.Contains("Bank/UILabel: 1 000", backToLobby(app));
		// No request for item 10002 reaches the server, so the refusal is made in the app and the
		// lobby keeps 1 000.
		Assert.DoesNotContain("10002", server.log());
	}
}
