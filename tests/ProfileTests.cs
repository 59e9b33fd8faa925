/*
 * Drives the app's profile and album scenes end to end against a started server and checks both
 * the screen text and the server's log. Each test opens a ServerProcess and a HostProcess, reaches
 * the profile through profile(), which quick-plays into the lobby, and then sends taps and typing
 * as text commands. Helpers also talk to the server directly over HTTP. logon() repeats the app's
 * quick logon to learn its account, seed() uploads album photos before the app looks, and
 * photoList() reads the server's own list. serverSaw() polls the log rather than reading it once.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The own profile and album jobs: the card, saving the profile, sound and option, logging out, the photos.
public class ProfileTests
{
	/// <summary>
	/// Posts raw bytes as a multipart body whose boundary is B0UND, so the caller must frame the
	/// body with that same boundary. The header is added without validation so it goes out as
	/// written. The call blocks on Result and returns the answer's text whatever its status.
	/// </summary>
	private static string post(ServerProcess server, string path, byte[] body)
	{
		using HttpClient http = new HttpClient();
		ByteArrayContent content = new ByteArrayContent(body);
		content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=B0UND");
		return http.PostAsync(server.url + path, content).Result.Content.ReadAsStringAsync().Result;
	}

	/// <summary>
	/// Sends one XML pack to the server's /proxy endpoint and blocks for the answer text; a pack
	/// that needs a session carries its own sid and hsh attributes.
	/// </summary>
	private static string proxy(ServerProcess server, string pack)
	{
		using HttpClient http = new HttpClient();
		return http.PostAsync(server.url + "/proxy", new StringContent(pack)).Result.Content.ReadAsStringAsync().Result;
	}

	private static string attr(string xml, string name)
	{
		// Returns the value of the first name="..." preceded by a space, or an empty string when
		// nothing matches. The leading space keeps id from matching inside sid, so attr(answer,
		// "id") and attr(answer, "sid") read different attributes.
		return Regex.Match(xml, " " + name + "=\"([^\"]*)\"").Groups[1].Value;
	}

	// The app's account logged on from the test too (quick logon with the app's device id): the logon's answer.
	private static string logon(ServerProcess server, HostProcess app)
	{
		// The quick id is the last segment of the app's data path, so the answer describes the
		// app's own account; tests read its id, nick, login, key, sid and hsh.
		return proxy(server, "<pack><cmd_ctr id=\"1\" path=\"/session/user/logon\"><user quick=\"" + System.IO.Path.GetFileName(app.m_data) + "\"/></cmd_ctr></pack>");
	}

	// Photos put in the app's album beforehand, as another device of the player would: the avatar's picture, uploaded.
	private static string seed(ServerProcess server, HostProcess app, int count)
	{
		// The logon answer supplies the account id for the avatar's path and the key for the
		// upload. It is returned so tests can later read the photo list with its session.
		string answer = logon(server, app);
		using HttpClient http = new HttpClient();
		// The account's own avatar picture is the uploaded photo, so each seeded photo is an image
		// the server already serves.
		byte[] picture = http.GetByteArrayAsync(server.url + "/userpic/av/av_" + attr(answer, "id") + ".jpg").Result;
		// The body is head, then picture bytes, then tail: a single Filedata part framed by the
		// B0UND boundary that post() declares in its header.
		byte[] head = System.Text.Encoding.ASCII.GetBytes("\r\n--B0UND\r\nContent-Disposition: form-data; name=\"Filedata\"; filename=\"a.jpg\"\r\n\r\n");
		byte[] tail = System.Text.Encoding.ASCII.GetBytes("\r\n--B0UND--\r\n");
		// Each pass uploads one more copy and fails the test unless the answer holds <ok url=; a
		// count of 2 gives the album two photos.
		for (int i = 0; i < count; i++)
			Assert.Contains("<ok url=", post(server, "/tools/adduserpic.php?AddUserpic&key=" + attr(answer, "key") + "&type=0", [.. head, .. picture, .. tail]));
		return answer;
	}

	private static string photoList(ServerProcess server, string answer)
	{
		// Reads the album list as the server holds it, using the session from the logon answer, so
		// a test can compare it with what the app shows.
		return proxy(server, "<pack sid=\"" + attr(answer, "sid") + "\" hsh=\"" + attr(answer, "hsh") + "\"><cmd_ctp id=\"2\" path=\"/user/info/photo_list\"><user id=\"" + attr(answer, "id") + "\"/></cmd_ctp></pack>");
	}

	// Waits until a line of the server's log matches the pattern.
	private static bool serverSaw(ServerProcess server, string pattern)
	{
		// Polls up to 100 times, 100 ms apart, which is about 10 seconds in all, and stops early
		// on a match. The final check reports whether the pattern matched in the end, so a late
		// log line still passes.
		for (int i = 0; i < 100 && !Regex.IsMatch(server.log(), pattern); i++)
			Thread.Sleep(100);
		return Regex.IsMatch(server.log(), pattern);
	}

	// Shows until the screen holds the text, then lets the screen's slide end (touches during it are ignored).
	private static string at(HostProcess app, string text)
	{
		string screen = app.showUntil(text);
		app.send("wait 0.5");
		return screen;
	}

	// Quick play to the lobby, then the toolbar's Profile.
	private static string profile(HostProcess app)
	{
		at(app, "scene LGSEnter");
		app.send("tap onQuickplayTouch");
		at(app, "scene LGSLogonQuick");
		app.send("tap onTouch Agree");
		app.send("tap onAgreeChange");
		app.send("tap onEnterTouch");
		at(app, "scene LGSLobby");
		app.send("tap onProfileTouch Toolbar");
		// Waits for the avatar's picture line rather than the scene, so the returned screen
		// already holds the loaded card.
		return at(app, "LGVAvatar/Image: picture");
	}

	/// <summary>
	/// Starts from profile(), so it needs an app still at the log-on menu; it returns the album
	/// scene's screen.
	/// </summary>
	private static string album(HostProcess app)
	{
		profile(app);
		app.send("tap onAlbumTouch LGVProfile");
		return at(app, "scene LGSPhoto");
	}

	private static void option(HostProcess app, int button)
	{
		// Opens the navbar's options and taps button number button of the picker. In these tests 1
		// takes a photo, 2 adds one from the gallery, 3 deletes the shown photo and 4 leads to
		// LGSNotAvailable.
		app.send("tap onOptionsTouch Navbar");
		app.send("tap onButton" + button + "Touch LGVButton4Picker");
	}

	[Fact]
	public void showsTheOwnCardInTheProfile()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		// The profile is opened before the test's own logon. That logon's answer gives the nick
		// and login the card must show.
		string screen = profile(app);
		string user = logon(server, app);
		Assert.Contains("scene LGSProfile", screen);
		Assert.Contains("input LGVProfile/Nick: " + attr(user, "nick"), screen);
		Assert.Contains("input LGVProfile/Login: " + attr(user, "login"), screen);
		// A fresh account is expected to show a balance of 1 000, rating 0 and a 64x64 avatar.
		Assert.Contains("LGVProfile/Balance: 1 000", screen);
		Assert.Contains("LGVProfile/Rating: Rating 0", screen);
		Assert.Contains("LGVAvatar/Image: picture 64x64", screen);
	}

	[Fact]
	public void savesTheProfileAndTheNextStartLogsOnAsIt()
	{
		using ServerProcess server = new ServerProcess();
		// The data path outlives the first app, so the second start reuses the state the first one
		// saved.
		string data;
		using (HostProcess app = new HostProcess(server))
		{
			data = app.m_data;
			profile(app);
			// The two-letter login ab is refused by the app itself: the error scene shows, and the
			// log holds no save request.
			app.send("type Login ab");
			app.send("tap onSaveTouch LGVProfile");
			Assert.Contains("The profile is not saved", at(app, "scene LGSError"));
			Assert.DoesNotContain("/profile/common/save", server.log());
			// Back leaves the error and returns to the profile, which still holds its fields.
			app.send("tap onBackTouch Navbar");
			at(app, "scene LGSProfile");
			// From each picker's starting value, gender takes one Next, country two and language
			// one. The restart later expects female, Belarus and Russian.
			foreach (string command in new[] { "type Login bobby", "type Nick Bobby", "type Password pw123", "type Birthday 1990-05-01",
				"tap onGenderTouch LGVProfile", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker",
				"tap onCountryTouch LGVProfile", "tap onNextTouch LGVPicker", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker",
				"tap onLanguageTouch LGVProfile", "tap onNextTouch LGVPicker", "tap onDoneTouch LGVPicker", "tap onSaveTouch LGVProfile" })
				app.send(command);
			// user=1: the app's quick account is the server's first user in this test.
			Assert.True(serverSaw(server, "profile/common/save id=[0-9]+ user=1 -> ok"));
		}
		using HostProcess again = new HostProcess(server, data: data);
		Assert.Contains("Nick/UILabel: Bobby", at(again, "scene LGSLogonLast"));
		again.send("tap onEnterTouch");
		at(again, "scene LGSLobby");
		again.send("tap onProfileTouch Toolbar");
		string screen = at(again, "LGVAvatar/Image: picture");
		foreach (string shown in new[] { "Nick: Bobby", "Login: bobby", "Birthday: 1990-05-01", "Gender: female", "Country: Belarus", "Language: Russian" })
			Assert.Contains(shown, screen);
		// Logging on with the new login and password straight at the server proves the password
		// was saved with the profile.
		Assert.Contains("key=", proxy(server, "<pack><cmd_ctr id=\"1\" path=\"/session/user/logon\"><user login=\"bobby\" password=\"pw123\"/></cmd_ctr></pack>"));
	}

	[Fact]
	public void refusesToSaveALoginTakenByAnother()
	{
		using ServerProcess server = new ServerProcess();
		// Alice registers first, so she is user 1 and the app's quick account becomes user 2, as
		// the expected save line shows.
		proxy(server, "<pack><cmd_ctr id=\"1\" path=\"/session/user/register\"><user login=\"alice\" password=\"pw\" nick=\"Alice\"/></cmd_ctr></pack>");
		using HostProcess app = new HostProcess(server);
		profile(app);
		app.send("type Login alice");
		app.send("type Nick Other");
		app.send("tap onSaveTouch LGVProfile");
		Assert.Contains("The profile is not saved", at(app, "scene LGSError"));
		Assert.True(serverSaw(server, "profile/common/save id=[0-9]+ user=2 -> error 5"));
		// The first back leaves the error and the second leaves the profile for the lobby;
		// reopening the profile proves the refused nick was not kept.
		app.send("tap onBackTouch Navbar");
		app.send("tap onBackTouch Navbar");
		at(app, "scene LGSLobby");
		app.send("tap onProfileTouch Toolbar");
		Assert.DoesNotContain("Nick: Other", at(app, "LGVAvatar/Image: picture"));
	}

	[Fact]
	public void keepsTheSoundAndTheGameOptionAfterARestart()
	{
		using ServerProcess server = new ServerProcess();
		string data;
		using (HostProcess app = new HostProcess(server))
		{
			data = app.m_data;
			profile(app);
			// Each tap flips one setting. The screen after both taps holds both labels, so one
			// at() waits for Sound off and the assertion checks the option's label.
			app.send("tap onSoundTouch LGVProfile");
			app.send("tap onOptionTouch LGVProfile");
			Assert.Contains("Game option off", at(app, "Sound off"));
		}
		// A second app on the same data must read both settings back as off; tapping them again
		// turns both on.
		using (HostProcess app = new HostProcess(server, data: data))
		{
			string screen = profile(app);
			Assert.Contains("Sound off", screen);
			Assert.Contains("Game option off", screen);
			app.send("tap onSoundTouch LGVProfile");
			app.send("tap onOptionTouch LGVProfile");
			Assert.Contains("Game option on", at(app, "Sound on"));
		}
	}

	[Fact]
	public void logsOutToTheLogOnMenu()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		profile(app);
		// Logging out returns to the log-on menu and sends a logout for user 1.
		app.send("tap onLogoutTouch LGVProfile");
		Assert.Contains("QuickPlay/label: Quick play", at(app, "scene LGSEnter"));
		Assert.True(serverSaw(server, "logout id=[0-9]+ user=1 -> ok"));
	}

	[Fact]
	public void opensTheOwnAlbumWithThePhotosTheServerLists()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		// With two seeded photos, the profile counts 2, the album caption reads 1/2, and the first
		// picture is fetched from the server as ph_2.
		seed(server, app, 2);
		Assert.Contains("LGVProfile/Photos: Photos 2", profile(app));
		app.send("tap onAlbumTouch LGVProfile");
		string screen = at(app, "LGVAlbumPhoto/UITexture: picture 64x64");
		Assert.Contains("Navbar/Caption: Photo 1/2", screen);
		Assert.Contains("/user/info/photo_list", server.log());
		Assert.Contains("http GET /userpic/ph/ph_2.jpg -> 200", server.log());
		// The album screen is expected to carry no Bank line.
		Assert.DoesNotContain("Bank/", screen);
	}

	[Fact]
	public void addsPhotosFromTheCameraAndTheGalleryAndDeletesThemUnlessTheServerRefuses()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		// Seeds two photos; the steps below follow the caption's count and the server's list after
		// each add and delete.
		string user = seed(server, app, 2);
		album(app);
		at(app, "LGVAlbumPhoto/UITexture: picture 64x64");
		// Deleting the shown photo of two leaves 1/1 once the server answers ok.
		option(app, 3);
		Assert.True(serverSaw(server, "DelUserpic -> 200 <ok />"));
		at(app, "Photo 1/1");
		// Button 1 adds a 480x480 picture and button 2 adds another, so the count goes from 1 to 2
		// to 3 and the server lists ids 4, 3, 1 in that order.
		option(app, 1);
		Assert.Contains("picture 480x480", at(app, "Photo 1/2"));
		option(app, 2);
		at(app, "Photo 1/3");
		Assert.Contains("<photo id=\"4\" /><photo id=\"3\" /><photo id=\"1\" />", photoList(server, user));
		app.send("wait 1");
		// Deleting the shown photo removes 4 from the server's list and drops the caption to 1/2.
		option(app, 3);
		at(app, "Photo 1/2");
		Assert.Contains("<photos><photo id=\"3\" /><photo id=\"1\" /></photos>", photoList(server, user));
		// Photo 3 is deleted straight on the server with the account's key. The app's next delete
		// is then answered with an error code, and the album keeps its count of 2.
		post(server, "/tools/adduserpic.php?DelUserpic&key=" + attr(user, "key") + "&images=3", []);
		option(app, 3);
		Assert.True(serverSaw(server, "DelUserpic -> 200 <error code=\"7\" />"));
		app.send("wait 1");
		Assert.Contains("Photo 1/2", at(app, "scene LGSPhoto"));
		// Button 4 opens LGSNotAvailable. After going back, the picker's first button is still
		// labelled take photo.
		option(app, 4);
		at(app, "scene LGSNotAvailable");
		app.send("tap onBackTouch Navbar");
		at(app, "scene LGSPhoto");
		app.send("tap onOptionsTouch Navbar");
		Assert.Contains("Button1: take photo", at(app, "modal LGVButton4Picker"));
	}

	[Fact]
	public void removesThePhotoWhenTheUploadIsRefused()
	{
		using ServerProcess server = new ServerProcess("--album 0");
		using HostProcess app = new HostProcess(server);
		// With --album 0 the server answers the upload with an error. The app shows LGSError and,
		// back in the album, has dropped the photo it added, leaving 0/0 and no picture.
		album(app);
		option(app, 1);
		at(app, "scene LGSError");
		Assert.Contains("adduserpic.php?AddUserpic -> 200 <error code=\"9\" />", server.log());
		app.send("tap onBackTouch Navbar");
		string screen = at(app, "scene LGSPhoto");
		Assert.Contains("Navbar/Caption: Photo 0/0", screen);
		Assert.DoesNotContain("picture", screen);
	}

	[Fact]
	public void deletesTheLastPhoto()
	{
		using ServerProcess server = new ServerProcess();
		using HostProcess app = new HostProcess(server);
		// With one photo, deleting it empties both the album and the server's list.
		string user = seed(server, app, 1);
		album(app);
		at(app, "LGVAlbumPhoto/UITexture: picture 64x64");
		option(app, 3);
		Assert.True(serverSaw(server, "DelUserpic -> 200 <ok />"));
		app.send("wait 1");
		Assert.DoesNotContain("picture", at(app, "scene LGSPhoto"));
		Assert.Contains("<photos />", photoList(server, user));
		// Tapping delete again on the empty album, then closing the picker, must add no second
		// DelUserpic to the log; reopening the album shows 0/0.
		option(app, 3);
		app.send("tap onCloseTouch LGVButton4Picker");
		app.send("tap onBackTouch Navbar");
		at(app, "scene LGSProfile");
		Assert.Single(Regex.Matches(server.log(), "DelUserpic"));
		app.send("tap onAlbumTouch LGVProfile");
		Assert.Contains("Navbar/Caption: Photo 0/0", at(app, "scene LGSPhoto"));
	}
}
