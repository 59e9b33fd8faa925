/*
 * Holds one gift a user owns, kept in the app storage by id so that every lookup of an id yields
 * the same object. lgGift and gift(int) return the stored instance when there is one, and
 * otherwise create and register it. giftFromData fills such an instance from a server record.
 * skipQuery reports whether the cached data is recent and complete, and queryInfo hands the id to
 * storage's userGiftInfo.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Storage;
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMUserGift : LGMObject
	{
		protected LGStorage		m_storage			= null;
		/// <summary>
		/// Stamped at construction and again by the two user setters; the other fields leave it
		/// unchanged.
		/// </summary>
		private	long 			m_lastUpdate		= LGCommon.now();

		public	LGMGift			m_gift;
		private int				m_actionId;
		private LGMUser			_m_userTo			= null;
		private LGMUser			_m_userFrom			= null;
		private	bool 			m_avalable			= false;
		private string			_m_ownFrom			= "";
		protected string		_m_ownTill			= "";
		private	int				m_price;
		public string 			m_info;
		protected LGMUser		m_user				= null;

		protected LGMUserGift( int id, LGMUser user ) : base( id )
		{
			m_id = id;
			m_user = user;
			m_storage = LGApplication.app( ).storage( );
		}

		protected LGMUserGift( ) //для SELSALIO.Storage.LGStorage
		{
			m_storage = LGApplication.app( ).storage( );
		}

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
		public	string			m_ownFrom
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
		public	string			m_ownTill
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
		
		/// <summary>
		/// Unlike lgAward, a new gift is added only to the user's storage and not to a list on the
		/// user. The user argument is unused when the id is already stored.
		/// </summary>
		public static LGMUserGift lgGift( int id, LGMUser user)
		{
			if (LGApplication.app().storage().userGiftFind(id) != null)
				return LGApplication.app().storage().userGiftFind(id);
			
			LGMUserGift gift = new LGMUserGift( id, user );
			user.storage().userGiftAdd( gift );
			return gift;
		}

		public static LGMUserGift gift( ) //по умолчанию
		{
			return new LGMUserGift( ) { m_storage = LGApplication.app( ).storage( ) };
		}

		/// <summary>
		/// Builds the new gift through gift() and registers it through that gift's own storage
		/// reference.
		/// </summary>
		public static LGMUserGift gift( int gid ) // для подарка при активации
		{
			if (LGApplication.app().storage().userGiftFind(gid) != null)
				return LGApplication.app().storage().userGiftFind(gid);
			
			LGMUserGift userGift = gift( );

			userGift.m_id = gid;
			
			userGift.m_storage.userGiftAdd( userGift );
			return userGift;
		}

		public static LGMUserGift giftFromData( LGData gift )
		{
			int			id			= gift.attrInt	( "id" );
			LGMUserGift g			= LGMUserGift.gift( id );

			g.m_userTo				= g.m_storage.user( gift.attrInt( "user_id_to" ) );
			g.m_userFrom			= g.m_storage.user( gift.attrInt( "user_id_from" ) ) ;
			g.m_actionId			= gift.attrInt( "action_id" );
			// A value with a space keeps only its first token, and a value with no space is kept
			// whole. Both assignments also mark the gift available.
			g.m_ownFrom				= gift.attrStr( "own_from" ).Split( ' ' )[ 0 ];
			g.m_ownTill				= gift.attrStr( "own_till" ).Split( ' ' )[ 0 ];
			g.m_price				= gift.attrInt( "price" );
			g.m_info				= LGCommon.urlDecode( gift.attrStr( "info" ) );

			g.m_gift				= LGMGift.gift( gift.attrInt( "gift_id" ) );

			return g;
		}

		public bool skipQuery( )
		{
			// Uses 300000 as a long. An update at T still counts at T+300000 and no longer counts
			// at T+300001, and only while both users and m_gift are set.
			long time		= 5 * 60 * 1000; // Пять минут во избежании повторных запросов.
			long current	= LGCommon.now();
			return m_lastUpdate + time >= current && m_userTo != null && m_userFrom != null && m_gift != null;
		}

		public string eventInfoName( )
		{
			return "/user/info/gift_info/" + m_id;
		}

		public void queryInfo( ) // запрос информации о подарках
		{
			if( m_storage == null )
				m_storage = LGApplication.app( ).storage( );

			m_storage.userGiftInfo( m_id );
		}

		private void queryDelete()
		{
			LGData			request			= new LGData( "data" );
			request.nodeAdd			( "gift" );
			request.attrAddInt		( "gift.id", m_id );
			// Reads m_userTo's id, so the recipient must be set before this is called.
			request.attrAddInt		( "gift.user", m_userTo.m_id );
			LGApplication.app().session().sendProxy( "/user/gift/drop", request, this, onDelete );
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
