/*
 * Board view that builds its cells once a model is attached and follows the model afterwards;
 * attaching also links the model back through LGMBoard.m_view, and destroy unlinks both sides
 * before removing the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// The view of a board (LGVNardiBoard): placed at the game view's template widget; its model makes it
    /// create its cells (onCreate) and follow the model (onUpdate).
    /// </summary>
    public class LGVBoard : LGVGameObject
    {
        public List<LGVBoardCell> m_cells = new List<LGVBoardCell>();
        public LGVGame m_game;
        public bool m_rotate;
        LGMBoard _m_model;
        bool m_creating;

        /// <summary>
        /// Copies the template widget's local position, so the board sits where the game layout
        /// marks it.
        /// </summary>
        public static LGVBoard board(string prefab, LGVGame parent, string template)
        {
            GameObject o = parent.addSubview(Resources.Load(LGApplication.getPathToPrefab(prefab)));
            LGVBoard board = o.GetComponent<LGVBoard>();
            board.m_game = parent;
            board.transform.localPosition = parent.find<UIWidget>(template).transform.localPosition;
            return board;
        }

        public LGMBoard m_model
        {
            get { return _m_model; }
            set
            {
                if (_m_model == value)
                    return;
                _m_model = value;
                if (value == null)
                    return;
                // m_creating turns the refresh triggered by value.m_view = this into a no-op, so
                // onUpdate first runs after onCreate has built the cells.
                m_creating = true;
                value.m_view = this;
                onCreate();
                m_creating = false;
                update();
            }
        }

        public void update()
        {
            if (_m_model != null && !m_creating)
                onUpdate();
        }

        public void destroy()
        {
            onDestroy();
            foreach (LGVBoardCell cell in m_cells)
                cell.destroy();
            m_cells.Clear();
            // The link is cleared before model.m_view = null, so that setter finds no back link
            // and does not refresh this dying view.
            LGMBoard model = _m_model;
            _m_model = null;
            if (model != null && model.m_view == this)
                model.m_view = null;
            NGUITools.Destroy(gameObject);
        }

        public virtual void showRazmetka() {}
    }
}
