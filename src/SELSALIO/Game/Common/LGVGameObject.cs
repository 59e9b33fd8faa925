/*
 * Gives game views timed moves and rotations that land once their delay ends, a shared depth
 * counter for bringing a view forward, and named states that switch child widgets on and off.
 * Timed changes go through later, which keys a scheduled event by kind and object, so a newer
 * change of the same kind replaces a pending one. States hold skin names; skinFind binds each name
 * to a child widget, and stateChange shows only the skins listed for the new state.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common
{
    /// <summary>
    /// Base of the game's views: touches, moves and turns over time, and states made of skins (child
    /// widgets shown only in the states they are added to).
    /// </summary>
    public class LGVGameObject : LGVObject
    {
        /// <summary>
        /// Shared by all game objects, so each bringToFront gives a depth above every earlier call.
        /// </summary>
        static int s_front;

        public string m_name;
        public float m_angle;

        Dictionary<string, UIWidget> m_skins = new Dictionary<string, UIWidget>();
        Dictionary<string, List<string>> m_states = new Dictionary<string, List<string>>();
        string m_state = string.Empty;

        public virtual void touchesBegan(Vector2 touch) {}
        public virtual void touchesMoved(Vector2 touch) {}
        public virtual void touchesEnded(Vector2 touch) {}
        public virtual void touchesCancelled(Vector2 touch) {}

        // NGUI's click on the object: a touch that begins and ends on it.
        public void OnClick()
        {
            touchesBegan(Vector2.zero);
            touchesEnded(Vector2.zero);
        }

        public void bringToFront()
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null)
                w.depth = ++s_front;
        }

        public void moveTo(float x, float y)
        {
            transform.localPosition = new Vector3(x, y, transform.localPosition.z);
        }

        // The move itself is visual: the object is there, and onMoveEnd fires, once delay and time (s) are over.
        public void moveTo(float x, float y, float time, float delay)
        {
            // Example: with time 0.3 and delay 0.2 the object lands at x, y after 0.5 s; a second
            // moveTo before then replaces the first.
            later("move", time + delay, () =>
            {
                moveTo(x, y);
                if (onMoveEnd != null)
                    onMoveEnd(this);
            });
        }

        public void rotateTo(float angle)
        {
            m_angle = angle;
        }

        public void rotateTo(float angle, float time, float delay)
        {
            // The begin event fires at once; the angle and the end event wait for the schedule.
            if (onRotateBegin != null)
                onRotateBegin(this);
            later("rotate", time + delay, () =>
            {
                m_angle = angle;
                if (onRotateEnd != null)
                    onRotateEnd(this);
            });
        }

        public void scaleTo(float x, float y)
        {
            transform.localScale = new Vector3(x, y, 1);
        }

        Dictionary<string, System.Action<LGEvent>> m_later = new Dictionary<string, System.Action<LGEvent>>();

        // action runs once, seconds from now; a newer one of the same kind replaces it.
        protected void later(string what, float seconds, System.Action action)
        {
            // The name joins the kind and the object's id, so only the same kind on the same
            // object replaces a pending action.
            string name = "/event/game/view/" + what + "/" + m_uniqueId;
            System.Action<LGEvent> old;
            if (m_later.TryGetValue(name, out old))
                eventUnsign(name, old);
            eventUnschedule(name);
            System.Action<LGEvent> fire = null;
            // fire unsubscribes itself and leaves the map before running action, so action may
            // schedule the same kind again; it is declared null first so the lambda can refer to
            // itself.
            fire = (LGEvent e) =>
            {
                eventUnsign(name, fire);
                m_later.Remove(name);
                action();
            };
            m_later[name] = fire;
            eventSign(name, fire);
            // Seconds become whole milliseconds, e.g. 0.5 s is 500.
            eventSchedule(name, 1, 1, (long)(seconds * 1000), null);
        }

        #region states and skins
        public void stateAdd(string state)
        {
            // Adding an existing state keeps its skins.
            if (!m_states.ContainsKey(state))
                m_states[state] = new List<string>();
        }

        public void skinFind(string skin, string child)
        {
            m_skins[skin] = find<UIWidget>(child);
        }

        public void skinAdd(string skin, string state)
        {
            stateAdd(state);
            m_states[state].Add(skin);
        }

        public virtual void stateChange(string state)
        {
            m_state = state;
            // An unknown state hides every skin.
            List<string> shown = m_states.ContainsKey(state) ? m_states[state] : new List<string>();
            foreach (KeyValuePair<string, UIWidget> skin in m_skins)
                if (skin.Value != null)
                    skin.Value.gameObject.SetActive(shown.Contains(skin.Key));
        }

        public string stateCurrent()
        {
            return m_state;
        }

        public void fitSkin(string skin, Vector3 position)
        {
            UIWidget w;
            // Unknown or missing skins are ignored.
            if (m_skins.TryGetValue(skin, out w) && w != null)
                w.transform.localPosition = position;
        }
        #endregion
    }
}
