// Stand-in for UnityEngine.UI.Graphic (uGUI).
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
	}
}
