// Stand-in for NGUI's UIWidget: size, colour, alpha and depth of a drawn element.
using UnityEngine;

public class UIWidget : UIRect
{
	Color m_color = Color.white;

	public int width = 100;
	public int height = 100;
	public int depth;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}
}
