/*
 * Holds one user photo, cached in the app storage by id, with a title, an image address and an
 * owner. Every property setter restamps m_lastUpdate, and skipQuery checks that stamp against a
 * 30000 window. photoFromData finds or creates the photo by id and fills it from a server record,
 * turning the file name into a full address.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Storage;
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMUserPhoto : LGMObject
	{
		public		LGStorage				m_storage		= null;

		public		long					m_lastUpdate	= LGCommon.now();

		protected 	string					_m_title		= null;
		protected 	string					_m_url			= null;
		protected	LGMUser					_m_user			= null;

		/// <summary>
		/// The assignment goes through the m_user setter, so it also stamps m_lastUpdate.
		/// </summary>
		protected LGMUserPhoto( int id, LGMUser user ) : base( id )
		{
			m_user = user;
		}

		protected LGMUserPhoto( ) //для LGStorage 
		{
			m_storage = LGApplication.app( ).storage( );
		}

		public string m_title
		{
			get
			{
				return _m_title;
			}
			set
			{
				m_lastUpdate	= LGCommon.now();
				_m_title		= value;
			}
		}

		public string m_url
		{
			get
			{
				return _m_url;
			}
			set
			{
				m_lastUpdate	= LGCommon.now();
				_m_url			= value;
			}
		}

		public  LGMUser m_user
		{
			get
			{
				return _m_user;
			}
			set
			{
				m_lastUpdate	= LGCommon.now();
				_m_user			= value;
			}
		}

		public bool skipQuery( )
		{
			long time		= 30 * 1000; // 30 сек. во избежании повторных запросов.
			long current	= LGCommon.now();
			return m_lastUpdate + time >= current && m_user != null && m_url != null && m_title != null;
		}

		public string eventInfoName( )
		{
			return "/user/info/photo_info/" + m_id;
		}

		public static LGMUserPhoto lgPhoto( int id, LGMUser user )
		{
			if (LGApplication.app().storage().userPhotoFind(id) != null)
				return LGApplication.app().storage().userPhotoFind(id);
				
			
			LGMUserPhoto photo = new LGMUserPhoto(id, user);
			user.storage().userPhotoAdd( photo );
			return photo;
		}

		public static LGMUserPhoto lgPhoto( int id )
		{
			if (LGApplication.app().storage().userPhotoFind(id) != null) //запрос в хранилище
				return LGApplication.app().storage().userPhotoFind(id);

			LGMUserPhoto photo = new LGMUserPhoto( );
			photo.m_id = id;
			
			photo.m_storage.userPhotoAdd( photo ); //сохранение в хранилище
			return photo;
		}

		public static LGMUserPhoto photoFromData( LGData photo )
		{
			int				id			= photo.attrInt		( "id" );
			LGMUserPhoto	u			= LGMUserPhoto.lgPhoto( id );

			u.m_title					= LGCommon.urlDecode( photo.attrStr( "title" ) );

			u.m_url						= photo.attrStr		( "file" );
			int				length		= 2;
			// The folder name is the two characters before the first underscore: file ab_c.jpg
			// gives start 0 and folder ab. The file name needs at least two characters before an
			// underscore, or Substring throws.
			int				start		= u.m_url.IndexOf('_') - length;
			u.m_url						= "http://img.photohost.example/userpic/" + u.m_url.Substring (start, length) + "/" + u.m_url;

			u.m_user					= LGMUser.lgUser	( photo.attrInt( "user" ) );

			return u;
		}
	}
}
