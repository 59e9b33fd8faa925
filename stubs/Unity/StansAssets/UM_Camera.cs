// Stand-in for Ultimate Mobile's UM_Camera: camera and gallery hand back a small white picture.
using System;
using UnityEngine;

public class UM_Camera : SA_Singleton<UM_Camera>
{
	public event Action<UM_ImagePickResult> OnImagePicked;

	public void GetImageFromCamera()
	{
		pick();
	}

	public void GetImageFromGallery()
	{
		pick();
	}

	void pick()
	{
		Texture2D image = new Texture2D(64, 64);
		Color[] pixels = new Color[64 * 64];
		Array.Fill(pixels, Color.white);
		image.SetPixels(pixels);
		image.Apply();
		Engine.post(() => OnImagePicked?.Invoke(new UM_ImagePickResult(image)));
	}
}
