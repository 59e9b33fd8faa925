using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// A country's flag, drawn on the child texture "Image".
/// </summary>
public class LGVFlag : LGVObject
{
	public static LGVFlag flag(UIWidget placeholder)
	{
		GameObject go = NGUITools.AddChild(placeholder.gameObject, Resources.Load(LGApplication.getPathToPrefab("User/LGVFlag")) as GameObject);
		UIWidget widget = go.GetComponent<UIWidget>();
		widget.width = placeholder.width;
		widget.height = placeholder.height;
		return go.GetComponent<LGVFlag>();
	}

	public void setFlag(int country)
	{
		find<UITexture>("Image").mainTexture = Resources.Load<Texture>(LGApplication.getPathToFlag(country.ToString()));
	}
}
