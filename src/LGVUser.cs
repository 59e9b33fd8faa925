/*
 * Shows one user as a row of optional UI parts (avatar, nick, flag, project, rating, relation,
 * status) and keeps them in step with the user model. firstinit looks the parts up, or builds some
 * from placeholder widgets; any of them may be missing, so each use is null-guarded. setUser
 * subscribes to the model's events and hides the parts behind a loading sprite. It then either
 * fills them at once or asks for minimal data and fills them in onUpdate. Calls made before
 * firstinit only record their arguments and a need flag, and onStart replays them.
 */
using UnityEngine;
using LG;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Net;
using SELSALIO.Common.Events;

public class LGVUser : LGVObject
{
	protected bool m_wasInit = false;
	protected LGMUser m_user;

	protected UISprite m_load;
	protected UILabel m_nick;
	protected UISprite m_info;
	protected UIWidget m_touch;
	protected UIWidget m_notify;
	protected LGVAvatar m_avatar;
	protected LGVUserStatus m_status;
	protected LGVUserRating m_rating;
	protected LGVFlag m_flag;
	protected LGVProject m_project;
	protected LGVUserRelation m_relation;

	/// <summary>
	/// Background alpha kept until firstinit finds the avatar; 1 shows the background, 0 hides it.
	/// </summary>
	protected float m_bginit = 1.0f;

	protected LGVUser()
	{

	}

	/// <summary>
	/// With an avatar present the alpha applies at once; otherwise it is stored in m_bginit for
	/// firstinit to apply.
	/// </summary>
	public bool showBG
	{
		set {
			if (m_avatar != null) {
				if (value) {
					m_avatar.setBGAlpha(1.0f);
				} else {
					m_avatar.setBGAlpha(0.0f);
				}
			} else {
				if (value) {
					m_bginit = 1.0f;
				} else {
					m_bginit = 0.0f;
				}
			}
		}
	}

	/// <summary>
	/// When nonzero, fill_view takes stars from rateStar for this game; zero falls back to
	/// levelStar.
	/// </summary>
	public int m_gameId = 0;

	void onInfoTouch()
	{
		this.info();
	}

	public void onTouch()
	{
		this.info();
	}

	/// <summary>
	/// Copies model fields into each present part and ends the loading state; it reads m_user, so
	/// it runs only after setUser has bound a non-null user with minimal data.
	/// </summary>
	protected void fill_view()
	{
		if(m_nick)
		{
			m_nick.text = m_user.m_nick;
		}

		if(m_load)
		{
			m_load.gameObject.SetActive(false);
		}

		if(m_avatar) m_avatar.unHide();
		if(m_flag) m_flag.unHide();
		if(m_project) m_project.unHide();
		if(m_rating) m_rating.unHide();
		if(m_nick) m_nick.gameObject.SetActive(true);
		if(m_info) m_info.gameObject.SetActive(true);
		if(m_touch) m_touch.gameObject.SetActive(true);
		// The notify marker shows only when the user model has m_notify set.
		if(m_notify) m_notify.gameObject.SetActive(m_user.m_notify);
		if(m_relation)
		{
			m_relation.unHide();
			m_relation.setRelation(m_user.m_relation, m_user.m_ignore);
		}

		if(m_status)
		{
			m_status.unHide();
			m_status.setStatus( m_user.m_status );
		}

		if(m_project)
		{
			m_project.setProject( m_user.m_projectAuth );
		}

		if(m_flag)
		{
			m_flag.setFlag( m_user.m_countryGeo );
		}
		
		if (m_gameId != 0) 
		{
			
			int __stars = m_user.rateStar(m_gameId);

			if(m_rating)
			{
				m_rating.setRating( __stars );
			}
		
		} else {

			int __stars = m_user.levelStar();

			if(m_rating)
			{
				m_rating.setRating( __stars );
			}
		
		}
	}

