namespace SELSALIO.Views.UI
{
	/// <summary>
	/// The list's NGUI grid; panel() is the clipping panel it scrolls in.
	/// </summary>
	public class LGVGrid : UIGrid
	{
		public UIPanel panel()
		{
			return GetComponentInParent<UIScrollView>().GetComponent<UIPanel>();
		}
	}
}
