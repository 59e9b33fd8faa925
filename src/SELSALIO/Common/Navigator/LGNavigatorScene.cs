/*
 * Base for a screen managed by LGNavigator. The navigator calls the internal do methods, which
 * pass on to protected virtual hooks that subclasses override. The navigator calls doCreate, then
 * doEnter, then doAfterEnter when the slide ends, and doLeave and, when the scene is dropped,
 * doDestroy on the way out. The class also loads navbar and toolbar prefabs as children and offers
 * default touch handlers that open scenes by prefab name.
 */
using UnityEngine;

namespace SELSALIO.Common.Navigator
{
    public class LGNavigatorScene : LGVObject
    {
        protected LGNavigator m_navigator;
        public LGVObject m_navbar;
        protected LGVObject m_toolbar;
        public UIWidget m_body;
        protected object m_context;
        protected float m_transtox;
        protected LGVBackground m_BG;
        /// <summary>
        /// True until the first doAfterEnter finishes.
        /// </summary>
        protected bool m_needEnter;

        public LGNavigatorScene() : base()
        {
            m_needEnter = true;
        }

        internal void doCreate(LGNavigator navigator, object context)
        {
            m_navigator = navigator;
            m_context = context;
            // The content and background are looked up before onCreate, so overrides can use them.
            m_body = find<UIWidget>("Content");
            m_BG = find<LGVBackground>("Background");
            onCreate();
        }

        internal void doEnter() { onEnter(); }
        /// <summary>
        /// afterEnter still sees m_needEnter true on the first entry.
        /// </summary>
        internal void doAfterEnter() { afterEnter(); m_needEnter = false; }
        internal void doLeave() { onLeave(); }
        internal void doDestroy() { onDestroy(); }
        internal void doSleepTry() { onSleepTry(); }
        internal void doWakeTry() { onWakeTry(); }
        internal void doWake() { onWake(); }

        internal void doMove(float from, float to, float t)
        {
            // m_transtox keeps the slide's target x.
            m_transtox = to;
            Vector3 v = transform.localPosition;
            // Example: moving from 1080 to 0 at t 0.25 puts x at 810.
            v.x = Mathf.Lerp(from, to, t);
            transform.localPosition = v;
            onChangePosition(t);
        }

        protected virtual void onEnter() {}
        protected virtual void afterEnter() {}
        protected virtual void onLeave() {}
        protected virtual void onSleepTry() {}
        protected virtual void onWakeTry() {}
        protected virtual void onWake() {}
        public virtual void onChangePosition(float t) {}

        public virtual void onHardBackButtonPress()
        {
            // More than two scenes are needed, so a hard back never pops below the second scene,
            // and presses during a slide are ignored.
            if (m_navigator.canDoBack() && m_navigator.sceneCount() > 2)
                m_navigator.sceneBack();
        }

        public virtual void onDoubleHardBackButtonPress() {}

        protected GameObject loadBar(string prefab, string name)
        {
            GameObject bar = NGUITools.AddChild(gameObject, Resources.Load(LGApplication.getPathToPrefab(prefab)) as GameObject);
            bar.name = name;
            return bar;
        }

        public void loadNavbar(string prefab) { loadNavbar(prefab, true); }
        public void loadNavbar(string prefab, bool b)
        {
            // Whatever the prefab, the stored component is the LGVNavBarLobby on the new child
            // named "Navbar".
            m_navbar = loadBar(prefab, "Navbar").GetComponent<LGVNavBarLobby>();
        }

        public void loadToolbar(string prefab) { loadToolbar(prefab, false); }
        public void loadToolbar(string prefab, bool b)
        {
            m_toolbar = loadBar(prefab, "Toolbar").GetComponent<LGVToolBarLobby>();
        }

        protected void openScene(string scene)
        {
            // Touches during a slide open nothing.
            if (m_navigator.canDoBack())
                m_navigator.sceneLoadWithAnimForw(scene);
        }

        /// <summary>
        /// There is no canDoBack check here, but sceneBack reaches popTo, which finishes a running
        /// slide first.
        /// </summary>
        public virtual void onEventNavbarBackTouch(object o) { m_navigator.sceneBack(); }
        public virtual void onEventNavbarBankTouch(object o) { openScene("LGSBank"); }
        public virtual void onEventNavbarHeaderTouch(object o) {}
        public virtual void onEventNavbarOptionsTouch(object o) {}
        public virtual void onEventNavbarNotificationAwardTouch(object o) { openScene("LGSProfile"); }
        public virtual void onEventNavbarNotificationGiftTouch(object o) { openScene("LGSProfile"); }
        public virtual void onEventNavbarNotificationMailTouch(object o) { openScene("LGSContacts"); }
        public virtual void onEventProfileTouch(object o) { openScene("LGSProfile"); }
        public virtual void onEventBankTouch(object o) { openScene("LGSBank"); }
        public virtual void onEventHelpTouch(object o) { openScene("LGSHelp"); }
    }
}