	/// <summary>
	/// Only the relation badge is refreshed, and only when the contact message came from the
	/// displayed user.
	/// </summary>
	protected void onContact(LGEvent e)
	{
		LGContactMessage message = e.m_data as LGContactMessage;
		if( m_user != null && m_relation != null && message.m_sender == m_user )
		{
			m_relation.setRelation( m_user.m_relation, m_user.m_ignore );
		}
	}

	/// <summary>
	/// brut forces a full rebind; without it a call with the same reference or the same m_id is
	/// ignored. Old subscriptions are dropped before m_user changes so no handler keeps firing for
	/// the previous user.
	/// </summary>
	public void setUser(LGMUser user, bool brut = false)
	{
		if(m_user == user && !brut) return;
		if( m_user != null && user != null && m_user.m_id == user.m_id && !brut ) return;
		eventUnsignAll();
		
		m_user = user;
		
		// A null user only clears the avatar image; the other parts keep what they showed.
		if(m_user == null)
		{
			if(m_avatar != null) m_avatar.setImage(null);
			return;
		}

		// Before firstinit the parts are not found yet, so the user is kept and onStart calls back
		// with brut set.
		if(!m_wasInit)
		{
			m_needSetUser = true;
			return;
		}

		eventSign( m_user.eventMinimal , onUpdate );
		// обновлять все время, если мне прислали контакт
		eventSign( LGApplication.app().contact().eventName() , onContact );
		eventSign( m_user.eventAvatarDownloaded , onAvatarDownload );
		
		// Loading state: spinner on, every part hidden, relation and status set to -1, nick blank.
		if(m_load) m_load.gameObject.SetActive(true);
		if(m_avatar) m_avatar.hide();
		if(m_flag) m_flag.hide();
		if(m_project) m_project.hide();
		if(m_rating) m_rating.hide();
		if(m_nick) m_nick.gameObject.SetActive(false);
		if(m_info) m_info.gameObject.SetActive(false);
		if(m_touch) m_touch.gameObject.SetActive(false);
		if(m_notify) m_notify.gameObject.SetActive(false);
		if(m_relation) m_relation.setRelation(-1, false);
		if(m_status) m_status.setStatus( -1);
		if(m_nick) m_nick.text = string.Empty;
		
		// With minimal data already present the view fills now; otherwise the view stays loading
		// and fills in onUpdate when eventMinimal arrives.
		if( m_user.isValid( LGMUser.dataMinimal ) )
		{
			if(m_avatar) m_avatar.showIndicator();
			m_user.avatarDownload();
			fill_view();
		}
		else m_user.queryMinimal();
	}

	void onUpdate(LGEvent e)
	{
		// A positive error hides every part and the spinner too, leaving the row empty rather than
		// stuck loading.
		if(e.m_error > 0)
		{
			if(m_load) m_load.gameObject.SetActive(false);
			if(m_avatar) m_avatar.hide();
			if(m_flag) m_flag.hide();
			if(m_project) m_project.hide();
			if(m_rating) m_rating.hide();

			if(m_nick) m_nick.gameObject.SetActive(false);
			if(m_info) m_info.gameObject.SetActive(false);
			if(m_touch) m_touch.gameObject.SetActive(false);
			if(m_notify) m_notify.gameObject.SetActive(false);
			if(m_relation) m_relation.setRelation(-1, false);
			if(m_status) m_status.setStatus( -1);
			return;
		}
		eventSign( m_user.eventAvatarDownloaded , onAvatarDownload );
		if(m_avatar) m_avatar.showIndicator();
		m_user.avatarDownload();

		fill_view();
	}

	/// <summary>
	/// Hides every part without touching m_user or subscriptions; before firstinit it is deferred
	/// through m_needReset.
	/// </summary>
	public void reset()
	{
		if(!m_wasInit)
		{
			m_needReset = true;
			return;
		}

		if(m_load) m_load.gameObject.SetActive(false);
		if(m_avatar) m_avatar.hide();
		if(m_flag) m_flag.hide();
		if(m_project) m_project.hide();
		if(m_rating) m_rating.hide();
		if(m_nick) m_nick.gameObject.SetActive(false);
		if(m_info) m_info.gameObject.SetActive(false);
		if(m_touch) m_touch.gameObject.SetActive(false);
		if(m_notify) m_notify.gameObject.SetActive(false);
		if(m_relation) m_relation.hide();
		if(m_status) m_status.hide();
	}


