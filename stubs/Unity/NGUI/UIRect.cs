// Stand-in for NGUI's UIRect: base of widgets and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public UIRoot root
	{
		get { return GetComponentInParent<UIRoot>(); }
	}

	public void ResetAndUpdateAnchors()
	{
	}
}
