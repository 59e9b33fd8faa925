/*
 * Edits the signed-in user's profile. onStart places the avatar and copies the user's values into
 * the inputs and the picked numbers. reopen signs the balance, minimal-info, avatar and save
 * events, then asks the server for fresh data. Picker choices only change m_gender, m_country and
 * m_language; nothing is saved until onSaveTouch passes them, with the inputs, to
 * session().profileSave. onProfileSave then hides the wait modal and either refills the fields or
 * opens the error scene. close drops the signs; otherwise they last until the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Models;
using SELSALIO.Session;

/// <summary>
/// The own profile inside LGSProfile: the card (avatar, balance, rating, photos), the fields saved by
/// profileSave (inputs Nick, Login, Password, Birthday; pickers Gender, Country, Language), the sound
/// and game option, the album and logging out. The prefab's buttons are wired to the on...Touch handlers.
/// </summary>
public class LGVProfile : LGVObject
{
	public LGNavigatorScene m_parent;
	/// <summary>
	/// When this is set before Start, onStart calls reopen, and reopen clears it so the card is not
	/// opened twice.
	/// </summary>
	public bool m_needOpen;

	protected LGVAvatar m_avatar;
	/// <summary>
	/// These numbers match the picker dictionaries' string keys (gender 2 is key "2"). They are
	/// held here until onSaveTouch sends them.
	/// </summary>
	protected int m_gender;
	protected int m_country;
	protected int m_language;

	public override void onStart()
	{
		// The avatar is made here because onAvatar draws into it once reopen has asked for the
		// download.
		m_avatar = LGVAvatar.avatar(find<UIWidget>("Avatar"));
		fillFields();
		if (m_needOpen)
			reopen();
	}

	public void reopen()
	{
		// Cleared first so that an onStart running after an explicit reopen does not open again.
		m_needOpen = false;
		LGMUser me = LGMUser.lgMe();
		// eventSign refuses a second identical owner-and-handler pair, so repeated reopens do not
		// double the handlers. Balance and minimal-info news both redraw the card.
		eventSign(LGSession.eventBalance, onCard);
		eventSign(LGSession.eventProfileSave, onProfileSave);
		eventSign(me.eventMinimal, onCard);
		eventSign(me.eventAvatarDownloaded, onAvatar);
		// The card shows the cached values at once; queryMinimal and avatarDownload answer later
		// through the events signed above.
		fillCard();
		me.queryMinimal();
		me.avatarDownload();
	}

	public void close()
	{
		eventUnsignAll();
	}

	protected void fillFields()
	{
		LGMUser me = LGMUser.lgMe();
		m_gender = me.m_gender;
		m_country = me.m_country;
		m_language = me.m_language;
		find<UIInput>("Nick").value = me.m_nick;
		find<UIInput>("Login").value = me.m_login;
		// The password is never shown back. An empty input goes to profileSave as null through
		// input.
		find<UIInput>("Password").value = string.Empty;
		find<UIInput>("Birthday").value = me.m_birthday;
		fillPicked();
	}

	protected void fillPicked()
	{
		find<UILabel>("Gender").text = label(genders(), m_gender);
		find<UILabel>("Country").text = label(countries(), m_country);
		find<UILabel>("Language").text = label(languages(), m_language);
	}

	protected void fillCard()
	{
		LGMUser me = LGMUser.lgMe();
		// Balance divided by 100, the same as the lobby bar's bank label.
		find<UILabel>("Balance").text = LGCommon.moneyFormatted(LGApplication.app().session().balance() / 100);
		find<UILabel>("Rating").text = localizable("profile.rating", "Rating") + " " + me.m_rating;
		find<UILabel>("Photos").text = localizable("profile.photos", "Photos") + " " + me.m_photoCount;
		find<UILabel>("Sound").text = localizable("profile.sound", "Sound") + " " + onOff(LGApplication.app().sound());
		find<UILabel>("Option").text = localizable("profile.option", "Game option") + " " + onOff(LGApplication.app().gameOption());
	}

	void onCard(LGEvent e)
	{
		fillCard();
	}

	void onAvatar(LGEvent e)
	{
		if (e.m_error == 0)
			m_avatar.setImage(LGMUser.lgMe().m_avatarImage.image());
	}

	string onOff(bool on)
	{
		return on ? localizable("profile.on", "on") : localizable("profile.off", "off");
	}

	/// <summary>
	/// Looks the number up by its decimal string, e.g. label(genders(), 2) gives the localized
	/// "female". An unknown number gives an empty string. LGVUserInfo uses this too.
	/// </summary>
	public static string label(Dictionary<string, string> items, int key)
	{
		string s;
		return items.TryGetValue(key.ToString(), out s) ? s : string.Empty;
	}

	Dictionary<string, string> genders()
	{
		return new Dictionary<string, string> { { "1", localizable("profile.male", "male") }, { "2", localizable("profile.female", "female") }, { "3", localizable("profile.unknown", "not stated") } };
	}

	// The countries by their numbers, also for another user's card (LGVUserInfo).
	public static Dictionary<string, string> countries()
	{
		LGLocalizator l = LGApplication.app().localizator();
		return new Dictionary<string, string> { { "1", l.text("country.1", "Russia") }, { "2", l.text("country.2", "Ukraine") }, { "3", l.text("country.3", "Belarus") }, { "4", l.text("country.4", "Kazakhstan") }, { "5", l.text("country.5", "Azerbaijan") } };
	}

	Dictionary<string, string> languages()
	{
		return new Dictionary<string, string> { { "1", localizable("language.1", "English") }, { "2", localizable("language.2", "Russian") } };
	}

	void pick(Dictionary<string, string> items, int selected, System.Action<int> set)
	{
		// The picker hands back (text, key). Only the key is parsed back into the number, then the
		// picked labels are redrawn. Every key in these three dictionaries is a decimal number, so
		// int.Parse succeeds.
		LGVSinglePicker picker = LGCommon.StringPickerShow("Picker/LGVPicker", items, (value, key) => { set(int.Parse(key)); fillPicked(); }) as LGVSinglePicker;
		// A number that is not among the keys leaves the picker on its current item.
		picker.selectedItem = selected.ToString();
	}

	public void onGenderTouch()
	{
		pick(genders(), m_gender, v => m_gender = v);
	}

	public void onCountryTouch()
	{
		pick(countries(), m_country, v => m_country = v);
	}

	public void onLanguageTouch()
	{
		pick(languages(), m_language, v => m_language = v);
	}

	string input(string name)
	{
		string s = find<UIInput>(name).value;
		// An empty input becomes null.
		return string.IsNullOrEmpty(s) ? null : s;
	}

	public void onSaveTouch()
	{
		LGMUser me = LGMUser.lgMe();
		// On false the error scene opens at once. On true the wait modal stays up until
		// onProfileSave answers.
		if (!LGApplication.app().session().profileSave(input("Login"), input("Password"), input("Nick"), m_gender, input("Birthday"), m_language, m_country, me.m_avatar, me.m_color))
			saveError();
		else
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
	}

	void onProfileSave(LGEvent e)
	{
		// The wait modal from onSaveTouch is hidden whatever the outcome. On success the fields
		// are refilled from the user, which drops any unsaved picks and blanks the password.
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (e.m_error != 0)
			saveError();
		else
			fillFields();
	}

	void saveError()
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSError", localizable("profile.save_error", "The profile is not saved"));
	}

	public void onSoundTouch()
	{
		// Flips the app setting and redraws the card so the on/off text follows it.
		LGApplication.app().setSound(!LGApplication.app().sound());
		fillCard();
	}

	public void onOptionTouch()
	{
		LGApplication.app().setGameOption(!LGApplication.app().gameOption());
		fillCard();
	}

	public void onAlbumTouch()
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSPhoto", LGMUser.lgMe());
	}

	public void onLogoutTouch()
	{
		LGApplication.app().session().logout();
	}
}
