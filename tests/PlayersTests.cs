/*
 * Drives one or two programs against a server through the player screens: info, photos, presents,
 * contacts, the lobby chat, search and notifications. twoPlayers logs on the first program and
 * then the second, so the first is user 1 (quick1) and the second user 2 (quick2). The tests name
 * them b and a, so mostly a acts on b, whom openInfo reaches by id. Requests under /server/... add
 * photos or awards before the screens are checked, and server.log() shows which requests the
 * program sent.
 */
using System;
using System.Net.Http;
using Xunit;

// Other players: their info and photos, presents, contacts and messages, the lobby chat, finding a user, notifications.
public class PlayersTests
{
	private static (HostProcess, HostProcess) twoPlayers(ServerProcess server)
	{
		// Both programs start at once, but they log on in turn, so the first to reach the lobby is
		// user 1.
		HostProcess first = new HostProcess(server), second = new HostProcess(server);
		first.logOn();
		second.logOn();
		return (first, second);
	}

	// From the lobby, through Find User, to the info of the user with that id.
	private static string openInfo(HostProcess app, int id)
	{
		// Searches by id, taps the result row user.<id>, and returns the info screen once its nick
		// shows.
		app.send("tap onUserFindTouch");
		app.showUntil("scene LGSUserFind");
		app.send("type Query " + id);
		app.send("tap onFindTouch");
		app.showUntil("user." + id + "/Nick");
		app.send("tap onTouch user." + id);
		return app.showUntil("LGVUserInfo/Nick");
	}

	private static void serverGet(ServerProcess server, string path)
	{
		using HttpClient http = new HttpClient();
		Assert.Contains("<ok", http.GetStringAsync(server.url + path).Result);
	}

