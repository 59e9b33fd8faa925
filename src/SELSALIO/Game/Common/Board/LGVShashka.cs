/*
 * Checker view linked both ways to its model; m_dead makes destroy run once and stops any refresh
 * after it.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// The view of a checker (LGVNardiShashka). A view whose model takes another view is removed.
    /// </summary>
    public class LGVShashka : LGVActiveObject
    {
        LGMShashka _m_model;
        bool m_dead;

        public static LGVShashka shashka(string prefab, LGVGame owner)
        {
            LGVShashka shashka = subview<LGVShashka>(prefab, owner);
            shashka.onCreate();
            return shashka;
        }

        public LGMShashka m_model
        {
            get { return _m_model; }
            set
            {
                if (_m_model == value)
                    return;
                _m_model = value;
                // Clearing the model destroys the view, and the update that follows does nothing
                // because m_dead is now set.
                if (value == null)
                    destroy();
                else
                    value.m_view = this;
                update();
            }
        }

        public void update()
        {
            if (!m_dead)
                onUpdate();
        }

        public void destroy()
        {
            if (m_dead)
                return;
            m_dead = true;
            LGMShashka model = _m_model;
            _m_model = null;
            // Unlinks the model only if it still points here, so a model already holding another
            // view keeps it.
            if (model != null && model.m_view == this)
                model.m_view = null;
            NGUITools.Destroy(gameObject);
        }

        /// <summary>
        /// Hooks that LGMBoardMove calls when a move starts and when its animation ends; empty
        /// here.
        /// </summary>
        public virtual void onStepBegin() {}
        public virtual void onStepEnd() {}
        public virtual bool hitTest(Vector3 position) { return false; }
    }
}
