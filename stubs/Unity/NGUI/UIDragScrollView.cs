// Stand-in for NGUI's UIDragScrollView: forwards drags to a scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
