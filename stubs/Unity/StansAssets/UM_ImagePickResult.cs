// Stand-in for Ultimate Mobile's UM_ImagePickResult.
using UnityEngine;

public class UM_ImagePickResult
{
	public UM_ImagePickResult(Texture2D image)
	{
		this.image = image;
	}

	public Texture2D image { get; }

	public bool IsSucceeded
	{
		get { return image != null; }
	}
}
