/*
 * A named category with an id that collects rooms in insertion order; roomAdd appends without
 * checking for duplicates.
 */
using System.Collections.Generic;

namespace SELSALIO.Models
{
	public class LGMCategory : LGMObject
	{
		public string			m_name;
		public List<LGMRoom>	m_rooms		= new List<LGMRoom>( );

		public LGMCategory( string name, int id ) : base( id )
		{
			m_name = name;
		}

		public void roomAdd( LGMRoom room )
		{
			m_rooms.Add( room );
		}
	}
}
