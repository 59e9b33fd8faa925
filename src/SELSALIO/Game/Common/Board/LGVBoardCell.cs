/*
 * Cell view that lists its checker views in m_shashkas, bottom first, and renames them on each
 * refresh so the names follow stack order; LGMBoardMove moves entries between cells' lists and
 * uses x, y and shashkaRect to place a checker.
 */
using System.Collections;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// The view of a board's cell (LGVNardiCell), named Cell<id>, with its checkers' views; its top checker
    /// is named Checker<id> (the others Checker<id>_<n>), so that a touch finds it.
    /// </summary>
    public class LGVBoardCell : LGVActiveObject
    {
        public ArrayList m_shashkas;
        LGMBoardCell _m_model;

        public static LGVBoardCell cell(string prefab, LGVGame owner)
        {
            LGVBoardCell cell = subview<LGVBoardCell>(prefab, owner);
            cell.onCreate();
            return cell;
        }

        public LGMBoardCell m_model
        {
            get { return _m_model; }
            set
            {
                if (_m_model == value)
                    return;
                _m_model = value;
                if (value == null)
                    return;
                value.m_view = this;
                name = "Cell" + value.m_id;
                update();
            }
        }

        public void update()
        {
            if (_m_model == null)
                return;
            onUpdate();
            // Example for cell 5 with three checkers: Checker5_0, Checker5_1, Checker5; with no
            // model nothing is renamed.
            for (int i = 0; m_shashkas != null && i < m_shashkas.Count; i++)
                ((LGVShashka)m_shashkas[i]).name = "Checker" + _m_model.m_id + (i == m_shashkas.Count - 1 ? string.Empty : "_" + i);
        }

        /// <summary>
        /// Destroys its checker views too, and detaches the model only if it still points here.
        /// </summary>
        public void destroy()
        {
            if (m_shashkas != null)
                foreach (LGVShashka shashka in m_shashkas)
                    shashka.destroy();
            LGMBoardCell model = _m_model;
            _m_model = null;
            if (model != null && model.m_view == this)
                model.m_view = null;
            NGUITools.Destroy(gameObject);
        }

        public float x() { return transform.localPosition.x; }
        public float y() { return transform.localPosition.y; }

        /// <summary>
        /// Offset of a checker within the cell, added to x() and y(); zero unless a subclass
        /// overrides it.
        /// </summary>
        public virtual Vector3 shashkaRect() { return Vector3.zero; }
        public virtual bool hitTest(Vector3 position) { return false; }
    }
}
