/*
 * Binds a per-seat user widget (LGVUser) to a game-user model and keeps it refreshed. create must
 * run first, since it fetches the widget from the window and reset dereferences it. After that,
 * setModel swaps models: it detaches the old one, links the new one back to this view and
 * subscribes onUpdate to the user's stat and update events. Each such event hides the widget
 * background and makes the place's game re-add and reorder this user. destroy drops every event
 * subscription and schedule and clears both links.
 */
using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Graphic;
using SELSALIO.Common.Audio;
using SELSALIO.Game.Common.Data;

namespace SELSALIO.Game.Common.Place
{
    //=========================================================================
    public class LGVGameUser : LGVGameObject
    {
        // -------------------------------------------
        public LGMGameUser m_model;
        public LGVGamePlace m_place;

        // -------------------------------------------
        public LGVUser m_user;

        // -------------------------------------------
        // Public
        // -------------------------------------------
        //--------------------------------------------
        public LGVGameUser()
        {
        }

        //--------------------------------------------
        public void setModel(LGMGameUser model)
        {
            // Rebinding the same model is a no-op, which avoids needless unsubscribe and
            // resubscribe work.
            if (m_model == model)
                return;

            reset();

            LGMGameUser old = m_model;
            m_model = model;
            if (old != null)
            {
                // The old model's user is cleared from the widget, and every subscription and
                // schedule owned by this view is removed before the old model is unlinked from its
                // view.
                m_user.setUser(null, true);
                LGApplication.app().manager().eventUnsignAll(this);
                LGApplication.app().manager().eventUnscheduleAll(this);
                old.setView(null);
            }

            if (m_model == null)
            {
                // Binding null leaves the view detached with no event subscriptions.
                LGApplication.app().manager().eventUnsignAll(this);
                LGApplication.app().manager().eventUnscheduleAll(this);
                return;
            }

            m_model.setView(this);
            // Both the stat and the update event of the model's user go to the same handler, so
            // either change triggers a reorder.
            LGApplication.app().manager().eventSign(this, m_model.m_user.eventStat, onUpdate);
            LGApplication.app().manager().eventSign(this, m_model.m_user.eventUpdate, onUpdate);

            if (m_user != null)
            {
                m_user.setUser(m_model.m_user, false);
                m_user.showBG = false;
                m_user.setAvatarButtonSprites("noimg", "noimg", "noimg", "noimg");

                m_user.turnOnButton(true);
                // Tapping the avatar opens the user info scene through onUserInfo.
                m_user.setAvatarButtonDelegateUser(onUserInfo);
            }
        }

        //--------------------------------------------
        void onUserInfo(LGMUser user)
        {
            // The tapped user argument is ignored, and the scene always receives the bound model's
            // user.
            LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserInfo", m_model.m_user);
        }

        //--------------------------------------------
        public void create(LGVGamePlace place, GameObject window)
        {
            m_place = place;

            m_user = window.GetComponent<LGVUser>();

            // The widget is initialised once here, before the first reset touches it.
            m_user.firstinit();

            reset();

            onCreate();
        }

        //--------------------------------------------
        public void onCreate()
        {
        }

        //--------------------------------------------
        public void destroy()
        {
            reset();

            onDestroy();

            // Subscriptions and schedules are dropped before the model is unlinked, so no handler
            // can fire against a half-torn-down view.
            LGApplication.app().manager().eventUnsignAll(this);
            LGApplication.app().manager().eventUnscheduleAll(this);

            if (m_model != null)
            {
                m_model.setView(null);
            }
            m_model = null;
            m_place = null;
        }

        //--------------------------------------------
        public void onDestroy()
        {
        }

        //--------------------------------------------
        public void reset()
        {
            m_user.reset();
        }

        //--------------------------------------------
        public void onUpdate(LGEvent e)
        {
            m_user.showBG = false;
            // Marks the game for reordering and hands it the model again, so the seat list
            // reflects the changed user data.
            m_place.m_game.setNeedReorder();
            m_place.m_game.onAdd(m_model);
        }
    }
}
