// Stand-in for NGUI's UIInput: a text field; selection is the focused one.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput selection;

	public string value = "";
}
