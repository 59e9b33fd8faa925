using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// A plain picture, drawn on the child texture "Image".
/// </summary>
public class LGVImage : LGVObject
{
	public static LGVImage image(UIWidget placeholder)
	{
		GameObject go = NGUITools.AddChild(placeholder.gameObject, Resources.Load(LGApplication.getPathToPrefab("LGVImage")) as GameObject);
		UIWidget widget = go.GetComponent<UIWidget>();
		widget.width = placeholder.width;
		widget.height = placeholder.height;
		return go.GetComponent<LGVImage>();
	}

	public void setImage(Texture2D t)
	{
		find<UITexture>("Image").mainTexture = t;
	}
}
