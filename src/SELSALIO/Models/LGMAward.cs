/*
 * Interns award models by id in a static map, so every caller asking for one id gets the same
 * instance.
 */
using System.Collections.Generic;

namespace SELSALIO.Models
{
	public class LGMAward : LGMObject
	{
		private static Dictionary<int, LGMAward> m_awards = new Dictionary<int, LGMAward>( );

		protected LGMAward( int id ) : base( id )
		{
		}

		public static LGMAward award( int id )
		{
			LGMAward a;
			if( !m_awards.TryGetValue( id, out a ) )
			{
				a = new LGMAward( id );
				m_awards[ id ] = a;
			}
			return a;
		}
	}
}
