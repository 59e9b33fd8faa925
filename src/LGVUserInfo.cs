using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

/// <summary>
/// Another user's card in LGSUserInfo: avatar, nick, country, status, rating, relation, photo
/// count, and the ways on: a present, the photos, the contacts with a message.
/// </summary>
public class LGVUserInfo : LGVObject
{
	public LGMUser m_user;
	protected bool m_open;

	// Status 1 to 5 (LGVUserStatus); another shows as its number.
	public static string[] statusNames = { "", "Standard", "Club", "VIP", "Gold", "Platinum" };
	public static string[] relationNames = { "Nobody", "Me", "Friend", "Neutral", "Enemy" };

	public override void onStart()
	{
		if (m_user == null)
			return;
		LGVAvatar.avatar(find<UIWidget>("Avatar")).avatarDownloadfromHttp(m_user.m_avatarUrlDownload);
		if (!m_open)
			reopen();
	}

	/// <summary>
	/// Shows what is known at once, then asks the server again; the contacts' news refresh it too.
	/// </summary>
	public void reopen()
	{
		if (m_user == null)
			return;
		m_open = true;
		eventUnsignAll();
		eventSign(m_user.eventMinimal, onUpdate);
		eventSign(LGApplication.app().contact().eventName(), onUpdate);
		show();
		m_user.queryMinimal();
	}

	public void close()
	{
		m_open = false;
		eventUnsignAll();
	}

	void onUpdate(LGEvent e)
	{
		show();
	}

	protected void show()
	{
		find<UILabel>("Nick").text = m_user.m_nick;
		find<UILabel>("Country").text = LGVProfile.label(LGVProfile.countries(), m_user.m_country);
		find<UILabel>("Status").text = localizable("status." + m_user.m_status, m_user.m_status > 0 && m_user.m_status < statusNames.Length ? statusNames[m_user.m_status] : m_user.m_status.ToString());
		find<UILabel>("Rating").text = m_user.m_rating.ToString();
		find<UILabel>("Relation").text = relationText(m_user);
		find<UILabel>("Photos").text = m_user.m_photoCount.ToString();
		// Nothing loads another user's presents: their count is not shown.
		find<UILabel>("Presents").gameObject.SetActive(false);
	}

	public static string relationText(LGMUser u)
	{
		LGLocalizator l = LGApplication.app().localizator();
		string text = u.m_relation >= 0 && u.m_relation < relationNames.Length ? l.text("relation." + u.m_relation, relationNames[u.m_relation]) : "";
		return u.m_ignore ? text + ", " + l.text("relation.ignore", "ignored") : text;
	}

	public void onPresentTouch()
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserPresent", m_user);
	}

	public void onPhotoTouch()
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSPhoto", m_user);
	}

	public void onMessageTouch()
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSContacts", m_user);
	}
}
