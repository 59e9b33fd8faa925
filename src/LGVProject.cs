using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// The icon of the project a user signed up with, drawn on the child texture "Image".
/// </summary>
public class LGVProject : LGVObject
{
	public static LGVProject project(UIWidget placeholder)
	{
		GameObject go = NGUITools.AddChild(placeholder.gameObject, Resources.Load(LGApplication.getPathToPrefab("User/LGVProject")) as GameObject);
		UIWidget widget = go.GetComponent<UIWidget>();
		widget.width = placeholder.width;
		widget.height = placeholder.height;
		return go.GetComponent<LGVProject>();
	}

	public void setProject(int project)
	{
		find<UITexture>("Image").mainTexture = Resources.Load<Texture>(LGApplication.getPathToProjectsImg(project.ToString()));
	}
}
