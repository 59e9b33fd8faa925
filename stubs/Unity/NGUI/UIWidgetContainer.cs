// Stand-in for NGUI's UIWidgetContainer: base of buttons, grids and tables.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