	[Fact]
	public void opensAPlayersInfoFromTheContactsList()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess b, HostProcess a) = twoPlayers(server);
		using (b) using (a)
		{
			// b edits its own profile: two Next taps in the country picker give Belarus, then
			// Save.
			b.send("tap onProfileTouch Toolbar");
			b.showUntil("LGVAvatar/Image: picture");
			foreach (string command in new[] { "wait 0.5", "tap onCountryTouch LGVProfile", "tap onNextTouch LGVPicker", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker", "tap onSaveTouch LGVProfile" })
				b.send(command);
			Assert.Contains("LGVProfile/Country: Belarus", b.showUntil("Country: Belarus"));
			// a, who is user 2, sees the saved country on b's info.
			Assert.Contains("LGVUserInfo/Country: Belarus", openInfo(a, 1));
			a.send("tap onMessageTouch LGVUserInfo");
			a.showUntil("scene LGSContacts");
			// Marks b as a friend from the contacts screen.
			a.send("tap onFriendTouch LGVContact");
			a.showUntil("user.1/State: Friend");
			// Each back leaves one screen: LGSContacts to LGSUserInfo, then LGSUserFind, then the
			// lobby. wait 1 lets each change finish.
			foreach (string scene in new[] { "LGSUserInfo", "LGSUserFind", "LGSLobby" })
			{
				a.send("back");
				a.send("wait 1");
				a.showUntil("scene " + scene);
			}
			// The lobby's contact counter now shows the one contact.
			Assert.Contains("contact.1/Count: 1", a.showUntil("contact.1/Count: 1"));
			a.send("tap onContactsTouch");
			a.showUntil("user.1/Nick: quick1");
			a.send("tap onTouch user.1");
			string screen = a.showUntil("LGVUserInfo/Relation: Friend");
			Assert.Contains("scene LGSUserInfo", screen);
			Assert.Contains("LGVUserInfo/Nick: quick1", screen);
			Assert.Contains("LGVUserInfo/Status: 0", screen);
			Assert.Contains("LGVUserInfo/Rating: 0", screen);
			Assert.Contains("LGVUserInfo/Relation: Friend", screen);
		}
	}

	[Fact]
	public void browsesAnotherPlayersPhotosWithoutTheOptions()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess b, HostProcess a) = twoPlayers(server);
		using (b) using (a)
		{
			// Two photos are added for user 1 before a opens the info, so the info counts 2.
			serverGet(server, "/server/photo?user=1&title=Home");
			serverGet(server, "/server/photo?user=1&title=At%20sea");
			Assert.Contains("LGVUserInfo/Photos: 2", openInfo(a, 1));
			a.send("tap onPhotoTouch LGVUserInfo");
			string screen = a.showUntil("LGVAlbumPhoto/Label");
			// The album opens at Photo 1/2, showing At sea, the photo added second.
			Assert.Contains("Navbar/Caption: Photo 1/2", screen);
			Assert.Contains("LGVAlbumPhoto/Label: At sea", screen);
			Assert.Contains("/user/info/photo_info", server.log());
			// Options on another player's photo opens no modal.
			a.send("tap onOptionsTouch Navbar");
			a.send("wait 1");
			Assert.DoesNotContain("modal", a.showUntil("scene LGSPhoto"));
		}
	}

	[Fact]
	public void sendsAPresentForTheMaximumPeriod()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess b, HostProcess a) = twoPlayers(server);
		using (b) using (a)
		{
			openInfo(a, 1);
			a.send("tap onPresentTouch LGVUserInfo");
			// gift.2 is the Crown.
			Assert.Contains("gift.2/Name: Crown", a.showUntil("gift.2/Name"));
			a.send("tap onTouch gift.2");
			a.send("tap onPriceTouch");
			// Five Next taps end on Item: 4 in the period picker, which b's message later shows as
			// 28 days.
			for (int i = 0; i < 5; i++)
				a.send("tap onNextTouch LGVPicker");
			Assert.Contains("Item: 4", a.showUntil("modal LGVPicker"));
			a.send("tap onDoneTouch LGVPicker");
			a.send("type Text for you");
			a.send("tap onBuyTouch");
			// The purchase takes a back to LGSUserInfo, with the balance down from 1 000 to 800.
			string screen = a.showUntil("Bank/UILabel: 800");
			Assert.Contains("scene LGSUserInfo", screen);
			Assert.DoesNotContain("Presents", screen);
			Assert.Contains("Bank/UILabel: 800", screen);

			// b gets the gift notice, and the present appears as a contact message from quick2.
			Assert.Contains("GiftNotify/UILabel: new", b.showUntil("GiftNotify"));
			b.send("tap onContactsTouch");
			Assert.Contains("Message: quick2: present (28 days): for you", b.showUntil("Message:"));
		}
	}

	[Fact]
	public void aRefusedPresentLeavesTheBalanceAsItWas()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		a.logOn();
		// a is the only player, so user 1 is a itself, and the server refuses the Yacht bought for
		// it with error 9.
		openInfo(a, 1);
		a.send("tap onPresentTouch LGVUserInfo");
		a.showUntil("gift.3/Name: Yacht");
		a.send("tap onTouch gift.3");
		a.send("tap onBuyTouch");
		a.send("wait 2");
		// The program stays on LGSUserPresent after the refusal.
		Assert.Contains("scene LGSUserPresent", a.showUntil("scene LGSUserPresent"));
		Assert.Contains("/user/gift/buy id=", server.log());
		Assert.Contains("-> error 9", server.log());
		a.send("back");
		string screen = a.showUntil("scene LGSUserInfo");
		// Back on the info screen, the balance still reads 1 000.
		Assert.Contains("Bank/UILabel: 1 000", screen);
	}

	[Fact]
	public void setsTheRelationIgnoresAndWritesAMessage()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess b, HostProcess a) = twoPlayers(server);
		using (b) using (a)
		{
			openInfo(a, 1);
			a.send("tap onMessageTouch LGVUserInfo");
			a.showUntil("scene LGSContacts");
			// Each relation in turn shows in user.1's state, together with online.
			foreach (string relation in new[] { "Friend", "Enemy", "Neutral" })
			{
				a.send("tap on" + relation + "Touch LGVContact");
				Assert.Contains("user.1/State: " + relation + ", online", a.showUntil("user.1/State: " + relation));
			}
			// Ignore works as a toggle: the first tap shows ignored, and the second returns the
			// state to online.
			a.send("tap onIgnoreTouch LGVContact");
			a.showUntil("user.1/State: Neutral, ignored");
			a.send("tap onIgnoreTouch LGVContact");
			a.showUntil("user.1/State: Neutral, online");
			a.send("type Text hello");
			a.send("tap onSendTouch LGVContact");
			Assert.Contains("LGVContact/Message: quick2: hello", a.showUntil("Message:"));

			// b's lobby lights the mail notice and the contact count. The notice opens the
			// contacts, which show a's message with user.2 marked as having a new message.
			string lobby = b.showUntil("MailNotify/UILabel: new");
			Assert.Contains("contact.1/Count: 1", lobby);
			Assert.Contains("MailNotify/UILabel: new", lobby);
			b.send("tap onNotificationMailTouch Navbar");
			string contacts = b.showUntil("Message:");
			Assert.Contains("scene LGSContacts", contacts);
			Assert.Contains("user.2/State: Nobody, online, new message", contacts);
			Assert.Contains("LGVContact/Message: quick2: hello", contacts);
		}
	}

	[Fact]
	public void aMessageToAPlayerWhoIgnoresTheSenderDoesNotArrive()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess b, HostProcess a) = twoPlayers(server);
		using (b) using (a)
		{
			// b, user 1, ignores a, user 2, before a writes.
			openInfo(b, 2);
			b.send("tap onMessageTouch LGVUserInfo");
			b.showUntil("scene LGSContacts");
			b.send("tap onIgnoreTouch LGVContact");
			b.showUntil("user.2/State: Nobody, ignored");
			openInfo(a, 1);
			a.send("tap onMessageTouch LGVUserInfo");
			a.showUntil("scene LGSContacts");
			a.send("type Text hello");
			a.send("tap onSendTouch LGVContact");
			a.send("wait 2");
			// The message request is still sent and logged, but neither contacts screen shows a
			// Message line.
			Assert.DoesNotContain("Message:", a.showUntil("scene LGSContacts"));
			Assert.Contains("/contact/message id=", server.log());
			Assert.DoesNotContain("Message:", b.showUntil("scene LGSContacts"));
		}
	}

	[Fact]
	public void anAwardLightsItsNotificationWhichOpensTheProfile()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		a.logOn();
		// The server gives user 1 an award, which lights the award notice and is followed by an
		// award_info request.
		serverGet(server, "/server/award?user=1&award=5");
		Assert.Contains("AwardNotify/UILabel: new", a.showUntil("AwardNotify"));
		Assert.Contains("/user/info/award_info", server.log());
		// The notice opens the profile, and once back in the lobby the notice is gone.
		a.send("tap onNotificationAwardTouch Navbar");
		Assert.True(a.expect("open LGSProfile"));
		a.send("back");
		Assert.DoesNotContain("AwardNotify", a.showUntil("scene LGSLobby"));
	}

	[Fact]
	public void chatsInTheLobbyChat()
	{
		using ServerProcess server = new ServerProcess();
		(HostProcess b, HostProcess a) = twoPlayers(server);
		using (b) using (a)
		{
			// b enters chat.1, so a's lobby counts one person in it.
			b.send("tap onTouch chat.1");
			b.showUntil("scene LGSChat");
			Assert.Contains("chat.1/Count: 1", a.showUntil("chat.1/Count: 1"));
			a.send("tap onChatTouch");
			a.showUntil("scene LGSChat");
			a.send("type Text hi all");
			a.send("tap onSendTouch");
			Assert.Contains("Message: quick2: hi all", b.showUntil("Message:"));
			// Both players leave the chat, and b's lobby counter goes back to 0.
			b.send("back");
			a.send("back");
			Assert.Contains("chat.1/Count: 0", b.showUntil("chat.1/Count: 0"));
		}
	}

	[Fact]
	public void findsAPlayerByNickAndOpensTheInfo()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		a.logOn();
		a.send("tap onUserFindTouch");
		a.showUntil("scene LGSUserFind");
		// The query written in capitals still finds quick1, as a single result.
		a.send("type Query QUICK1");
		a.send("tap onFindTouch");
		string screen = a.showUntil("user.1/Nick");
		Assert.Contains("Result: Found: 1", screen);
		Assert.Contains("user.1/Nick: quick1", screen);
		a.send("tap onTouch user.1");
		Assert.Contains("LGVUserInfo/Nick: quick1", a.showUntil("LGVUserInfo/Nick"));
	}

	[Fact]
	public void anEmptySearchSendsNothing()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess a = new HostProcess(server);
		a.logOn();
		a.send("tap onUserFindTouch");
		a.showUntil("scene LGSUserFind");
		// Find with an empty query shows no result and sends no /user/find request.
		a.send("tap onFindTouch");
		a.send("wait 1");
		Assert.DoesNotContain("Result", a.showUntil("scene LGSUserFind"));
		Assert.DoesNotContain("/user/find", server.log());
	}
}
