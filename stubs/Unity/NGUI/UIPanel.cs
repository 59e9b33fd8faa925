// Stand-in for NGUI's UIPanel: a draw group, as large as the screen.
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth;

	public float width
	{
		get { return Screen.width; }
	}

	public float height
	{
		get { return Screen.height; }
	}
}
