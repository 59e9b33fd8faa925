/*
 * Models one draughts piece and keeps its linked view refreshed whenever its cell, board, colour,
 * king flag, selection or activity changes. Colour encodes both side and rank: 0 empty, 1 and 4
 * white, 2 and 8 black, with 4 and 8 as kings. Assigning a cell also registers the piece with that
 * cell and adopts the cell's id and board, and destroying it unlinks it from both view and cell.
 */
using UnityEngine;
using System.Collections;

namespace SELSALIO.Game.Common.Board
{
  public class LGMShashka : LGMActiveObject
  {
  public LGVShashka                   _m_view = null;
  public LGMBoardCell                   _m_cell = null;
  public LGMBoard                       _m_board;
  public int                            _m_color;
  public bool                           _m_king = false;
  public bool                             _m_select;
  public bool                             _m_active;
  public ArrayList                        m_path;

  public LGMShashka(int sid, int color)
  {
    m_color = color;
    m_view = null;
    m_cell = null;
    m_board = null;
    // Any colour above 2 starts the piece as a king; this writes the property before the field
    // holds a colour-driven view, so no update is issued.
    m_king = m_color > 2;
    m_select = false;
    m_active = false;
  }

  protected override bool onCreate()
  {
    return true;
  }

  protected override void onDestroy()
  {
    // The view's back-reference is cleared only if it still points here, so a view already rebound
    // to another piece keeps its model.
    if (m_view != null) { if (m_view.m_model == this) { m_view.m_model = null; } m_view = null; }
    if(m_cell != null) { m_cell.delShashka(this); m_cell = null; }
  }
  
  public void clean()
  {
      if(m_view != null) { m_view.update(); }
  }

  public LGVShashka m_view
  {
      get { return _m_view; }
      set
      {
          if (_m_view == value) { return; }
          LGVShashka oldValue = _m_view;
          _m_view = value;
          // The old view is detached and redrawn only while it still belongs to this piece.
          if (oldValue != null && oldValue.m_model == this)
          {
              oldValue.m_model = null;
              oldValue.update();
          }
          if (_m_view != null) { _m_view.update(); }
      }
  }

  public LGMBoardCell m_cell
  {
      get { return _m_cell; }
      set
      {
          if (_m_cell == value) { return; }
          LGMBoardCell oldValue = _m_cell;
          // Leave the previous cell before joining the new one, so the piece is never listed in
          // two cells.
          if (oldValue != null) { oldValue.delShashka(this); }
          _m_cell = value;
          if (_m_cell != null)
          {
              // The piece takes its id from its cell, and falls back to 0 when it leaves all
              // cells.
              m_id = _m_cell.m_id;
              _m_cell.addShashka(this);
              m_board = _m_cell.m_board;
          }
          else { m_id = 0; }
          if (m_view != null) { m_view.update(); }
      }
  }

  public LGMBoard m_board
  {
      get { return _m_board; }
      set { if (_m_board == value) { return; }
            _m_board = value;
            if (m_view != null) { m_view.update(); }
      }
  }

  public int m_color
  {
      get { return _m_color; }
      set { if (_m_color == value) { return; }
            _m_color = value;
            // Raising the colour to 4 or 8 flags a king; lowering it never clears the flag.
            if (_m_color > 2) { m_king = true; }
            if (m_view != null) { m_view.update(); }
      }
  }

  public bool m_king
  {
      get { return _m_king; }
      // Empty pieces (colour 0) ignore king changes.
      set { if ((_m_king == value) || (m_color < 1)) { return; }
            // The field is set before the colour changes, so the colour setter's own m_king = true
            // finds it unchanged and stops instead of recursing; for example white 1 becomes 4 and
            // black 2 becomes 8.
            _m_king = value;
            if (m_color == 1) { m_color = 4; }
            if (m_color == 2) { m_color = 8; }
            if (m_view != null) { m_view.update(); }
      }
  }  

  public bool m_select
  {
      get { return _m_select; }
      set { if (_m_select == value) { return; }
            _m_select = value;
			if (m_view != null) { m_view.update(); }
			}
  }

  public bool m_active
  {
      get { return _m_active; }
      set { if (_m_active == value) { return; }
            _m_active = value;
			if (m_view != null) { m_view.update(); }
			}
  }
  
  /// <summary>
  /// These tests read only the colour code, so they hold even if the king flag disagrees.
  /// </summary>
  public bool isEmpty() { return m_color == 0;  }
  public bool isWhite() { return m_color == 1 || m_color == 4; }
  public bool isBlack() { return m_color == 2 || m_color == 8; }
  public bool isKing()  { return m_color == 4 || m_color == 8; }
  }
}
