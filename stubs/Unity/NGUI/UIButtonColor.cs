// Stand-in for NGUI's UIButtonColor: a touchable that can be enabled or greyed out.
public class UIButtonColor : UIWidgetContainer
{
	bool m_enabled = true;

	public virtual bool isEnabled
	{
		get { return m_enabled; }
		set { m_enabled = value; }
	}
}
