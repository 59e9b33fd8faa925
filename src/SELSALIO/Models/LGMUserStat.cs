/*
 * Counts wins, draws and losses and keeps the latest rating for one game, updated from result
 * records.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMUserStat : LGMObject
	{
		public int m_gameId;
		public int m_rate;
		public int m_win;
		public int m_draw;
		public int m_lose;

		public static int resultWin  = 1;
		public static int resultDraw = 2;
		public static int resultLose = 3;

		protected LGMUserStat( int gameId )
		{
			m_gameId	= gameId;
			m_rate	= 0;
			m_win	= 0;
			m_draw	= 0;
			m_lose	= 0;
		}

		public static LGMUserStat lgStat( )
		{
			return new LGMUserStat( 0 );
		}

		public static LGMUserStat lgStat( int gameId )
		{
			return new LGMUserStat( gameId );
		}

		public void update( LGData data )
		{
			if( !data.isAttr ( "game_id") )
				return;

			int gameId = data.attrInt( "game_id" );

			// Skips records whose game id is below 1, and records for another game when both ids
			// are positive. A stat made with id 0 accepts any positive game. Results other than 1,
			// 2 or 3 change only the rating.
			if( m_gameId > 0 && gameId > 0 && m_gameId != gameId || gameId < 1 )
				return;
			
			int result	= data.attrInt( "result" );

			if( result == resultWin )  
				m_win++;
			else if( result == resultDraw ) 
				m_draw++;
			else if( result == resultLose ) 
				m_lose++;

			m_rate	= data.attrInt("rating_user");
		}
	}
}
