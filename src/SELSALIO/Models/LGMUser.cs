/*
 * A user model, one per id through the storage, filled in parts by server queries. queryMinimal
 * sends a request through the session; onMinimal copies the answer, marks the minimal part loaded
 * in the m_data bitmask and raises the minimal and update events even on failure. The avatar
 * downloads into a reused image and reports by event.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Storage;

namespace SELSALIO.Models
{
	public class LGMUser : LGMObject
	{
		public static int relationNobody	= 0;
		public static int relationMe		= 1;
		public static int relationFriend	= 2;
		public static int relationNeutral	= 3;
		public static int relationEnemy		= 4;

		/// <summary>
		/// A bit in m_data; isValid tests that every requested bit is set.
		/// </summary>
		public static int dataMinimal		= 1;

		public string		m_login;
		public string		m_password;
		public string		m_nick;
		public string		m_color;
		public string		m_birthday;
		public string		m_city;
		public string		m_cityGeoName;
		public int			m_gender;
		public int			m_avatar;
		public int			m_status;
		public int			m_rating;
		public int			m_language;
		public int			m_languageGeo;
		public int			m_country;
		public int			m_countryGeo;
		public int			m_cityGeo;
		public DateTime		m_enterFirst;
		public DateTime		m_enterLast;

		public int			m_relation			= relationNobody;
		public bool			m_ignore;
		public bool			m_notify;
		public int			m_projectAuth;

		public int					m_photoCount;
		public List<LGMUserPhoto>	m_photoList;
		public List<LGMGift>		m_presentList;
		public List<LGMUserGift>	m_giftList		= new List<LGMUserGift>( );
		public List<LGMUserAward>	m_awardList		= new List<LGMUserAward>( );

		public LGImage		m_avatarImage;
		public string		m_avatarUrlDownload;

		/// <summary>
		/// Bitmask of loaded data parts; bits are only ever added, by onMinimal.
		/// </summary>
		protected int		m_data;

		public LGMUser( int id ) : base( id )
		{
			// The avatar address is built from the id alone, so it is known before any query.
			m_avatarUrlDownload = "http://img.photohost.example/userpic/av/av_" + id + ".jpg";
		}

		public static LGMUser lgMe( )
		{
			return LGApplication.app( ).storage( ).me( );
		}

		/// <summary>
		/// Goes through the storage, which creates the user on first request and returns the same
		/// instance afterwards.
		/// </summary>
		public static LGMUser lgUser( int id )
		{
			return LGApplication.app( ).storage( ).user( id );
		}

		public string eventMinimal			{ get { return "/event/user/minimal/" + m_id; } }
		public string eventUpdate			{ get { return "/event/user/update/" + m_id; } }
		public string eventStat				{ get { return "/event/user/stat/" + m_id; } }
		public string eventAvatarDownloaded	{ get { return "/event/user/avatar/downloaded/" + m_id; } }
		public string eventPhotoList		{ get { return "/event/user/photo_list/" + m_id; } }
		public string eventPresentList		{ get { return "/event/user/present_list/" + m_id; } }

		public LGStorage storage( )
		{
			return LGApplication.app( ).storage( );
		}

		public bool isValid( int data )
		{
			// For example with m_data 1, isValid(1) is true and isValid(3) is false since bit 2 is
			// missing; isValid(0) is always true.
			return ( m_data & data ) == data;
		}

		public void queryMinimal( )
		{
			LGData request = new LGData( "data" );
			request.nodeAdd( "user" );
			request.attrAddInt( "user.id", m_id );
			LGApplication.app( ).session( ).sendProxy( "/user/info/common", request, this, onMinimal );
		}

		void onMinimal( LGEvent e )
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			if( r.isOk( ) )
			{
				// The nick arrives URL-encoded; place_country feeds m_countryGeo while country
				// feeds m_country.
				LGData u		= r.msg( ).node( "user" );
				m_nick			= LGCommon.urlDecode( u.attrStr( "nick" ) );
				m_gender		= u.attrInt( "gender" );
				m_avatar		= u.attrInt( "avatar" );
				m_status		= u.attrInt( "status" );
				m_rating		= u.attrInt( "rating" );
				m_country		= u.attrInt( "country" );
				m_countryGeo	= u.attrInt( "place_country" );
				m_photoCount	= u.attrInt( "photos" );
				m_data			|= dataMinimal;
			}
			// Both events fire on success and failure alike, carrying the request's error code, so
			// listeners must check it.
			eventSend( eventMinimal, this, r.error( ) );
			eventSend( eventUpdate, this, r.error( ) );
		}

		public void avatarDownload( )
		{
			// The image object is created once and reused for later downloads.
			if( m_avatarImage == null )
				m_avatarImage = LGImage.imageEmpty( );
			m_avatarImage.fromHttp( m_avatarUrlDownload, onAvatarDownload );
		}

		void onAvatarDownload( LGEvent e )
		{
			eventSend( eventAvatarDownloaded, this, e.m_error );
		}

		// 0..3 stars, a star per 1000 rating points; there is no rating per game apart from the common one.
		public int rateStar( int gameId )
		{
			return levelStar( );
		}

		public int levelStar( )
		{
			// Integer division drops the remainder: 2500 gives 2, 4200 is capped at 3 and a
			// negative rating gives 0.
			return Math.Min( 3, Math.Max( 0, m_rating / 1000 ) );
		}

		public void photoAdd( LGMUserPhoto photo, int index, bool query )
		{
			if( m_photoList == null )
				m_photoList = new List<LGMUserPhoto>( );
			// Insert throws if index is beyond the list's count; the count grows by one with each
			// added photo.
			m_photoList.Insert( index, photo );
			m_photoCount++;
		}

		public void photoDel( LGMUserPhoto photo, bool query )
		{
			// m_photoCount drops only when the photo was actually in the list.
			if( m_photoList.Remove( photo ) )
				m_photoCount--;
		}

		public void giftAdd( LGMUserGift gift )
		{
			// Adds each gift once; a gift already in the list is ignored.
			if( !m_giftList.Contains( gift ) )
				m_giftList.Add( gift );
		}

		public void awardAdd( LGMUserAward award )
		{
			if( !m_awardList.Contains( award ) )
				m_awardList.Add( award );
		}
	}
}
