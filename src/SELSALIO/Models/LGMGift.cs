/*
 * Interns gift models by id in a static map: gift(id) returns the stored instance or creates one,
 * and the storage's catalogue handler then fills its name and unit fields.
 */
using System.Collections.Generic;

namespace SELSALIO.Models
{
	public class LGMGift : LGMObject
	{
		private static Dictionary<int, LGMGift> m_gifts = new Dictionary<int, LGMGift>( );

		public string	m_name;
		public int		m_unit;
		public int		m_unitDef;
		public int		m_unitMin;
		public int		m_unitMax;
		public int		m_unitPrice;

		protected LGMGift( int id ) : base( id )
		{
		}

		public static LGMGift gift( int id )
		{
			LGMGift g;
			if( !m_gifts.TryGetValue( id, out g ) )
			{
				g = new LGMGift( id );
				m_gifts[ id ] = g;
			}
			return g;
		}
	}
}
