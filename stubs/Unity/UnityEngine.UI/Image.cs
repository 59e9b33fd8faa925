// Stand-in for UnityEngine.UI.Image (uGUI).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}
}
