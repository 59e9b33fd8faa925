// Stand-in for NGUI's UITable: a table layout (visual only).
public class UITable : UIWidgetContainer
{
	public bool repositionNow;

	public void Reposition()
	{
	}
}
