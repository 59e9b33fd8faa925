/*
 * Central cache for users and their awards, gifts and photos, keyed by id; user(id) creates and
 * keeps a user on first request, which is how LGMUser instances stay one per id. Each info request
 * sends a node carrying the id through the session proxy; its handler reads the id back from the
 * sent command, lets the model class parse the answer on success, then raises an event with the
 * cached entry and the error code, even on failure.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Session;

namespace SELSALIO.Storage
{
	public class LGStorage : LGObjectUpdate
	{
		protected Dictionary<int, LGMUser>		m_users		= new Dictionary<int, LGMUser>( );
		protected Dictionary<int, LGMUserAward>	m_awards	= new Dictionary<int, LGMUserAward>( );
		protected Dictionary<int, LGMUserGift>	m_gifts		= new Dictionary<int, LGMUserGift>( );
		protected Dictionary<int, LGMUserPhoto>	m_photos	= new Dictionary<int, LGMUserPhoto>( );

		public LGStorage( )
		{
			m_uniqueName = "storage";
		}

		// The logged-in user: the user of the session's id.
		public LGMUser me( )
		{
			// Creates the user entry if the session's id has none yet.
			return user( LGApplication.app( ).session( ).id( ) );
		}

		public LGMUser user( int id )
		{
			LGMUser u;
			if( !m_users.TryGetValue( id, out u ) )
			{
				u = new LGMUser( id );
				m_users[ id ] = u;
			}
			return u;
		}

		public LGMUserAward userAwardFind( int id )
		{
			LGMUserAward a;
			// Returns null when the id is not cached; unlike user(), nothing is created.
			m_awards.TryGetValue( id, out a );
			return a;
		}

		public void userAwardAdd( LGMUserAward award )
		{
			// Replaces any award already stored under the same id.
			m_awards[ award.m_id ] = award;
		}

		public LGMUserGift userGiftFind( int id )
		{
			LGMUserGift g;
			m_gifts.TryGetValue( id, out g );
			return g;
		}

		public void userGiftAdd( LGMUserGift gift )
		{
			m_gifts[ gift.m_id ] = gift;
		}

		public LGMUserPhoto userPhotoFind( int id )
		{
			LGMUserPhoto p;
			m_photos.TryGetValue( id, out p );
			return p;
		}

		public void userPhotoAdd( LGMUserPhoto photo )
		{
			m_photos[ photo.m_id ] = photo;
		}

		protected void query( string path, string node, int id, Action<LGEvent> cb )
		{
			LGData request = new LGData( "data" );
			request.nodeAdd( node );
			// For example node "award" and id 12 give <data><award id="12"/></data>.
			request.attrAddInt( node + ".id", id );
			LGApplication.app( ).session( ).sendProxy( path, request, this, cb );
		}

		// Answer <award id award_id user_id_to user_id_from action_id own_from own_till price info/>, event /user/info/award_info/<id>.
		public void userAwardInfo( int id )
		{
			query( "/user/info/award_info", "award", id, onAwardInfo );
		}

		void onAwardInfo( LGEvent e )
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			// The id comes from the sent command, so the event path is right even when the answer
			// is an error.
			int id = r.cmd( ).attrInt( "award.id" );
			if( r.isOk( ) )
				LGMUserAward.awardFromData( r.msg( ).node( "award" ) );
			// On failure the event still fires, carrying the cached award if one was stored
			// earlier, or null.
			eventSend( "/user/info/award_info/" + id, userAwardFind( id ), r.error( ) );
		}

		// Answer <gift id gift_id user_id_to user_id_from action_id own_from own_till price info/>, event /user/info/gift_info/<id>.
		public void userGiftInfo( int id )
		{
			query( "/user/info/gift_info", "gift", id, onGiftInfo );
		}

		void onGiftInfo( LGEvent e )
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			int id = r.cmd( ).attrInt( "gift.id" );
			if( r.isOk( ) )
				LGMUserGift.giftFromData( r.msg( ).node( "gift" ) );
			eventSend( "/user/info/gift_info/" + id, userGiftFind( id ), r.error( ) );
		}

		// Answer <photo id title file user/>, event /user/info/photo_info/<id>.
		public void userPhotoInfo( int id )
		{
			query( "/user/info/photo_info", "photo", id, onPhotoInfo );
		}

		void onPhotoInfo( LGEvent e )
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			int id = r.cmd( ).attrInt( "photo.id" );
			if( r.isOk( ) )
				LGMUserPhoto.photoFromData( r.msg( ).node( "photo" ) );
			eventSend( "/user/info/photo_info/" + id, userPhotoFind( id ), r.error( ) );
		}

		// Answer <photos><photo id/>..</photos>; fills the user's m_photoList, event eventPhotoList.
		public void userPhotoList( int userId )
		{
			query( "/user/info/photo_list", "user", userId, onPhotoList );
		}

		void onPhotoList( LGEvent e )
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			// user() creates the entry if needed, so the event always has a user to report on.
			LGMUser u = user( r.cmd( ).attrInt( "user.id" ) );
			if( r.isOk( ) )
			{
				LGData photos = r.msg( ).node( "photos" );
				// A fresh list replaces the old one, and the count is then set from it rather than
				// adjusted from any earlier value.
				u.m_photoList = new List<LGMUserPhoto>( );
				for( int i = 0; i < photos.nodeCount( ); i++ )
					u.m_photoList.Add( LGMUserPhoto.lgPhoto( photos.node( i ).attrInt( "id" ), u ) );
				u.m_photoCount = u.m_photoList.Count;
			}
			eventSend( u.eventPhotoList, u, r.error( ) );
		}

		// The gift catalogue offered to a user. Answer <gifts><gift id name unit unit_def unit_min unit_max unit_price/>..</gifts>;
		// fills the user's m_presentList, event eventPresentList.
		public void giftList( int userId )
		{
			query( "/user/gift/catalog", "user", userId, onGiftList );
		}

		void onGiftList( LGEvent e )
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			LGMUser u = user( r.cmd( ).attrInt( "user.id" ) );
			if( r.isOk( ) )
			{
				LGData gifts = r.msg( ).node( "gifts" );
				// Each catalogue entry is the shared LGMGift for its id, so its fields are
				// overwritten in place and seen by every list holding it.
				u.m_presentList = new List<LGMGift>( );
				for( int i = 0; i < gifts.nodeCount( ); i++ )
				{
					LGData d	= gifts.node( i );
					LGMGift g	= LGMGift.gift( d.attrInt( "id" ) );
					// Names arrive URL-encoded.
					g.m_name	= LGCommon.urlDecode( d.attrStr( "name" ) );
					g.m_unit	= d.attrInt( "unit" );
					g.m_unitDef	= d.attrInt( "unit_def" );
					g.m_unitMin	= d.attrInt( "unit_min" );
					g.m_unitMax	= d.attrInt( "unit_max" );
					g.m_unitPrice	= d.attrInt( "unit_price" );
					u.m_presentList.Add( g );
				}
			}
			eventSend( u.eventPresentList, u, r.error( ) );
		}
	}
}
