/*
 * Holds one award a user owns. It is cached in the app storage by id, so repeated lookups return
 * the same object. The factories check storage first and create and register a new model only on a
 * miss; awardFromData then fills the model from a server record. skipQuery reports whether recent,
 * complete data is already present, and queryInfo passes the id to storage's userAwardInfo.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Storage;
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMUserAward : LGMObject
	{
		private LGStorage		m_storage			= null;
		/// <summary>
		/// Set when the object is constructed and refreshed only by the m_userTo and m_userFrom
		/// setters.
		/// </summary>
		private long			m_lastUpdate		= LGCommon.now();

		public LGMAward			m_award				= null;
		private int 			m_actionId;
		protected string		_m_ownFrom			= "";
		protected string		_m_ownTill			= "";
		private	bool 			m_avalable			= false;
		private	int				m_price;
		public string			m_info;
		protected LGMUser		_m_userTo			= null;
		protected LGMUser		_m_userFrom			= null;

		protected LGMUser		m_user				= null;

		public	LGMUser			m_userTo
		{
			get
			{
				return _m_userTo;
			}
			set
			{
				_m_userTo		= value;
				m_lastUpdate	= LGCommon.now();
			}
		}
		public	LGMUser			m_userFrom
		{
			get
			{
				return _m_userFrom;
			}
			set
			{
				_m_userFrom		= value;
				m_lastUpdate	= LGCommon.now();
			}
		}
		/// <summary>
		/// Both ownership setters mark the award available, whatever value they receive, even an
		/// empty string.
		/// </summary>
		public	string m_ownFrom
		{
			get
			{
				return _m_ownFrom;
			}
			set
			{
				_m_ownFrom = value;
				m_avalable = true;
			}
		}
		public	string m_ownTill
		{
			get
			{
				return _m_ownTill;
			}
			set
			{
				_m_ownTill = value;
				m_avalable = true;
			}
		}

		protected LGMUserAward( )
		{
			m_storage = LGApplication.app( ).storage( );
		}
		protected LGMUserAward( int id, LGMUser user ) : base( id )
		{
			m_id	= id;
			m_user	= user;
			m_storage = LGApplication.app( ).storage( );
		}

		/// <summary>
		/// Returns the stored award when the id is already known, and the user argument is then
		/// ignored. Otherwise it creates the award and adds it to the user's awards and to the
		/// user's storage.
		/// </summary>
		public static LGMUserAward lgAward( int id, LGMUser user )
		{
			if (LGApplication.app().storage().userAwardFind (id) != null)
				return LGApplication.app().storage().userAwardFind (id);

			LGMUserAward award = new LGMUserAward(id, user);
				user.awardAdd(award);
				user.storage().userAwardAdd( award );
				return award;
		}

		protected static LGMUserAward award( ) //по умолчанию
		{
			return new LGMUserAward();
		}

		protected static LGMUserAward award( int aid ) // для подарка при активации
		{
			if (LGApplication.app().storage().userAwardFind(aid) != null)
				return LGApplication.app().storage().userAwardFind (aid);
		
			LGMUserAward userAward = award();

				userAward.m_id = aid;

			userAward.m_storage.userAwardAdd( userAward );
			return userAward;
		}

		public static LGMUserAward awardFromData( LGData award )
		{
			int			id			= award.attrInt	( "id" );
			LGMUserAward a			= LGMUserAward.award( id );

			// These two setters refresh m_lastUpdate, so a freshly parsed award counts as recent
			// in skipQuery.
			a.m_userTo				= a.m_storage.user( award.attrInt( "user_id_to" ) );
			a.m_userFrom			= a.m_storage.user( award.attrInt( "user_id_from" ) ) ;
			a.m_actionId			= award.attrInt( "action_id" );
			// Keeps only the text before the first space of the server value, or the whole value
			// when it has no space.
			a.m_ownFrom				= award.attrStr( "own_from" ).Split( ' ' )[ 0 ];
			a.m_ownTill				= award.attrStr( "own_till" ).Split( ' ' )[ 0 ];
			a.m_price				= award.attrInt( "price" );
			a.m_info				= LGCommon.urlDecode( award.attrStr( "info" ) );

			a.m_award				= LGMAward.award( award.attrInt( "award_id" ) );

			return a;
		}

		public bool skipQuery( )
		{
			int time = 5 * 60 * 1000; // Пять минут во избежании повторных запросов.
			long current = LGCommon.now();
			// True only while both users and the award are set and the last update is no more than
			// 300000 units of LGCommon.now() old. An update at T still passes at T+300000 but
			// fails at T+300001. A new object fails until its references are filled.
			return m_lastUpdate + time >= current && m_userTo != null && m_userFrom != null && m_award != null;
		}

		public string eventInfoName( )
		{
			return "/user/info/award_info/" + m_id;
		}

		public void queryInfo( ) // запрос информации о наградах
		{
			if( m_storage == null )
				m_storage = LGApplication.app( ).storage( );

			m_storage.userAwardInfo( m_id );
		}

		public void queryDelete()
		{
			LGData			request			= new LGData( "data" );
			request.nodeAdd			( "award" );
			request.attrAddInt		( "award.id", m_id );
			// m_userTo must be set, because its id is read here to build the drop request.
			request.attrAddInt		( "award.user", m_userTo.m_id );
			LGApplication.app().session().sendProxy( "/user/award/drop", request, this, onDelete );

		}
		void onDelete( LGEvent rq )
		{
		}

		private bool isInfoSet( )
		{
			return skipQuery( );
		}

		private bool isInfoValid( )
		{
			return skipQuery( );
		}
		

		protected string donottouchthis()
		{
			return m_price.ToString() + m_info.ToString() + m_avalable.ToString() + m_actionId.ToString();
		}
	}
}
