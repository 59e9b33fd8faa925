/*
 * Base view for touchable pieces of a game view. Each touch callback is ignored while m_active is
 * false; otherwise it is forwarded to the owning LGVGame together with this object. A touch start
 * records the object's subview index, brings it to the front, and stores the time and position. A
 * touch end that comes soon enough and close enough to that start counts as a tap and calls
 * onTouch. Subclasses override onTouch, restore and the swipe hooks, which do nothing here.
 */
using UnityEngine;

using SELSALIO.Common;

namespace SELSALIO.Game.Common
{
    /// <summary>
    /// SELSALIO view active object
    /// </summary>
    public class LGVActiveObject : LGVGameObject
    {
        public LGVGame m_owner;     /// game view
        public int m_index;         /// object index
        public bool m_active;       /// is active
        public bool container;      /// is container

        protected long m_now;       /// touch now
        protected Vector2 m_lastTouch;   /// touch last

        public LGVActiveObject()
        {
        }

        // The view T of a prefab added to the game view as an active subview (the cell, checker and card factories).
        protected static T subview<T>(string prefab, LGVGame owner) where T : LGVActiveObject
        {
            // The prefab must carry a T component, or GetComponent returns null. The returned view
            // comes back already tied to owner and active.
            GameObject o = owner.addSubview(Resources.Load(LGApplication.getPathToPrefab(prefab)));
            T view = o.GetComponent<T>();
            view.m_owner = owner;
            view.m_active = true;
            return view;
        }

        public override void touchesBegan(Vector2 touch)
        {
            if (!m_active)
            {
                return;
            }

            // The index is read before bringToFront so that restore() can reinsert the view at the
            // position it held when the touch began.
            m_index = m_owner.indexOfSubview(this);
            m_owner.touchesBegan(this, touch);
            bringToFront();

            m_now = LGCommon.now();
            m_lastTouch = touch;
        }

        public override void touchesMoved(Vector2 touch)
        {
            if (!m_active)
            {
                return;
            }
            m_owner.touchesMoved(this, touch);
        }

        public override void touchesEnded(Vector2 touch)
        {
            if (!m_active)
            {
                return;
            }
            m_owner.touchesEnded(this, touch);

            // A tap needs less than 1000 of LGCommon.now() units since the touch start and less
            // than 50 movement on each axis. From (100,100), ending at (130,140) calls onTouch;
            // ending at (160,100) does not, because dx is 60.
            if (LGCommon.now() - m_now < 1000 && Mathf.Abs(touch.x - m_lastTouch.x) < 50 && Mathf.Abs(touch.y - m_lastTouch.y) < 50)
            {
                // The stored start is reset after a tap, so a later end with no new begin measures
                // against time 0 and the zero vector.
                m_now = 0;
                m_lastTouch = Vector2.zero;

                onTouch();
            }
        }

        public override void touchesCancelled(Vector2 touch)
        {
            if (!m_active)
            {
                return;
            }
            m_owner.touchesCancelled(this, touch);
        }

        public virtual void restore()
        {
            // Uses the index saved by the last touchesBegan; before any touch it is whatever
            // m_index already holds.
            m_owner.insertSubview(this, m_index);
        }

        protected virtual void onTouch()
        {
        }

        public virtual void swipeUp()
        {
        }

        public virtual void swipeDown()
        {
        }

        public virtual void swipeRight()
        {
        }

        public virtual void swipeLeft()
        {
        }
    }
}