	void onAvatarDownload(LGEvent e)
	{
		if(m_avatar == null)
		{
			return;
		}

		m_avatar.setImage( m_user.m_avatarImage.image() );
	}

	void info()
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw( "LGSUserInfo" , m_user );
	}

	/// <summary>
	/// Runs once; later calls return at once. For avatar, flag and project an existing component is
	/// preferred, else a child widget named Avatar, Flag or Project is used as parent to build one.
	/// </summary>
	public void firstinit()
	{
		if(m_wasInit)
			return;
		m_wasInit = true;
		
		m_avatar = this.find<LGVAvatar>();
		if( m_avatar == null )
		{
			UIWidget widg = this.find<UIWidget>("Avatar");
			if(widg) m_avatar = LGVAvatar.avatar(widg);
		}

		if(m_avatar != null)
			m_avatar.setBGAlpha(m_bginit);
		
		m_load = this.find<UISprite>("Load");
		m_flag = this.find<LGVFlag>();
		if( m_flag == null )
		{
			UIWidget widg = this.find<UIWidget>("Flag");
			if(widg) m_flag = LGVFlag.flag(widg);
		}
		m_project = this.find<LGVProject>();
		if( m_project == null )
		{
			UIWidget widg = this.find<UIWidget>("Project");
			if(widg) m_project = LGVProject.project(widg);
		}

		// Relation is sought as a component named Relation, then built into a RelationRamka
		// widget, then into a RelationImg widget; the first found wins.
		m_relation = this.find<LGVUserRelation>("Relation");
		if( m_relation == null )
		{
			UIWidget widg = this.find<UIWidget>("RelationRamka");
			if(widg) m_relation = LGVUserRelation.RelationRamka(widg);
		}

		if( m_relation == null )
		{
			UIWidget widg = this.find<UIWidget>("RelationImg");
			if(widg) m_relation = LGVUserRelation.RelationImg(widg);
		}
		
		m_nick = this.find<UILabel>("Nick");
		m_info = this.find<UISprite>("Info");
		m_touch = this.find<UIWidget>("Touch");
		m_notify = this.find<UIWidget>("Notify");

		m_rating = this.find<LGVUserRating>("Rating");
		m_status = this.find<LGVUserStatus>("Status");

		// Needs a UIWidget on this same GameObject; its depth goes to setSubviewHeight.
		setSubviewHeight(this.GetComponent<UIWidget>().depth);
	}
	
