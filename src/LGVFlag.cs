using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// A country's flag, drawn on the child texture "Image".
/// </summary>
public class LGVFlag : LGVObject
{
	public static LGVFlag flag(UIWidget placeholder)
	{
		return placed<LGVFlag>(placeholder, "User/LGVFlag");
	}

	public void setFlag(int country)
	{
		find<UITexture>("Image").mainTexture = Resources.Load<Texture>(LGApplication.getPathToFlag(country.ToString()));
	}
}
