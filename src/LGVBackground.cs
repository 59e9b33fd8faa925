/*
 * Sets width and color on the attached UIWidget.
 */
using UnityEngine;

public class LGVBackground : LGVObject
{
	public bool moveWithParent;

	public int width
	{
		set { GetComponent<UIWidget>().width = value; }
	}

	public void color(Color c)
	{
		GetComponent<UIWidget>().color = c;
	}
}
