using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

/// <summary>
/// A user's picture ("Image") over a background ("BG"), with a loading spinner ("Indicator") and a
/// button ("Button") whose touch calls onAvatarButtonTouch.
/// </summary>
public class LGVAvatar : LGVObject
{
	public delegate void OnButtonTouchDelegate();
	public OnButtonTouchDelegate onAvatarButtonTouch;

	protected LGImage m_download;

	public static LGVAvatar avatar(UIWidget placeholder)
	{
		return placed<LGVAvatar>(placeholder, "User/LGVAvatar");
	}

	public void setBGAlpha(float a)
	{
		find<UIWidget>("BG").alpha = a;
	}

	public void setImage(Texture2D t)
	{
		find<UITexture>("Image").mainTexture = t;
		find<UISprite>("Indicator").gameObject.SetActive(false);
	}

	public void showIndicator()
	{
		find<UISprite>("Indicator").gameObject.SetActive(true);
	}

	public void showButton(bool on)
	{
		find<UIButton>("Button").gameObject.SetActive(on);
	}

	public void setButtonSprites(string normal, string hover, string pressed, string disabled)
	{
		UIButton button = find<UIButton>("Button");
		button.normalSprite = normal;
		button.hoverSprite = hover;
		button.pressedSprite = pressed;
		button.disabledSprite = disabled;
	}

	public void avatarDownloadfromHttp(string url)
	{
		showIndicator();
		m_download = new LGImage();
		m_download.fromHttp(url, onDownload);
	}

	void onDownload(LGEvent e)
	{
		if (this)
			setImage(m_download.image());
	}

	/// <summary>
	/// The prefab's Button is wired to this.
	/// </summary>
	public void onButtonTouch()
	{
		if (onAvatarButtonTouch != null)
			onAvatarButtonTouch();
	}
}
