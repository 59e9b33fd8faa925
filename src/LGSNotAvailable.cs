/*
 * Shows a placeholder screen with a localized "Not available now" message and a navbar whose only
 * visible button is back, which returns to the previous scene. LGSPhoto's save action navigates
 * here.
 */
using SELSALIO.Common;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Views.UI;

public class LGSNotAvailable : LGNavigatorScene
{
    #region КОМАНДЫ

    /// <summary>
    /// Reacts only to the navbar's back event name and returns to the previous scene.
    /// </summary>
    public override void onEventNavbarBackTouch(object o)
    {
        LGEvent e = (LGEvent)o;
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
        {
            LGApplication.log("LGSNotAvailable Event", e.m_sender.ToString() + e.m_name);
            LGApplication.app().navigator().sceneBack();
        }
    }

    #endregion
    #region СОБЫТИЯ

    protected override void onCreate()
    {
        LGApplication.log("<color=green>Create " + this.GetType().ToString() + "</color>");

        loadNavbar("LGVNavbar");
        var aNavbar = (LGVNavBarLobby)m_navbar;
        aNavbar.caption = localizable("enter.titleNotAvailable", "Not available");
        aNavbar.backButtonVisible = true;
        aNavbar.bankButtonVisible = false;
        aNavbar.headerButtonVisible = false;
        aNavbar.notificationButtonVisible = false;
        aNavbar.optionButtonVisible = false;

        find<UILabel>("Label").text = localizable("enter.notAvailable", "Not available now");

    }

    /// <summary>
    /// The back handler is signed on each enter and dropped in onLeave through eventUnsignAll, so
    /// these two steps must stay paired.
    /// </summary>
    protected override void onEnter()
    {
        LGApplication.log("<color=green>Enter " + this.GetType().ToString() + "</color>");
        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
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

    #endregion
}
