using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

/// <summary>
/// One page of a photo album: the photo on its texture and its title on the label "Label".
/// </summary>
public class LGVAlbumPhoto : LGVObject
{
	protected LGImage m_download;

	public static LGVAlbumPhoto albumPhoto(UIWidget placeholder)
	{
		return placed<LGVAlbumPhoto>(placeholder, "LGVAlbumPhoto");
	}

	public void setLabel(string s)
	{
		find<UILabel>("Label").text = s;
	}

	public void setImage(Texture2D t)
	{
		find<UITexture>().mainTexture = t;
	}

	public void avatarDownloadfromHttp(string url)
	{
		m_download = new LGImage();
		m_download.fromHttp(url, onDownload);
	}

	void onDownload(LGEvent e)
	{
		if (this)
			setImage(m_download.image());
	}
}
