// Stand-in for NGUI's UIButton.
public class UIButton : UIButtonColor
{
	public string normalSprite, hoverSprite, pressedSprite, disabledSprite;
}
