// Stand-in for NGUI's UICamera: marks the camera that sends UI events.
using UnityEngine;

public class UICamera : MonoBehaviour
{
}
