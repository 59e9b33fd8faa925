/*
 * Mirrors one game table from a server table node: updateByData overwrites the fields, rebuilds
 * the places and watchers lists from scratch and splits the custom info. The want-to fields are
 * client choices that updateByData never touches, so they survive refreshes.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMTable : LGMObject
	{
		public string			m_handle;
		public string			m_password			= string.Empty;
		public int				m_room;
		public int				m_bet;
		public int				m_placeFree;
		public int				m_placeOccupied;
		public int				m_gameTime;
		public int				m_turnTime;
		public bool				m_private;
		public bool				m_observe;
		public string[]			m_expandCustoms2	= new string[ 0 ];
		public List<LGMPlace>	m_places			= new List<LGMPlace>( );
		public List<LGMUser>	m_watchers			= new List<LGMUser>( );

		public bool				m_wantToWatch;
		public int				m_wantToPlayOnPlace	= -1;

		public LGMTable( )
		{
		}

		public LGMTable( string handle )
		{
			m_handle = handle;
		}

		/// <summary>
		/// Indexes m_places by position in the server's list, not by place id; an index out of
		/// range throws.
		/// </summary>
		public LGMPlace place( int i )
		{
			return m_places[ i ];
		}

		// 6 short and 7 long nardi, as the game code expects; other games have none.
		public int gameId( )
		{
			return m_handle == "nardid" ? 7 : m_handle == "nardik" ? 6 : 0;
		}

		// <table id room handle occupied free><convention bet turntime roundtime observe [key]/><places><place id [user]/>..</places>
		// <watchers><user id/>..</watchers><customs info="a;b"/></table>
		public void updateByData( LGData table )
		{
			m_id			= table.attrInt( "id" );
			m_room			= table.attrInt( "room" );
			m_handle		= table.attrStr( "handle" );
			m_placeOccupied	= table.attrInt( "occupied" );
			m_placeFree		= table.attrInt( "free" );
			m_bet			= table.attrInt( "convention.bet" );
			m_turnTime		= table.attrInt( "convention.turntime" );
			m_gameTime		= table.attrInt( "convention.roundtime" );
			m_observe		= table.attrBool( "convention.observe" );
			// A table counts as private whenever the convention carries a key attribute, whatever
			// its value.
			m_private		= table.isAttr( "convention.key" );

			// Places are rebuilt as new objects on every update, so references held from an
			// earlier update no longer belong to m_places.
			m_places.Clear( );
			LGData places = table.node( "places" );
			for( int i = 0; i < places.nodeCount( ); i++ )
			{
				LGMPlace place	= new LGMPlace( );
				place.m_id		= places.node( i ).attrInt( "id" );
				int user		= places.node( i ).attrInt( "user" );
				// A user id of 0 or less marks an empty seat, stored as a null user.
				place.m_user	= user > 0 ? LGMUser.lgUser( user ) : null;
				m_places.Add( place );
			}

			m_watchers.Clear( );
			LGData watchers = table.node( "watchers" );
			// The watchers node may be absent, which leaves the list empty.
			for( int i = 0; watchers != null && i < watchers.nodeCount( ); i++ )
				m_watchers.Add( LGMUser.lgUser( watchers.node( i ).attrInt( "id" ) ) );

			string info		= table.attrStr( "customs.info" );
			// For example "a;b" gives two entries; a missing or empty attribute gives an empty
			// array rather than an array with one entry.
			m_expandCustoms2	= string.IsNullOrEmpty( info ) ? new string[ 0 ] : info.Split( ';' );
		}
	}
}
