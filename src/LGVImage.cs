using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// A plain picture, drawn on the child texture "Image".
/// </summary>
public class LGVImage : LGVObject
{
	public static LGVImage image(UIWidget placeholder)
	{
		return placed<LGVImage>(placeholder, "LGVImage");
	}

	public void setImage(Texture2D t)
	{
		find<UITexture>("Image").mainTexture = t;
	}
}
