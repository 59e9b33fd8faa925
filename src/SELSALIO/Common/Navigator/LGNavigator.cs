/*
 * Keeps a stack of scene prefabs under the UI root's "Common" object and moves between them with a
 * horizontal slide. open pushes a scene, first popping any scenes above a kept index, and popTo
 * pops back to an index. Both finish any running slide first, call the leave and enter hooks, and
 * start transition; onUpdate then advances the slide each frame until animTime has passed, and
 * animEnd hides or destroys the old scene. onUpdate also loads "LGSAppLoad" on its first call,
 * routes Escape to the top scene as a single or double back press, and ticks the top scene.
 * Session sleep and wake events go to the top scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Session;

namespace SELSALIO.Common.Navigator
{
    public class LGNavigator : LGObjectUpdate
    {
        /// <summary>
        /// The slide length in seconds.
        /// </summary>
        public static float animTime = 0.3f;
        /// <summary>
        /// A second Escape within this many seconds on the same scene counts as a double press.
        /// </summary>
        public static float doubleBackTime = 0.5f;

        /// <summary>
        /// True while no slide is running; canDoBack reports it.
        /// </summary>
        public bool noAnimPlaying;

        protected List<LGNavigatorScene> m_scenes;
        protected bool m_started;

        protected LGNavigatorScene m_animFrom;
        protected LGNavigatorScene m_animTo;
        protected float m_animDir;
        protected float m_animStart;
        protected bool m_animDrop;

        protected LGNavigatorScene m_backScene;
        protected float m_backTime;

        public LGNavigator() : base()
        {
            m_uniqueName = "navigator";
            m_scenes = new List<LGNavigatorScene>();
            m_started = false;
            noAnimPlaying = true;
        }

        protected override bool onCreate()
        {
            eventSign(LGSession.eventSleepTry, onSessionSleepTry);
            eventSign(LGSession.eventWakeTry, onSessionWakeTry);
            eventSign(LGSession.eventWake, onSessionWake);
            start(0);
            return true;
        }

        protected override void onDestroy()
        {
            eventUnsignAll();
        }

        public bool canDoBack()
        {
            return noAnimPlaying;
        }

        public int sceneCount()
        {
            return m_scenes.Count;
        }

        public LGNavigatorScene sceneAt(int i)
        {
            // An out-of-range index gives null, so top() is null while the stack is empty.
            return i >= 0 && i < m_scenes.Count ? m_scenes[i] : null;
        }

        protected LGNavigatorScene top()
        {
            return sceneAt(m_scenes.Count - 1);
        }

        public void sceneLoadWithAnimForw(string scene)
        {
            // A keep of Count - 1 means nothing is popped before the push.
            open(scene, null, true, m_scenes.Count - 1);
        }

        public void sceneLoadWithAnimForw(string scene, object context)
        {
            open(scene, context, true, m_scenes.Count - 1);
        }

        public void sceneLoadWithoutAnim(string scene)
        {
            open(scene, null, false, m_scenes.Count - 1);
        }

        public void scenePopToAndPush(string[] scenes, string scene)
        {
            scenePopToAndPush(scenes, scene, null);
        }

        public void scenePopToAndPush(string[] scenes, string scene, object context)
        {
            int i = indexOf(scenes);
            // Example: with the stack [LGSAppLoad, LGSLobby, LGSRoom] and scenes {"LGSLobby"}, i
            // is 1, so LGSRoom is dropped and the new scene goes above the lobby. With no match
            // the scene is pushed on top.
            open(scene, context, true, i < 0 ? m_scenes.Count - 1 : i);
        }

        public void sceneBack()
        {
            // On a stack of one scene the index is -1, and popTo does nothing.
            popTo(m_scenes.Count - 2);
        }

        public void scenePopTo(string[] scenes)
        {
            // When no name matches, indexOf gives -1 and popTo does nothing.
            popTo(indexOf(scenes));
        }

        // After log-on: "" or "/handle" opens the lobby, "/handle/room" its room, "/handle/room/table" the table.
        public void location(string path)
        {
            // Example: "/h/3/17" splits into ["", "h", "3", "17"], so the lobby, room "h.3" and
            // table 17 are all opened. "/h" has 2 parts and opens only the lobby. Each open
            // finishes the previous slide, so only the last push is seen sliding.
            string[] p = (path ?? string.Empty).Split('/');
            sceneLoadWithAnimForw("LGSLobby");
            if (p.Length > 2)
                sceneLoadWithAnimForw("LGSRoom", new LGMRoom(p[1] + "." + p[2]));
            if (p.Length > 3)
            {
                LGMTable table = new LGMTable(p[1]);
                table.m_handle = p[1];
                table.m_room = LGCommon.stringToInt(p[2]);
                table.m_id = LGCommon.stringToInt(p[3]);
                sceneLoadWithAnimForw("LGSGame", table);
            }
        }

        protected int indexOf(string[] scenes)
        {
            // The search runs from the top, so the nearest match wins. It compares GameObject
            // names, which open sets to the prefab name.
            for (int i = m_scenes.Count - 1; i >= 0; i--)
                if (Array.IndexOf(scenes, m_scenes[i].name) >= 0)
                    return i;
            return -1;
        }

        // Pushes scene; the scenes above index keep are popped first.
        protected void open(string name, object context, bool anim, int keep)
        {
            // Finishing a running slide first hides or destroys its outgoing scene before the
            // stack changes.
            animEnd();
            GameObject common = LGApplication.root().ui().transform.Find("Common").gameObject;
            GameObject obj = NGUITools.AddChild(common, Resources.Load(LGApplication.getPathToPrefab(name)) as GameObject);
            obj.name = name;
            LGNavigatorScene scene = obj.GetComponent<LGNavigatorScene>();
            LGNavigatorScene old = top();
            // drop is true when scenes sit above keep. Example: with 4 scenes and keep 1, the
            // scenes at 2 and 3 are popped.
            bool drop = keep < m_scenes.Count - 1;
            if (!drop)
                m_scenes.Add(scene);
            if (old != null)
                old.doLeave();
            // remove(old) keeps the old top alive for the slide, while any other popped scene is
            // destroyed at once.
            while (drop && m_scenes.Count > keep + 1)
                remove(old);
            if (drop)
                m_scenes.Add(scene);
            logMsg("open " + name);
            scene.doCreate(this, context);
            // When doCreate itself opened another scene, this one is no longer on top. The old
            // scene is then hidden, or destroyed when drop, with no slide, and this scene is not
            // entered.
            if (scene != top())
            {
                hide(old, drop);
                return;
            }
            scene.doEnter();
            // There is no slide for the first scene or when anim is false.
            transition(old, scene, 1, drop, anim && old != null);
        }

        protected void popTo(int index)
        {
            animEnd();
            // An index at or above the current top leaves nothing to pop.
            if (index < 0 || index >= m_scenes.Count - 1)
                return;
            LGNavigatorScene old = top();
            old.doLeave();
            while (m_scenes.Count > index + 1)
                remove(old);
            logMsg("back to " + top().name);
            top().doEnter();
            // Going back always slides with dir -1 and destroys the old top when the slide ends.
            transition(old, top(), -1, true, true);
        }

        // Takes the top scene off the stack; every one but keep is destroyed now.
        protected void remove(LGNavigatorScene keep)
        {
            LGNavigatorScene scene = top();
            m_scenes.RemoveAt(m_scenes.Count - 1);
            // The scene that is kept is the old top, which animEnd later destroys.
            if (scene != keep)
                hide(scene, true);
        }

        protected void hide(LGNavigatorScene scene, bool drop)
        {
            if (scene == null)
                return;
            // A dropped scene gets its doDestroy hook before its GameObject is destroyed;
            // otherwise it is only deactivated and stays on the stack to be entered again.
            if (drop)
            {
                scene.doDestroy();
                UnityEngine.Object.Destroy(scene.gameObject);
            }
            else
                scene.gameObject.SetActive(false);
        }

        // Slides to in and from out (dir 1 forward, -1 back); from is hidden, or destroyed when drop, at the end.
        protected void transition(LGNavigatorScene from, LGNavigatorScene to, float dir, bool drop, bool anim)
        {
            m_animFrom = from;
            m_animTo = to;
            m_animDir = dir;
            m_animDrop = drop;
            m_animStart = Time.time;
            noAnimPlaying = false;
            to.gameObject.SetActive(true);
            // Places both scenes at t = 0 before any frame is drawn.
            animMove(0);
            if (!anim)
                animEnd();
        }

        protected void animMove(float t)
        {
            // Example: with width 1080 and dir 1, to slides from 1080 to 0 and from slides from 0
            // to -1080. With dir -1 the sides are mirrored.
            float w = LGApplication.app().width();
            if (m_animFrom != null)
                m_animFrom.doMove(0, -m_animDir * w, t);
            m_animTo.doMove(m_animDir * w, 0, t);
        }

        protected void animEnd()
        {
            // The guard makes repeated calls do nothing once a slide has ended.
            if (noAnimPlaying)
                return;
            animMove(1);
            // The flag and fields are cleared before the hooks run, so a scene opened from
            // doAfterEnter starts its own transition rather than re-running this one.
            noAnimPlaying = true;
            LGNavigatorScene from = m_animFrom;
            LGNavigatorScene to = m_animTo;
            m_animFrom = m_animTo = null;
            hide(from, m_animDrop);
            to.doAfterEnter();
        }

        protected override void onUpdate(long now)
        {
            if (!m_started)
            {
                // The first scene is loaded on the first update, not in onCreate, and only once.
                m_started = true;
                sceneLoadWithoutAnim("LGSAppLoad");
            }
            // Example: with animTime 0.3, a slide 0.15 s in is drawn at t 0.5, and at 0.3 s it
            // ends.
            if (!noAnimPlaying && Time.time - m_animStart >= animTime)
                animEnd();
            else if (!noAnimPlaying)
                animMove((Time.time - m_animStart) / animTime);
            LGNavigatorScene scene = top();
            if (scene == null)
                return;
            if (Input.GetKeyDown(KeyCode.Escape) && !LGApplication.app().isBackButtonLock())
            {
                // Clearing m_backScene after a double press makes a third press count as a single
                // one again.
                if (scene == m_backScene && Time.time - m_backTime < doubleBackTime)
                {
                    m_backScene = null;
                    scene.onDoubleHardBackButtonPress();
                }
                else
                {
                    m_backScene = scene;
                    m_backTime = Time.time;
                    scene.onHardBackButtonPress();
                }
                // The handler may have popped or pushed scenes, so the top is read again before
                // ticking.
                scene = top();
            }
            if (scene != null)
                scene.onUpdate();
        }

        protected void onSessionSleepTry(LGEvent e)
        {
            if (top() != null)
                top().doSleepTry();
        }

        protected void onSessionWakeTry(LGEvent e)
        {
            if (top() != null)
                top().doWakeTry();
        }

        protected void onSessionWake(LGEvent e)
        {
            if (top() != null)
                top().doWake();
        }
    }
}
