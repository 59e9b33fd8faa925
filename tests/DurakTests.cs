using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xunit;

// Durak's jobs, two or three players at one table of the server's stand-in, each through its own program. The server's
// hook deals the cards (the shuffle's answer) so that the games go as written.
public class DurakTests
{
	private static readonly HttpClient s_http = new HttpClient();

	// The lobby's tile, the room's list, then a new table with the convention's commands.
	private static void create(HostProcess app, string tile, params string[] convention)
	{
		app.send("tap onDurak" + tile + "Touch");
		app.showUntil("scene LGSQuick");
		app.send("wait 1");
		app.send("tap onCreateTouch");
		app.showUntil("input LGVDurakConvention/Password");
		foreach (string command in convention.Concat(new[] { "tap onCreateTouch LGVDurakConvention" }))
			app.send(command);
		app.showUntil("PlaceMy/Name");
	}

	private static void join(HostProcess app, string tile)
	{
		app.send("tap onDurak" + tile + "Touch");
		app.showUntil("Places/Bet");
		app.send("tap onTablePlay Table1");
	}

	// The order of the deck that deals the hands of places 1, 2.., then the trump, then the cards as they are drawn.
	private static void deal(ServerProcess server, int size, params string[] cards)
	{
		const string values = "23456789TJQKA";
		List<int> deck = Enumerable.Range(0, 4).SelectMany(s => Enumerable.Range(size == 24 ? 8 : 5, size == 24 ? 6 : 9).Select(v => s * 13 + v)).ToList();
		List<int> order = string.Join(" ", cards).Split(' ').Select(c => "SCDH".IndexOf(c[1]) * 13 + values.IndexOf(c[0]) + 1).ToList();
		order.AddRange(deck.Where(c => !order.Contains(c)));
		order.Reverse();
		string answer = s_http.GetStringAsync(server.url + "/server/durak?table=1&deck=" + string.Join(",", order.Select(c => deck.IndexOf(c)))).Result;
		Assert.Contains("ok", answer);
	}

	// Both players at a two-place table take the game's offer.
	private static void begin(HostProcess a, HostProcess b)
	{
		b.showUntil("ButtonWhite/UILabel: Start");
		a.showUntil("ButtonWhite/UILabel: Start");
		a.send("tap onButtonWhiteTouch PlaceMy");
		b.send("tap onButtonWhiteTouch PlaceMy");
	}

	// A player's touch, then what a player (it, or the other) sees once it is done.
	private static string play(HostProcess who, string command, HostProcess sees, string text)
	{
		who.send(command);
		string screen = sees.showUntil(text);
		Assert.Contains(text, screen);
		return screen;
	}

	private static string card(HostProcess app, string id) { return "tap OnClick MyHand/Card" + id; }

	// 24 cards, trump hearts: place 1 holds the lowest trump and leads; place 2 beats once, then takes every time.
	private static readonly string[] s_podkidnoy = { "9S 9C 9D TH TS TC", "JS QH KH AH AS AC", "9H", "TD JC JD JH QD KD AD KS QC KC QS" };

	private static void podkidnoy(ServerProcess server, HostProcess a, HostProcess b)
	{
		a.logOn();
		b.logOn();
		create(a, "Podkidnoy", "tap onGameTypeTouch LGVDurakConvention", "wait 1", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker", "wait 1");
		deal(server, 24, s_podkidnoy);
		join(b, "Podkidnoy");
		begin(a, b);
		b.showUntil("Place1Hand/Count: 6");
	}

	// Job 1: a private table of 24 cards at a bet of 100, joined with its password; place 1 shuffles, each gets six cards.
	[Fact]
	public void aPrivateTableIsCreatedJoinedAndDealt()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		using HostProcess b = new HostProcess(server);
		a.logOn();
		b.logOn();
		create(a, "Podkidnoy", "tap onGameTypeTouch LGVDurakConvention", "wait 1", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker",
			"wait 1", "tap onBetTouch LGVDurakConvention", "wait 1", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker", "wait 1",
			"tap onTouch Private", "tap onPrivateChange LGVDurakConvention", "type Password abc", "tap onPasswordEnd LGVDurakConvention");
		b.send("tap onDurakPodkidnoyTouch");
		b.showUntil("Places/Bet: 100");
		b.send("tap onTablePlayPass Table1");
		b.showUntil("scene LGSTablePassword");
		b.send("wait 1");
		b.send("type password abc");
		b.send("tap onEnterTouch");
		begin(a, b);
		string screen = a.showUntil("Place2Hand/Count: 6");
		Assert.Equal(6, screen.Split('\n').Count(l => l.Contains("MyHand/Card")));
		Assert.Contains("LGVDurak/Trump: ", screen);
		Assert.Contains("Deck/Count: 11", screen);
		Assert.Contains("Place1Hand/Count: 6", b.showUntil("Place1Hand/Count: 6"));
		string log = server.log();
		Assert.Contains("/table/shuffle id=", log.Substring(log.IndexOf("durak begins")));
		Assert.Contains("/table/voting_custom", log);
	}

