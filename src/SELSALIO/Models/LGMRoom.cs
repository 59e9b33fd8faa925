using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMRoom : LGMObject
	{
		// A table map whose indexer gives null for an unknown id (LGSRoom tests the lookup for null).
		public class Tables : Dictionary<int, LGMTable>
		{
			public new LGMTable this[ int id ]
			{
				get
				{
					LGMTable t;
					TryGetValue( id, out t );
					return t;
				}
				set
				{
					base[ id ] = value;
				}
			}
		}

		public string	m_path;
		public string	m_handle;
		public string	m_name;
		public Tables	m_tables	= new Tables( );

		public LGMRoom( )
		{
		}

		// "nardid.1": handle and room id; the server pushes the room's updates to "/nardid/1/room_update".
		public LGMRoom( string path )
		{
			int dot		= path.LastIndexOf( '.' );
			m_handle	= path.Substring( 0, dot );
			m_id		= LGCommon.stringToInt( path.Substring( dot + 1 ) );
			m_name		= m_handle;
			m_path		= "/" + m_handle + "/" + m_id;
		}

		public void clean( )
		{
			m_tables.Clear( );
		}

		public void updateTableModelsByData( LGData tables )
		{
			m_tables.Clear( );
			for( int i = 0; i < tables.nodeCount( ); i++ )
				updateTableModelByData( tables.node( i ) );
		}

		public LGMTable updateTableModelByData( LGData table )
		{
			int id		= table.attrInt( "id" );
			LGMTable t	= m_tables[ id ];
			if( t == null )
			{
				t = new LGMTable( m_handle );
				m_tables[ id ] = t;
			}
			t.updateByData( table );
			return t;
		}
	}
}
