/// <summary>
/// Scroll view that snaps by half a cell (m_deltaW, m_deltaH).
/// </summary>
public class LGVScrollView : UIScrollView
{
	public int m_deltaH;
	public int m_deltaW;

	/// <summary>
	/// Sets the view up for one page the size of content, moving as movement (0 horizontal).
	/// </summary>
	public void init(UIWidget content, int movement)
	{
		this.movement = (Movement)movement;
		m_deltaW = content.width / 2;
		m_deltaH = content.height / 2;
		ResetPosition();
	}
}
