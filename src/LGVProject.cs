using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// The icon of the project a user signed up with, drawn on the child texture "Image".
/// </summary>
public class LGVProject : LGVObject
{
	public static LGVProject project(UIWidget placeholder)
	{
		return placed<LGVProject>(placeholder, "User/LGVProject");
	}

	public void setProject(int project)
	{
		find<UITexture>("Image").mainTexture = Resources.Load<Texture>(LGApplication.getPathToProjectsImg(project.ToString()));
	}
}
