// Stand-in for NGUI's UIBasicSprite: base of sprites and textures.
public abstract class UIBasicSprite : UIWidget
{
}
