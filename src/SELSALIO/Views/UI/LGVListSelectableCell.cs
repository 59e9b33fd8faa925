namespace SELSALIO.Views.UI
{
	/// <summary>
	/// A cell that a touch selects: the list marks it and calls onSelect.
	/// </summary>
	public class LGVListSelectableCell : LGVListCell
	{
		public virtual void onSelect()
		{
		}

		public void onTouch()
		{
			m_owner.select(this);
		}
	}
}