	// A touch of a card to throw in after a take, then the next one; the last one ends the turn at once (nothing left to add).
	private static void throwIn(HostProcess who, params string[] cards)
	{
		for (int i = 0; i < cards.Length - 1; i++)
			play(who, card(who, cards[i]), who, "Field/Card" + cards[i] + ": ");
		who.send(card(who, cards[cards.Length - 1]));
	}

	// Job 2: a whole game of three at 24 cards: attack, take, throw in, the refills, beat and done; place 3 runs out of
	// cards and leaves the game by the miss vote, the other two play on, place 2 runs out, the end vote, the bets shared.
	[Fact]
	public void aWholeGameOfPodkidnoyEndsWithTheFoolPaying()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		using HostProcess b = new HostProcess(server);
		using HostProcess c = new HostProcess(server);
		a.logOn();
		b.logOn();
		c.logOn();
		create(a, "Podkidnoy", "tap onPlacesTouch LGVDurakConvention", "wait 1", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker", "wait 1",
			"tap onGameTypeTouch LGVDurakConvention", "wait 1", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker", "wait 1");
		deal(server, 24, "JS JC JD JH AS AC", "QS QC QD QH KD KH", "9S 9C 9D 9H KS KC", "AH", "TS TC TD TH AD");
		join(b, "Podkidnoy");
		b.showUntil("PlaceMy/Name");
		join(c, "Podkidnoy");
		foreach (HostProcess p in new[] { c, b, a })
		{
			p.showUntil("ButtonWhite/UILabel: Start");
			p.send("tap onButtonWhiteTouch PlaceMy");
		}
		c.showUntil("Place2Hand/Count: 6");

		play(c, card(c, "8"), a, "ButtonRed/UILabel: Take");
		a.send("tap onButtonRedTouch PlaceMy");
		throwIn(c, "21", "34", "47");
		Assert.Contains("Place1Hand/Count: 10", b.showUntil("Deck/Count: 1"));
		play(b, card(b, "11"), c, "Field/Pairs: QS/-");
		play(c, card(c, "12"), b, "Field/Pairs: QS/KS");
		play(b, card(b, "24"), c, "Field/Pairs: QS/KS QC/-");
		play(c, card(c, "25"), b, "ButtonGreen/UILabel: Done");
		play(b, "tap onButtonGreenTouch PlaceMy", c, "Trash/Count: 4");
		Assert.Contains("Trump/Suit: Hearts", b.showUntil("MyHand/Card52: AH"));

		play(c, card(c, "9"), a, "ButtonRed/UILabel: Take");
		a.send("tap onButtonRedTouch PlaceMy");
		throwIn(c, "22", "35", "48");
		Assert.Contains("Place3/Score: 1", a.showUntil("Place3/Score: 1"));
		foreach (string[] pair in new[] { new[] { "37", "50", "4" }, new[] { "38", "51", "2" }, new[] { "39", "52", "0" } })
		{
			play(b, card(b, pair[0]), a, "ButtonRed/UILabel: Take");
			a.send("tap onButtonRedTouch PlaceMy");
			b.send(card(b, pair[1]));
			if (pair[2] != "0")
				a.showUntil("Place2Hand/Count: " + pair[2]);
		}
		string screen = c.showUntil("Bank/UILabel: 1 035");
		Assert.Contains("LGVDurak/Result: quick1 lose -25; quick2 lose -10; quick3 win +35", screen);
		Assert.Contains("Bank/UILabel: 975", a.showUntil("Bank/UILabel: 975"));
		Assert.Contains("Bank/UILabel: 990", b.showUntil("Bank/UILabel: 990"));
		string log = server.log();
		Assert.Matches(@"/table/voting id=\d+ user=3 -> ok", log);
		Assert.Matches(@"/table/voting id=\d+ user=[12] -> ok", log);
		Assert.Contains("game over, cash -2500 -1000 3500", log);
	}

