// Stand-in for NGUI's UIScrollView: a draggable area (scrolling is visual only).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public bool disableDragIfFits;

	public void ResetPosition()
	{
	}

	public void UpdatePosition()
	{
	}
}
