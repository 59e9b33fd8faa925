// Stand-in for NGUI's UITexture: a widget drawing one texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
	public bool fixedAspect;
}