	// Job 3: perevodnoy. Place 1 calls a beaten turn done; place 2 attacks, place 1 passes it on with a trump of the same value
	// (one of two targets: beat or pass on), and place 2, which cannot beat both, takes them.
	[Fact]
	public void perevodnoyPassesTheAttackOnToTheNextPlayer()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		using HostProcess b = new HostProcess(server);
		a.logOn();
		b.logOn();
		create(a, "Perevodnoy");
		deal(server, 36, "9S 6H 7H 8D TC JC", "TS 7D QS KS AS AH", "KH", "6C 8S");
		join(b, "Perevodnoy");
		begin(a, b);
		b.showUntil("Place1Hand/Count: 6");
		play(a, card(a, "8"), b, "Field/Pairs: 9S/-");
		play(b, card(b, "9"), a, "ButtonGreen/UILabel: Done");
		play(a, "tap onButtonGreenTouch PlaceMy", b, "Trash/Count: 2");
		play(b, card(b, "32"), a, "Field/Pairs: 7D/-");
		string screen = play(a, card(a, "45"), a, "Field/Target2");
		Assert.Contains("Field/Target1", screen);
		play(a, "tap OnClick Field/Target2", a, "Place2Hand/Count: 7");
		Assert.Contains("MyHand/Card32: 7D", b.showUntil("MyHand/Card45: 7H"));
		Assert.Contains("<Turn card=\"45\" place=\"2\"", b.output());
	}

	// Job 4: a card that does not beat and a throw-in of a value not on the field cannot be played: nothing is sent.
	[Fact]
	public void aMoveTheRulesRefuseChangesNothing()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		using HostProcess b = new HostProcess(server);
		podkidnoy(server, a, b);
		play(a, card(a, "8"), b, "Field/Pairs: 9S/-");
		b.send(card(b, "26"));
		a.send(card(a, "9"));
		a.send("wait 2");
		b.send("wait 2");
		Assert.Contains("MyHand/Card9: 10S", a.showUntil("Field/Pairs: 9S/-"));
		Assert.Contains("MyHand/Card26: AC", b.showUntil("Field/Pairs: 9S/-"));
		Assert.Equal(2, server.log().Split("/table/send_all").Length - 1);
		play(b, card(b, "10"), a, "Field/Pairs: 9S/JS");
	}

	// Job 5: a watcher follows the game; a player paused while the other moved comes back to the game as it is now;
	// a player who leaves loses, the watcher may take the free place.
	[Fact]
	public void aWatcherFollowsAPausedPlayerComesBackAndALeaverLoses()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		using HostProcess b = new HostProcess(server);
		using HostProcess c = new HostProcess(server);
		podkidnoy(server, a, b);
		c.logOn();
		c.send("tap onDurakPodkidnoyTouch");
		c.showUntil("Places/Bet");
		c.send("tap onTableWatch Table1");
		c.showUntil("Place2Hand/Count: 6");
		play(a, card(a, "8"), c, "Field/Pairs: 9S/-");
		b.send("pause");
		b.send("wait 1");
		play(a, card(a, "21"), c, "Field/Pairs: 9S/- 9C/-");
		b.send("resume");
		Assert.Contains("Place1Hand/Count: 4", b.showUntil("Field/Pairs: 9S/- 9C/-"));
		play(b, card(b, "10"), c, "Field/Pairs: 9S/JS 9C/-");
		a.send("tap onBackTouch Navbar");
		Assert.Contains("LGVDurak/Result: quick1 lose -25; quick2 win +25", b.showUntil("Bank/UILabel: 1 025"));
		Assert.Contains("ButtonJoin/UILabel: Join", c.showUntil("ButtonJoin"));
		Assert.Contains("scene LGSQuick", a.showUntil("scene LGSQuick"));
	}

	// Job 5: a player the server drops from the table loses, and its program goes back to the room's list.
	[Fact]
	public void aPlayerDroppedByTheServerLoses()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		using HostProcess b = new HostProcess(server);
		podkidnoy(server, a, b);
		play(a, card(a, "8"), b, "Field/Pairs: 9S/-");
		Assert.Contains("ok", s_http.GetStringAsync(server.url + "/server/table_drop?user=2").Result);
		Assert.Contains("LGVDurak/Result: quick1 win +25; quick2 lose -25", a.showUntil("Bank/UILabel: 1 025"));
		Assert.Contains("Bank/UILabel: 975", b.showUntil("scene LGSQuick"));
	}
}
