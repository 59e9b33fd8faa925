// Stand-in for NGUI's UICenterOnChild: centres a scroll view on a child and reports it.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	public void CenterOn(Transform target)
	{
		if (onCenter != null)
			onCenter(target.gameObject);
	}
}
