using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Navigator;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Convention;
using SELSALIO.Game.Durak.Place;
using Xunit;

// The rules every client checks each relayed move by (LGMDurak): a table seen by a watcher's client, whose
// moves come as the relay brings them.
[Collection("engine")]
public class DurakRulesTests : IDisposable
{
	private static readonly string s_values = "23456789TJQKA";
	private LGMDurak m_game;

	public DurakRulesTests()
	{
		Engine.reset();
		Environment.SetEnvironmentVariable("LG_SERVER", null);
		Environment.SetEnvironmentVariable("LG_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lgdata-" + Guid.NewGuid().ToString("N")));
		Scenes.start();
		for (int i = 0; i < 600 && !(LGApplication.app() != null && LGApplication.app().navigator().sceneCount() > 0); i++)
		{
			Engine.frame(0.02f);
			System.Threading.Thread.Sleep(5);
		}
	}

	public void Dispose()
	{
		LGApplication.destroy(LGApplication.root());
		Engine.reset();
	}

	// "9S", "TH" (ten), "AD": the card's id as LGMCard counts them.
	private static int card(string c)
	{
		return ("SCDH".IndexOf(c[1])) * 13 + s_values.IndexOf(c[0]) + 1;
	}

	// A game of `type` (1 podkidnoy, 2 perevodnoy, 3 dozavala) dealt as given: the hands of the places, the trump, then
	// the cards in the order they are drawn; the deck's other cards lie under them.
	private LGMDurak deal(int type, int deck, string[] hands, string trump, string draws = "", bool team = false)
	{
		table(type, deck, hands.Length, team);
		List<int> order = new List<int>();
		foreach (string hand in hands)
			order.AddRange(hand.Split(' ').Select(card));
		order.Add(card(trump));
		order.AddRange(draws.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(card));
		List<int> all = new List<int>(LGMCardDeck.deck(deck).deck().Select(c => c.m_id));
		order.AddRange(all.Where(c => !order.Contains(c)));
		order.Reverse();
		receive("<ShuffleDeck " + string.Concat(order.Select((c, i) => "c" + i + "=\"" + c + "\" ")) + "/>");
		return m_game;
	}

	// A game late in its course, as its recovery data brings it: the hands, the trump (the deck is out), who attacks
	// (current) and defends (next), 1..N; the places already out with their order, e.g. "3:1".
	private LGMDurak position(string[] hands, string trump, int current, int next, string winners = "", Action early = null, int type = 1)
	{
		table(type, 36, hands.Length, false);
		early?.Invoke();
		string users = string.Concat(hands.Select((h, i) => "<user" + i + " " + string.Concat(h.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select((c, j) => "c" + j + "=\"" + card(c) + "\" ")) + "/>"));
		string avail = string.Concat(hands[current - 1].Split(' ').Select((c, j) => "c" + (2 * j) + "=\"" + card(c) + "\" c" + (2 * j + 1) + "=\"0\" "));
		string[] out_ = winners.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string won = string.Concat(out_.Select((w, i) => "w" + (2 * i) + "=\"" + (int.Parse(w.Split(':')[0]) - 1) + "\" w" + (2 * i + 1) + "=\"" + w.Split(':')[1] + "\" "));
		m_game.loadRecoverData(null, LGData.lgDataFromString("<data id=\"1\"><RecoverData state=\"2\" team=\"0\" phase=\"0\" passes=\"0\" throwin=\"6\" passedPlayers=\"0\" takes=\"0\" empty=\"1\" ctr=\"" + (out_.Length + 1) + "\" showstart=\"0\"><deck/><winners " + won + "/><gameInfo current=\"" + (current - 1) + "\" next=\"" + (next - 1) + "\">" + users + "<table/><deckInfo kozyr=\"" + card(trump) + "\" length=\"0\"/><avail " + avail + "/></gameInfo></RecoverData></data>"), true);
		return m_game;
	}

	private void table(int type, int deck, int count, bool team)
	{
		LGADurak adapter = new LGADurak();
		LGMDurakConvention convention = new LGMDurakConvention();
		convention.m_adapter = adapter;
		convention.m_placeCount = count;
		convention.m_bet = 2500;
		convention.m_deck = deck == 24 ? 2 : deck == 52 ? 3 : 1;
		convention.m_rules = 1;
		convention.m_team = team;
		adapter.m_convention = convention;
		adapter.m_joinType = 2;
		m_game = new LGMDurak();
		m_game.m_adapterHelper = adapter;
		m_game.m_convention = convention;
		adapter.m_model = m_game;
		GameObject prefab = Resources.Load<GameObject>(LGApplication.getPathToPrefab("game/durak/LGVDurak"));
		LGVDurak view = NGUITools.AddChild(new GameObject("Content"), prefab).GetComponent<LGVDurak>();
		m_game.m_view = view;
		view.m_model = m_game;
		view.m_adapterHelper = adapter;

		string[] hands = new string[count];
		string places = string.Concat(hands.Select((h, i) => "<place id=\"" + (i + 1) + "\" user=\"" + (901 + i) + "\"/>"));
		string users = string.Concat(hands.Select((h, i) => "<user id=\"" + (901 + i) + "\" places=\"" + (i + 1) + "\"/>"));
		LGMTable table = new LGMTable();
		table.updateByData(LGData.lgDataFromString("<table id=\"1\" room=\"1\" handle=\"durak2_podkidnoy\"><convention bet=\"2500\"/><places>" + places + "</places></table>"));
		m_game.enterAsWatcher(new LGMGameContext(table, LGData.lgDataFromString("<context><data><users>" + users + "</users><game run=\"1\"/></data></context>")));
		m_game.gameTypeSet(type);
		m_game.teamsSet(team);
		m_game.gameBegin(true);
	}

	private void receive(string message)
	{
		m_game.receive(null, LGData.lgDataFromString(message));
	}

	// A card to a place of the field (even: attack, odd: beat), by the player of place `player` (1..N).
	private void turn(string c, int place, int player)
	{
		receive("<Turn card=\"" + card(c) + "\" place=\"" + place + "\" player=\"" + (player - 1) + "\"" + (place < 11 && place % 2 == 0 ? " adding=\"yes\"" : "") + "/>");
	}

	private void take(int player) { receive("<Take player=\"" + (player - 1) + "\"/>"); }
	private void pass(int player) { receive("<Pass player=\"" + (player - 1) + "\"/>"); }

	private string hand(int place)
	{
		return string.Join(" ", (m_game.placeAt(place - 1) as LGMDurakPlace).m_hand.cards().Select(name).OrderBy(s => s));
	}

	private string field()
	{
		return string.Join(" ", m_game.m_field.cards().Select(c => c == null || c.m_gap ? "-" : name(c)));
	}

	private static string name(LGMCard c)
	{
		return s_values[(int)c.m_value - 2].ToString() + "SCDH"[(int)c.m_suit - 1];
	}

	[Fact]
	public void theLowestTrumpLeadsAndEachHandHasSix()
	{
		deal(1, 36, new[] { "6S 7S 8S 9S TS JS", "7H 7C 8C 9C TC JC" }, "6H");
		Assert.Equal(2, m_game.current());
		Assert.Equal(1, m_game.next());
		Assert.Equal("7C 7H 8C 9C JC TC", hand(2));
		Assert.Equal(23, m_game.m_deck.cardCount());
	}

	// Beating: a higher card of the attack's suit or any trump; a trump only by a higher trump. A refused card stays.
	[Fact]
	public void aCardBeatsWithAHigherOneOfItsSuitOrATrump()
	{
		deal(1, 36, new[] { "7S 7D 8H 9C TC JC", "6S 8S 6D 9H TH KS" }, "QH");
		turn("7S", 0, 1);
		Assert.Equal(new[] { "6D", "6S" }, new[] { "6D", "6S" }.Where(c => !m_game.getAvail().ContainsKey(card(c))));
		Assert.Equal(new List<int> { 1 }, m_game.getAvail()[card("8S")]);
		Assert.Contains(card("9H"), m_game.getAvail().Keys);
		turn("6S", 1, 2);
		turn("6D", 1, 2);
		Assert.Equal("7S -", field());
		Assert.Equal("6D 6S 8S 9H KS TH", hand(2));
		turn("8S", 1, 2);
		Assert.Equal("7S 8S", field());

		turn("8H", 2, 1);
		turn("KS", 3, 2);
		Assert.Equal("7S 8S 8H -", field());
		turn("9H", 3, 2);
		Assert.Equal("7S 8S 8H 9H", field());
		Assert.Equal("6D 6S KS TH", hand(2));
	}

	// Throw-ins: a value already on the field, at most five attack cards on the first turn.
	[Fact]
	public void aThrowInNeedsItsValueOnTheFieldAndTheFirstTurnTakesFive()
	{
		deal(1, 36, new[] { "7C 7D 7H 8D 8H 8S", "8C 9D 9H TC TD TH" }, "AS");
		turn("7C", 0, 1);
		turn("8C", 1, 2);
		turn("9D", 2, 2);
		Assert.Equal("7C 8C", field());
		foreach (string c in new[] { "7D", "7H", "8D", "8H" })
			turn(c, m_game.m_field.cardCount(), 1);
		Assert.Equal("7C 8C 7D - 7H - 8D - 8H -", field());
		turn("8S", 10, 1);
		Assert.Equal(10, m_game.m_field.cardCount());
		Assert.Equal("8S", hand(1));
	}

	// Perevodnoy: the defender lays a card of the attack's value on the next attack place and the next player defends;
	// podkidnoy refuses it. The deal's first attack cannot be passed on.
	[Theory]
	[InlineData(2)]
	[InlineData(1)]
	public void theDefenderPassesTheAttackOnInPerevodnoy(int type)
	{
		deal(type, 36, new[] { "6H 7S 8S 8D TS JS", "QS 7C 9D TC JC QC", "9S 6D KS KC KD AS" }, "AH");
		turn("7S", 0, 1);
		Assert.DoesNotContain(card("7C"), m_game.getAvail().Keys);
		turn("QS", 1, 2);
		pass(1);
		pass(3);
		Assert.Equal(2, m_game.current());
		Assert.Equal(3, m_game.next());
		turn("9D", 0, 2);
		turn("9S", 2, 3);
		if (type == 1)
		{
			Assert.Equal("9D -", field());
			Assert.Equal(3, m_game.next());
			return;
		}
		Assert.Equal("9D - 9S -", field());
		Assert.Equal(3, m_game.current());
		Assert.Equal(1, m_game.next());
	}

	// Take: only the defender; the others may still throw in, then all pass and the field goes to the defender,
	// who is skipped as the next attacker. Pass: not the defender, not with a card unbeaten unless taken.
	[Fact]
	public void theDefenderTakesAndTheOthersPass()
	{
		deal(1, 36, new[] { "6H 7S 7C 8D 9D TD", "6S 6C 6D 8S 8C QD", "7D 9S 9C JC QC KC" }, "AH", "AS AC AD");
		turn("7S", 0, 1);
		take(1);
		pass(1);
		pass(2);
		Assert.Equal(0, m_game.takes());
		take(2);
		Assert.Equal(1, m_game.takes());
		turn("7C", 2, 1);
		turn("7D", 4, 3);
		pass(1);
		Assert.Equal("7S - 7C - 7D -", field());
		pass(3);
		Assert.Equal(0, m_game.m_field.cardCount());
		Assert.Equal("6C 6D 6S 7C 7D 7S 8C 8S QD", hand(2));
		Assert.Equal("6H 8D 9D AC AS TD", hand(1));
		Assert.Equal(3, m_game.current());
		Assert.Equal(1, m_game.next());
	}

	// All beaten and everyone passed: the field goes out, the attacker refills first, and the defender attacks next.
	[Fact]
	public void aBeatenTurnGoesToTheTrashAndTheDefenderLeads()
	{
		deal(1, 36, new[] { "6H 7S 8C 9D TD JD", "8S 9C 6D 7D QD KD" }, "AH", "AS AC");
		turn("7S", 0, 1);
		turn("8S", 1, 2);
		pass(2);
		Assert.Equal("7S 8S", field());
		pass(1);
		Assert.Equal(2, m_game.m_trash.cardCount());
		Assert.Equal("6H 8C 9D AS JD TD", hand(1));
		Assert.Equal("6D 7D 9C AC KD QD", hand(2));
		Assert.Equal(2, m_game.current());
		Assert.Equal(1, m_game.next());
	}

	// The end: who runs out of cards with the deck gone is out in that order; the last one with cards is the fool.
	[Fact]
	public void theLastPlayerWithCardsLosesAndTheWinsShareTheBets()
	{
		position(new[] { "KH", "7S 8S" }, "6H", 1, 2);
		turn("KH", 0, 1);
		take(2);
		pass(1);
		Assert.True(m_game.isGameEnd());
		Assert.Equal(5, (m_game.m_adapterHelper as LGADurak).m_state);
		Assert.Equal(1, m_game.placeAt(0).m_scoreGame);
		Assert.Equal(0, m_game.placeAt(1).m_scoreGame);
		Assert.Equal(5000, m_game.getWinForPlace(m_game.placeAt(0)));
		Assert.Equal(0, m_game.getWinForPlace(m_game.placeAt(1)));

		position(new[] { "7S", "8S 9D", "" }, "6H", 1, 2, "3:1");
		turn("7S", 0, 1);
		turn("8S", 1, 2);
		Assert.False(m_game.isGameEnd());
		pass(1);
		Assert.True(m_game.isGameEnd());
		Assert.Equal(new[] { 1500, 0, 6000 }, m_game.m_places.Cast<SELSALIO.Game.Common.Place.LGMGamePlace>().Select(p => m_game.getWinForPlace(p)));
	}

	// Moves that come before the game's data (a player back at the table) wait, and count for their own players.
	[Fact]
	public void movesBeforeTheRecoveryDataComeAfterIt()
	{
		position(new[] { "KH 9C", "7S 8S AH" }, "6H", 1, 2, "", () =>
		{
			turn("KH", 0, 1);
			turn("AH", 1, 2);
			pass(1);
		});
		Assert.Equal(2, m_game.current());
		Assert.Equal("9C", hand(1));
		Assert.Equal("7S 8S", hand(2));
		Assert.Equal(2, m_game.m_trash.cardCount());
	}

	// Teams: the defender's partner (places 1 and 3, 2 and 4 play together) may not throw in.
	[Fact]
	public void theDefendersPartnerMayNotThrowIn()
	{
		deal(1, 36, new[] { "6H 7S 8S 9S TS JS", "QS QC QD KS KC KD", "7D 8D 9D TD JD AD", "7C 8C 9C TC JC AC" }, "AH", "", true);
		turn("7S", 0, 1);
		Assert.Contains(card("7D"), m_game.getAvail().Keys);
		Assert.DoesNotContain(card("7C"), m_game.getAvail().Keys);
		turn("7C", 2, 4);
		Assert.Equal("7S -", field());
		turn("7D", 2, 3);
		Assert.Equal("7S - 7D -", field());
	}

	// After a take the throw-ins stop at as many cards as the defender holds; dozavala lets them go on.
	[Theory]
	[InlineData(1, "7S - 7C -")]
	[InlineData(3, "7S - 7C - 7D -")]
	public void dozavalaThrowsInPastTheDefendersHand(int type, string after)
	{
		position(new[] { "7S 7C 7D 8H", "9D 9C" }, "6H", 1, 2, "", null, type);
		turn("7S", 0, 1);
		take(2);
		turn("7C", 2, 1);
		turn("7D", 4, 1);
		Assert.Equal(after, field());
	}

	// Four hands of six take the whole 24-card deck: the last card dealt names the trump.
	[Fact]
	public void aDealThatTakesTheWholeDeckShowsItsLastCardAsTheTrump()
	{
		table(1, 24, 4, false);
		List<int> ids = LGMCardDeck.deck(24).deck().Select(c => c.m_id).ToList();
		receive("<ShuffleDeck " + string.Concat(ids.Select((c, i) => "c" + i + "=\"" + c + "\" ")) + "/>");
		Assert.Equal(0, m_game.m_deck.cardCount());
		Assert.Equal(ids[0], m_game.m_trump.m_id);
	}

	// A place that declines the next round does not light up as one that accepts it.
	[Fact]
	public void aPlaceThatDeclinesTheRoundDoesNotShine()
	{
		table(1, 36, 2, false);
		SELSALIO.Game.Common.Place.LGMGamePlace place = m_game.placeAt(0);
		place.roundBeginOffer();
		place.roundBeginVote(false);
		Assert.Equal(SELSALIO.Game.Common.Place.LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupyVote, place.m_state);
		Assert.NotEqual(SELSALIO.Game.Common.Place.LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen, place.m_light);
	}

	// The shuffle's answer names card ids and the deck holds them in that order; a field made from a card list is one row,
	// and a field of two rows (attack, beat) finds a card by its row and its place in the row.
	[Fact]
	public void theDeckAndTheFieldKeepTheCardsTheyAreGiven()
	{
		LGMCardDeck deck = LGMCardDeck.deck(36);
		List<int> ids = deck.deck().Select(c => c.m_id).ToList();
		deck.shuffleMake(deck.shuffleTry(string.Join(",", Enumerable.Range(0, 36).Reverse())));
		Assert.Equal(Enumerable.Reverse(ids), deck.cards().Select(c => c.m_id));

		Assert.Equal("7,20", LGMCardField.field("7,20").toString());
		LGMCardField field = LGMCardField.field();
		field.m_rows = 2;
		field.cardSet(LGMCard.card(card("7S")), 0);
		field.cardSet(LGMCard.card(card("8S")), 1);
		field.cardSet(LGMCard.card(card("9D")), 2);
		Assert.Equal(card("9D"), field.cardFindByRow(0, 1).m_id);
		Assert.Equal(card("8S"), field.cardFindByRow(1, 0).m_id);
	}

	// Made movable, a card is movable whatever it was; the rest may be made unmovable, also when the card is not there.
	[Fact]
	public void cardsMadeMovableStayMovable()
	{
		LGMCardCollection hand = LGMCardCollection.collection("5,6,7");
		Func<string> movable = () => string.Join(",", hand.cards().Where(c => c.isMovable()).Select(c => c.m_id));
		hand.cardPropertyMovable(5, true, false);
		Assert.Equal("5,6,7", movable());
		hand.cardsPropertyMovable("5,6", true, true);
		Assert.Equal("5,6", movable());
		hand.cardsPropertyMovable(true);
		Assert.Equal("5,6,7", movable());
		Assert.Null(hand.cardPropertyMovable(9, true, true));
		Assert.Equal("", movable());
	}
}