#region Experemental

	public delegate void OnUserButtonTouchDelegate(LGMUser user);
	public OnUserButtonTouchDelegate onUserAvatarButtonTouch;

	public delegate void OnUserButtonShortPressDelegate(LGMUser user);
	public OnUserButtonShortPressDelegate onUserButtonShortPressDelegate;
	
	public delegate void OnUserButtonLongPressDelegate(LGMUser user);
	public OnUserButtonLongPressDelegate onUserButtonLongPressDelegate;

	protected string m_NormalSpriteName;
	protected string m_hoverSpriteName;
	protected string m_pressedSpriteName;
	protected string m_disabledSpriteName;
	protected bool m_turnOnButton = false;
	protected LGVAvatar.OnButtonTouchDelegate m_avatarButtonDelegate;
	
	protected bool m_needReset = false;
	protected bool m_needSetUser = false;
	protected bool m_needSetAvatarButtonSprite = false;
	protected bool m_needTurnOnButton = false;
	protected bool m_needSetAvatarButtonDelegate = false;

	public void setAvatarButtonSprites(string NormalSpriteName, string hoverSpriteName, string pressedSpriteName, string disabledSpriteName)
	{
		m_NormalSpriteName = NormalSpriteName;
		m_hoverSpriteName = hoverSpriteName;
		m_pressedSpriteName = pressedSpriteName;
		m_disabledSpriteName = disabledSpriteName;
		
		if(!m_wasInit)
		{
			m_needSetAvatarButtonSprite = true;
			return;
		}
		
		if( m_avatar )
			m_avatar.setButtonSprites(NormalSpriteName, hoverSpriteName, pressedSpriteName, disabledSpriteName);
	}

	protected void m_onUserButtonShortPress()
	{
		if(onUserButtonShortPressDelegate != null)
			onUserButtonShortPressDelegate( m_user );
	}

	protected void m_onAvatarButtonTouch()
	{
		if(onUserAvatarButtonTouch != null)
			onUserAvatarButtonTouch( m_user );
	}

	public void setUserButtonShortPressDelegate( OnUserButtonShortPressDelegate userButtonShortPressDelegate )
	{
		onUserButtonShortPressDelegate = userButtonShortPressDelegate;
	}

	public void setUserButtonLongPressDelegate( OnUserButtonLongPressDelegate userButtonLongPressDelegate )
	{
		onUserButtonLongPressDelegate = userButtonLongPressDelegate;
	}
	
	public void setAvatarButtonDelegateUser( OnUserButtonTouchDelegate UserAvatarButtonTouch )
	{
		onUserAvatarButtonTouch = UserAvatarButtonTouch;
		// The forwarder is stored as m_avatarButtonDelegate so a deferred replay through
		// setAvatarButtonDelegate still routes touches to onUserAvatarButtonTouch with m_user.
		m_avatarButtonDelegate = m_onAvatarButtonTouch;
		
		if(!m_wasInit)
		{
			m_needSetAvatarButtonDelegate = true;
			return;
		}
		
		if( m_avatar )
			m_avatar.onAvatarButtonTouch = m_onAvatarButtonTouch;
	}

	public void setAvatarButtonDelegate(LGVAvatar.OnButtonTouchDelegate AvatarButtonDelegate)
	{
		m_avatarButtonDelegate = AvatarButtonDelegate;
		
		if(!m_wasInit)
		{
			m_needSetAvatarButtonDelegate = true;
			return;
		}
		
		if( m_avatar )
			m_avatar.onAvatarButtonTouch = AvatarButtonDelegate;
	}

	public void shortPress()
	{
		if(onUserButtonShortPressDelegate != null)
			onUserButtonShortPressDelegate (m_user);
	}

	public void longPress()
	{
		if(onUserButtonLongPressDelegate != null)
			onUserButtonLongPressDelegate (m_user);
	}
	
	/// <summary>
	/// The avatar is unhidden before its button is toggled, so it shows even if setUser had hidden
	/// it.
	/// </summary>
	public void turnOnButton(bool on)
	{
		m_turnOnButton = on;
		
		if(!m_wasInit)
		{
			m_needTurnOnButton = true;
			return;
		}
		
		if( m_avatar )
		{
			m_avatar.unHide();
			m_avatar.showButton(on);
		}
	}

	/// <summary>
	/// Replays deferred calls in a fixed order: setUser takes precedence over reset, and button
	/// sprites, button state and delegate come after the user so they land on the found avatar.
	/// </summary>
	public override void onStart()
	{
		firstinit();
		
		if(m_relation) m_relation.setRelation(-1, false);
		if(m_status) m_status.setStatus( -1);
		
		if(m_needSetUser)
		{
			// brut is needed because m_user already equals the argument and would otherwise return
			// at once.
			setUser(m_user, true);
		} else if(m_needReset)
		{
			reset();
		}
		
		if(m_needSetAvatarButtonSprite)
		{
			setAvatarButtonSprites( m_NormalSpriteName , m_hoverSpriteName , m_pressedSpriteName , m_disabledSpriteName );
		}
		
		if(m_needTurnOnButton)
		{
			turnOnButton( m_turnOnButton );		
		}
		
		if(m_needSetAvatarButtonDelegate)
		{
			setAvatarButtonDelegate( m_avatarButtonDelegate );
		}
	}
#endregion
}
