/*
 * One seat at a table with its clocks; isMyPlace relies on the storage handing out one LGMUser per
 * id, so references compare.
 */
namespace SELSALIO.Models
{
	public class LGMPlace : LGMObject
	{
		public LGMUser	m_user;
		public bool		m_running;
		public int		m_turnTime;
		public int		m_gameTime;
		public int		m_currentTurnTime;
		public int		m_currentGameTime;

		public bool isMyPlace( )
		{
			return m_user != null && m_user == LGMUser.lgMe( );
		}
	}
}
