/*
 * Fades a splash widget out and then loads the LGSEnter scene once two flags both hold: session
 * config is ready (sca) and game-center auth is done or not running (gca). Each flag's handler
 * checks the other, so whichever flag is set second unsubscribes all events and calls nextwindow.
 * The game-center check starts only once the fade is nearly done.
 */
using UnityEngine;
using SELSALIO.Common.Navigator;
using SELSALIO.Common;
using SELSALIO.Common.LGV3D;
using SELSALIO.Common.UI;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Session;

public class LGSAppLoad : LGNavigatorScene
{
	protected UIWidget					m_splasher;
	protected UISprite					m_logo;
	protected bool						gca = false;
	protected bool						sca = false;
	protected bool						m_sceneNotFinished;
	public LGSAppLoad()
	{}

/// <summary>
/// Loads LGSEnter with no transition, and only while the navigator's canDoBack holds.
/// </summary>
public void nextwindow()
	{
		if( m_navigator.canDoBack())
			LGApplication.app().navigator().sceneLoadWithoutAnim( "LGSEnter" );
	}

	protected override void onCreate( )
	{
		if (LGApplication.app().session().isConfig())
			sca = true;

		LGApplication.log( "<color=green>Create " + this.GetType().ToString( ) + "</color>");
		m_splasher = find<UIWidget>( "Splash" );
		m_splasher.width = LGApplication.app().width();
		m_logo =find<LGVObject>("Content").find<UISprite>( "Sprite");
		
		eventSign( LGSession.eventConfig, onSessionConfig);
	}

	protected void onGameCenterAuth(LGEvent e)
	{
		gca = true;
		if (sca)
		{
			eventUnsignAll();
			nextwindow();
		}
	}
	protected void onSessionConfig(LGEvent e) //выполняется при успешном запрссе config с SessionBegin-а
	{
		sca = true;
		if (gca)
		{
			eventUnsignAll();
			nextwindow();
		}
	}

	protected override void onEnter( )
	{
		m_sceneNotFinished = true;
	}

	protected override void onLeave()
	{
		LGApplication.log("<color=green>Leave " + this.GetType().ToString() + "</color>");

		LGApplication.app().manager().eventUnsignAll(this);
	}

	protected override void onDestroy()
	{
		LGApplication.log("<color=green>Destroy " + this.GetType().ToString() + "</color>");
	}

	public override void onUpdate( )
	{
		base.onUpdate();
		UIWidget			w			= m_splasher;

		if( !w )
			return;

		
		// Lerp toward zero with a factor capped at 0.08 per frame. At the cap, alpha 1.0 becomes
		// 0.92 after one frame and drops below 0.02 after 47 frames; shorter frames fade less per
		// frame.
		w.alpha = Mathf.Lerp(  w.alpha, 0.0f, Mathf.Min( Time.deltaTime, 0.016f ) * 5 );

		// m_sceneNotFinished is set by onEnter, so this block runs once per entry while the fade
		// keeps updating.
		if (w.alpha < 0.02 && m_sceneNotFinished) // Дожидается Геймцентра
		{
			m_sceneNotFinished = false;
			LGApplication.log( "<color=green>Enter " + this.GetType().ToString() + "</color>");

			if (LGApplication.app().gameCenter().isAuthProcessing())
			{
				LGApplication.log("<color=#560056> LGSAppLoad GameCenter processing </color>");
				eventSign(LGGameCenter.eventGameCenterAuth, onGameCenterAuth);
			}
			else
			{
				LGApplication.log("<color=#560056> LGSAppLoad GameCenter NO processing </color>");
				gca = true;
				if (sca)
				{
					eventUnsignAll();
					nextwindow();
				}
			}
		}
	}

}
