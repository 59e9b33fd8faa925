using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

/// <summary>
/// A present's picture on the child texture "Image"; the sprite "Default" shows while there is none.
/// </summary>
public class LGVImagePresent : LGVObject
{
	protected string m_default;
	protected LGImage m_download;

	public static LGVImagePresent imagePresent(UIWidget placeholder, string defaultSprite)
	{
		LGVImagePresent image = placed<LGVImagePresent>(placeholder, "LGVImagePresent");
		image.m_default = defaultSprite;
		image.setImage(null);
		return image;
	}

	public void setImage(Texture2D t)
	{
		find<UITexture>("Image").mainTexture = t;
		UISprite sprite = find<UISprite>("Default");
		sprite.spriteName = m_default;
		sprite.gameObject.SetActive(t == null);
	}

	/// <summary>
	/// Only the last download asked for is shown.
	/// </summary>
	public void presentDownloadfromHttp(LGMGift g)
	{
		LGImage image = m_download = new LGImage();
		image.fromHttp(LGApplication.app().urlGift(g.m_id), (LGEvent e) =>
		{
			if (this && image == m_download && e.m_error == 0)
				setImage(image.image());
		});
	}
}
