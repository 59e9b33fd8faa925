/*
 * Drives a social sign-in screen with three entry buttons that stay disabled until the Agree
 * toggle is checked. Enter1 and Enter3 start a provider authorization, and its reply triggers a
 * session secret request tagged "vk" or "fb" with the provider token and id. That secret is passed
 * to a social login, and the session open reply hides the wait modal. Enter2 logs in directly with
 * the game center vendor and id and joins the same open step. Each reply handler unsigns itself on
 * arrival, and a false return or a positive m_error leads to the LGSError scene.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Session;
using SELSALIO.Views.UI;
using UnityEngine;

public class LGSLogonSocial : LGNavigatorScene
{

    #region КОМАНДЫ

    public LGSLogonSocial() : base()
    {
    }

    /// <summary>
    /// Goes back only while the navigator reports that going back is allowed.
    /// </summary>
    public void prevwindow()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.app().navigator().sceneBack();
        }
    }

    /// <summary>
    /// Mirrors the toggle onto all three entry buttons: checking Agree enables Enter1, Enter2 and
    /// Enter3 together, and unchecking disables all three. Nothing changes while canDoBack() is
    /// false.
    /// </summary>
    public void onAgreeChange()
    {
        if (m_navigator.canDoBack())
        {
            var aVAgree = find<LGVToggle>("Agree");
            if (aVAgree.check)
            {
                find<UIButton>("Enter1").isEnabled = true;
                find<UIButton>("Enter2").isEnabled = true;
                find<UIButton>("Enter3").isEnabled = true;
            }
            else
            {
                find<UIButton>("Enter1").isEnabled = false;
                find<UIButton>("Enter2").isEnabled = false;
                find<UIButton>("Enter3").isEnabled = false;
            }
            LGApplication.log("LGSLogonSocial", "onAgreeChange");
        }
    }

    public void onRulesTouch()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.log("LGSLogonSocial", "onRulesTouch");
            m_navigator.sceneLoadWithAnimForw("LGSRules");
        }
    }

    /// <summary>
    /// Handles the secret reply. A positive m_error aborts to LGSError; otherwise m_data is read as
    /// the secret string and used for the social login.
    /// </summary>
    private void onSessionSecret(LGEvent e)
    {
        logMsg("<size=20><color=red>EVENT onSessionSecret</color></size>");
        eventUnsign(LGSession.eventSecret, onSessionSecret);
        if (e.m_error > 0)
        {
            LGApplication.app().modalmanager().modalWaitHide(true);
            m_navigator.sceneLoadWithAnimForw("LGSError");
        }
        else
        {
            var aValue = e.m_data as string;

            // Signed before loginSocial is called, so the open reply reaches onSessionOpen even if
            // it is raised before loginSocial returns.
            eventSign(LGSession.eventOpen, onSessionOpen);
            // A false return is treated as an immediate failure: the wait modal is hidden and the
            // error scene is shown.
            if (!LGApplication.app().session().loginSocial(aValue))
            {
                LGApplication.app().modalmanager().modalWaitHide(false);
                m_navigator.sceneLoadWithAnimForw("LGSError");
            }
        }
    }

    /// <summary>
    /// Ends every login path. The wait modal is hidden in all cases and only a positive m_error
    /// navigates away; on success this scene does nothing further.
    /// </summary>
    private void onSessionOpen(LGEvent e)
    {
        // e.m_data must not be null here, since ToString() is called on it.
        logMsg("<size=20><color=red>EVENT onSessionOpen " + e.m_data.ToString() + "</color></size>");
        eventUnsign(LGSession.eventOpen, onSessionOpen);
        LGApplication.app().modalmanager().modalWaitHide(true);
        if (e.m_error > 0)
        {
            m_navigator.sceneLoadWithAnimForw("LGSError");
        }
    }
    

    #endregion

    #region КОМАНДЫ vkontakte

    /// <summary>
    /// Starts VK authorization; onAuthVK is signed before the request so its reply is caught.
    /// </summary>
    public void onEnter1Touch()
    {
        eventSign(LGSocial.LG_EVENT_SOCIAL_AUTH_VK, onAuthVK);
        LGApplication.app().social().authVK();
    }

    /// <summary>
    /// Requests a session secret for the "vk" provider with the token and id held by the social
    /// module, showing the wait modal meanwhile. The request is skipped when canDoBack() is false.
    /// </summary>
    private void onAuthVK(LGEvent e)
    {
        logMsg("<size=20><color=red>EVENT onAuthVK " + e.m_data.ToString() + "</color></size>");
        eventUnsign(LGSocial.LG_EVENT_SOCIAL_AUTH_VK, onAuthVK);
        if (m_navigator.canDoBack())
        {
            eventSign(LGSession.eventSecret, onSessionSecret);
            LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
            if (!LGApplication.app().session().secretKey("vk", LGApplication.app().social().tokenVK(), LGApplication.app().social().idVK()))
            {
                LGApplication.app().modalmanager().modalWaitHide(false);
                m_navigator.sceneLoadWithAnimForw("LGSError");
            }
        }
    }

    

    #endregion
    #region КОМАНДЫ facebook

    /// <summary>
    /// Starts Facebook authorization the same way as the VK path; when the game center is not yet
    /// initialized, its m_skip flag is set as well.
    /// </summary>
    public void onEnter3Touch()
    {
        eventSign(LGSocial.LG_EVENT_SOCIAL_AUTH_FB, onAuthFB);
        LGApplication.app().social().authFB();
        if (!LGApplication.app().gameCenter().isInit()) LGApplication.app().gameCenter().m_skip = true;
    }

    /// <summary>
    /// Unlike onAuthVK, there is no canDoBack() check here: the "fb" secret request is issued
    /// whenever the auth reply comes.
    /// </summary>
    private void onAuthFB(LGEvent e)
    {
        logMsg("<size=20><color=red>EVENT onAuthFB " + e.m_data.ToString() + "</color></size>");
        eventUnsign(LGSocial.LG_EVENT_SOCIAL_AUTH_FB, onAuthFB);
        eventSign(LGSession.eventSecret, onSessionSecret);
        LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
        if (!LGApplication.app().session().secretKey("fb", LGApplication.app().social().tokenFB(), LGApplication.app().social().idFB()))
        {
            LGApplication.app().modalmanager().modalWaitHide(false);
            m_navigator.sceneLoadWithAnimForw("LGSError");
        }
    }

    #endregion

    #region КОМАНДЫ enter

    /// <summary>
    /// Logs in through the game center with the application's vendor and gcId. This skips the
    /// secret step and waits directly for the open event.
    /// </summary>
    public void onEnter2Touch()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.log("LGSLogonSocial", "onEnterTouch");

            eventSign(LGSession.eventOpen, onSessionOpen);
            LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
            if (!LGApplication.app().session().loginGamecenter(LGApplication.app().vendor(), LGApplication.app().gcId()))
            {
                LGApplication.app().modalmanager().modalWaitHide(false);
                m_navigator.sceneLoadWithAnimForw("LGSError");
            }
        }
    }

    public void onInfoTouch()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.log("LGSLogonGame", "onInfoTouch");
            m_navigator.sceneLoadWithAnimForw("LGSHelp");
        }
    }

    /// <summary>
    /// A double press of the hardware back button quits the application instead of going back.
    /// </summary>
    public override void onDoubleHardBackButtonPress()
    {
        Application.Quit();
    }

    /// <summary>
    /// Navbar events arrive as object; only the navbar's own back event name triggers sceneBack.
    /// </summary>
    public override void onEventNavbarBackTouch(object o)
    {
        LGEvent e = (LGEvent)o;
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
        {
            LGApplication.log("LGSBank Event", e.m_sender.ToString() + e.m_name);
            LGApplication.app().navigator().sceneBack();
        }
    }

    #endregion

    #region СОБЫТИЯ

    /// <summary>
    /// Shows only the back button on the navbar, starts with Agree unchecked and every entry button
    /// disabled, and fills the labels with localized text with English fallbacks.
    /// </summary>
    protected override void onCreate()
    {
        LGApplication.log("<color=green>Create " + this.GetType().ToString() + "</color>");

        loadNavbar("LGVNavbar");
        var aNavbar = (LGVNavBarLobby)m_navbar;
        aNavbar.caption = localizable("enter.titleLogonSocial", "Logon via ...");
        aNavbar.backButtonVisible = true;
        aNavbar.bankButtonVisible = false;
        aNavbar.headerButtonVisible = false;
        aNavbar.notificationButtonVisible = false;
        aNavbar.optionButtonVisible = false;

        // Starting unchecked keeps the buttons in step with onAgreeChange, which sets them from
        // the toggle.
        find<LGVToggle>("Agree").check = false;
        find<UIButton>("Enter1").isEnabled = false;
        find<UIButton>("Enter2").isEnabled = false;
        find<UIButton>("Enter3").isEnabled = false;

        find<LGVObject>("About").find<UILabel>("label").text = localizable("enter.login_game_about", "Use this way to enter every our app on all your devices.");
        find<LGVObject>("Agree").find<UILabel>("label").text = localizable("enter.register_agree", "I agree with the terms");
        find<LGVObject>("Rules").find<UILabel>("label").text = localizable("enter.register_rules", "Read rules");
        find<LGVObject>("Enter").find<UILabel>("label").text = localizable("enter.register_enter", "Enter");
        find<LGVObject>("Info").find<UILabel>("label").text = localizable("enter.information", "Information");
        
    }

    

    /// <summary>
    /// Signed on every enter because onLeave drops the scene's subscriptions.
    /// </summary>
    protected override void onEnter()
    {
        LGApplication.log("<color=green>Enter " + this.GetType().ToString() + "</color>");
        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
    }

    protected override void onLeave()
    {
        LGApplication.log("<color=green>Leave " + this.GetType().ToString() + "</color>");
        // Releases what was signed for this scene, including a still-pending auth or session
        // handler, so a late reply is not handled by a scene that has been left.
        LGApplication.app().manager().eventUnsignAll(this);
    }

    protected override void onDestroy()
    {
        LGApplication.log("<color=green>Destroy " + this.GetType().ToString() + "</color>");
    }

    #endregion
}
