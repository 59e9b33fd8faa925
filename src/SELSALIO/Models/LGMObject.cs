/*
 * Base model carrying an integer id; the parameterless constructor leaves it zero.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMObject : LGObject
	{
		public int m_id;

		public LGMObject( )
		{
		}

		public LGMObject( int id )
		{
			m_id = id;
		}
	}
}
