// Stand-in for NGUI's UISprite: an atlas sprite widget.
public class UISprite : UIBasicSprite
{
	public string spriteName;
}
