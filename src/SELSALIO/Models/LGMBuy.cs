/*
 * Holds one purchasable item's fields as plain data; purchase() only returns the item's product id
 * and changes no state.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMBuy : LGMObject
	{
		public int		m_type;
		public string	m_title;
		public string	m_description;
		public string	m_productId;
		public string	m_icon;
		public string	m_currency;
		public double	m_price;
		public int		m_amount;
		public bool		m_available;
		public int		m_availableCount;
		public int		m_begin;
		public int		m_end;
		public LGData	m_info;

		public string purchase( )
		{
			return m_productId;
		}
	}
}
