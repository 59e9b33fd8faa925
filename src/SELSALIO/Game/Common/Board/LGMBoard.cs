/*
 * Models a board of cells, each holding a stack of checkers whose top is the last entry, and runs
 * a turn in two phases. Callers fill m_pathesLibrary (start cell id to allowed end ids) with
 * pathAdd; stepNextShashka picks a start, stepNextCell an allowed end, stepEnd reports the move
 * through onStepEnd, stepComplete clears the turn, and dropPath undoes a pick. LGMBoardMove
 * objects queued in m_steps are run one at a time by onTimer, on the event that create schedules;
 * each moves a checker in the model and animates its view, and doOnTheEndOfSteps fires when the
 * queue empties.
 */
using UnityEngine;
using System.Collections;

namespace SELSALIO.Game.Common.Board
{
  public class LGMBoard : LGMGameObject
  {
  public LGMGame                    m_model = null;
  private LGVBoard                  _m_view = null;
  /// <summary>
  /// Colour code: 1 is white and 2 is black (isWhite, isBlack); both constructors start at 1.
  /// </summary>
  private int                       _m_color;
    public ArrayList                m_cells;
    public int m_length;
    public LGMShashka               m_shashka;
    public ArrayList                m_path;
    /// <summary>
    /// End ids recorded by pathWithDelAdd, in call order and possibly repeated; cleared by
    /// stepComplete, clean and destroy.
    /// </summary>
    public ArrayList                m_dels;
    public ArrayList                m_steps;
    /// <summary>
    /// Maps a start cell id (boxed int) to an ArrayList of distinct end ids, e.g. pathAdd(3,7),
    /// pathAdd(3,7), pathAdd(3,9) gives {3: [7, 9]}.
    /// </summary>
    public Hashtable                m_pathesLibrary;
    
    public LGMBoard()
    {
        m_view = null;
        m_cells = new ArrayList();
        m_color = 1;
        m_length = 0;
        m_shashka = null;
        m_path = new ArrayList();
        m_dels = new ArrayList();
        m_steps = new ArrayList();
        m_pathesLibrary = new Hashtable();
    }

    public LGMBoard(int length)
    {
        m_view = null;
        m_cells = new ArrayList();
        m_color = 1;
        m_length = length;
        m_shashka = null;
        m_path = new ArrayList();
        m_dels = new ArrayList();
        m_steps = new ArrayList();
        m_pathesLibrary = new Hashtable();
    }

    /// <summary>
    /// Detaches the old view only if it still points here, refreshing it so it can clear itself,
    /// then refreshes the new one; LGVBoard.m_model sets this while still creating, so that refresh
    /// is skipped there.
    /// </summary>
    public LGVBoard m_view
    {
      get { return _m_view; }
      set { if (_m_view == value) { return; }
			  LGVBoard old_value = _m_view;
			  _m_view = value;
			  if (old_value != null && old_value.m_model == this) { old_value.m_model = null; old_value.update(); }
			  if (_m_view != null) { _m_view.update (); }
			}
    }

    public int m_color
    {
      get { return _m_color; }
      set { if (_m_color == value) { return; }
            _m_color = value;
			if (m_view != null) { m_view.update(); }
			}
    }

    // Client API
    public override bool create()
    {
        m_path.Clear();
        eventUnsignAll();
        eventSign("nardi_board", onTimer);
        eventSchedule("nardi_board", 0, 100, 0);
	    onCreate ();
        return true;
    }
    
    public override void destroy()
    {
        // Cells whose m_board points at another board are left alive, though they are still
        // dropped from m_cells.
        eventUnsignAll();
        eventUnschedule("nardi_board");
        for (int i = 0; i < m_cells.Count; i++)
        {
            LGMBoardCell cell = m_cells[i] as LGMBoardCell;
            if(cell.m_board == this) { cell.destroy(); }
        }
        m_model = null;
        m_cells.Clear();
        m_shashka = null;
        m_path.Clear();
        m_dels.Clear();
        m_steps.Clear();
        m_pathesLibrary.Clear();
        onDestroy();
	    // The view's m_model is cleared first, so the m_view setter finds no back link and does
	    // not refresh a view whose model is gone.
	    if (m_view != null) { if (m_view.m_model == this) { m_view.m_model = null; } m_view = null; }
    }

    /// <summary>
    /// Empties every owned cell, destroying its checkers, and resets the turn state and m_steps,
    /// but keeps the cells and the event subscription.
    /// </summary>
    public void clean()
    {
        for (int i = 0; i < m_cells.Count; i++)
        {
            LGMBoardCell cell = m_cells[i] as LGMBoardCell;
            if(cell.m_board == this) { cell.clean(); }
        }
        m_shashka = null;
        m_path.Clear();
        m_dels.Clear();
        m_steps.Clear();
        m_pathesLibrary.Clear();
        if (m_view != null) { m_view.update(); }
    }
    
    public LGMBoardCell cell(int i)
    {
        return m_cells[i] as LGMBoardCell;
    }
    
    public LGMShashka addShashka(int i, LGMShashka shashka)
    {
        LGMBoardCell boardCell = cell(i);
        boardCell.addShashka(shashka);
        return shashka;
    }

    public LGMShashka delShashka(int i)
    {
        LGMBoardCell boardCell = cell(i);
        LGMShashka shashka = boardCell.shashka();
        boardCell.delShashka(shashka);
        return shashka;
    }

    /// <summary>
    /// Moves the top checker; when cell fi is empty nothing changes, ti is never looked up, and
    /// null is returned.
    /// </summary>
    public LGMShashka moveShashka(int fi, int ti)
    {
        LGMBoardCell cellFrom = cell(fi);
        LGMShashka shashka = cellFrom.shashka();
        cellFrom.delShashka(shashka);
        if (shashka != null)
        {
            LGMBoardCell cellTo = cell(ti);
            cellTo.addShashka(shashka);
        }
        return shashka;
    }
    
    /// <summary>
    /// Moves a given checker, which may sit anywhere in the stack of fi; returns false with no
    /// change if fi does not hold it. Removing before adding matters because addShashka does not
    /// take the checker out of its old cell.
    /// </summary>
    public bool moveShashka(LGMShashka shashka, int fi, int ti)
    {
        LGMBoardCell cellFrom = cell(fi);
        if (!cellFrom.isShashka(shashka)) { return false; }
        cellFrom.delShashka(shashka);
        LGMBoardCell cellTo = cell(ti);
        cellTo.addShashka(shashka);
        return true;
    }

    public LGMShashka shashka(int i)
    {
        LGMBoardCell boardCell = cell(i);
        return boardCell.shashka();
    }

    public void activateShashkas()
    {
        if (m_pathesLibrary.Count == 0) { return; }
        
        foreach (int cid in m_pathesLibrary.Keys)
        {
            LGMShashka exist = shashka(cid);
            if (exist != null) { exist.m_active = true; }
        }
    }
    
    public void deActivateShashkasExcept(LGMShashka exceptShashka)
    {
        foreach (int cid in m_pathesLibrary.Keys)
        {
            LGMShashka exist = shashka(cid);
            if (exist != null && exist != exceptShashka) { exist.m_active = false; }
        }
    }
    
    public void pathAdd(int begin, int end)
    {
       ArrayList exists = m_pathesLibrary[begin] as ArrayList;
       if (exists == null) 
       { 
           exists = new ArrayList();
           m_pathesLibrary.Add(begin, exists); 
       }
       if (!exists.Contains(end))
       {
           exists.Add(end);
       }
       string str = SELSALIO.Common.LGCommon.arrayToString(exists, ";");
       logMsg("<color=green><b>" + System.Reflection.MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() +"</b></color> begin = " + begin + " end = " + end + " ends = " + str);
    }
    
    /// <summary>
    /// Adds end to m_dels without the duplicate check that pathAdd applies to the library.
    /// </summary>
    public void pathWithDelAdd(int begin, int end)
    {
       pathAdd(begin, end); 
       m_dels.Add(end);  
	}
    
    /// <summary>
    /// Acts only when no start is chosen yet and cell i is a start with at least one end. Example:
    /// with {3: [7, 9]}, stepNextShashka(3) sets m_path to [3], selects and stores the top checker
    /// of cell 3, marks cells 7 and 9 active and deactivates the other start checkers; a later
    /// stepNextShashka(5) does nothing.
    /// </summary>
    public void stepNextShashka(int i)
    {
        
        if (m_path.Count == 0)
        {
            ArrayList shashkaWays = m_pathesLibrary[i] as ArrayList;
            if (shashkaWays == null) { return; }
            string str = SELSALIO.Common.LGCommon.arrayToString(shashkaWays, ";");
            logMsg("<color=green><b>" + System.Reflection.MethodInfo.GetCurrentMethod().Name + " " + GetType().ToString() +"</b></color> ends = " + str);
            if (shashkaWays.Count == 0) { return; }
            m_path.Add(i);
            var ccell = cell(i);
            LGMShashka tShashka = ccell.shashka();
            if (tShashka != null) { tShashka.m_select = true;}
            m_shashka = tShashka;
            foreach (int end in shashkaWays)
            {
                var eCell = cell(end);
                eCell.m_active = true;
            }
            // If cell i was empty, m_shashka is null, so every start checker is deactivated.
            deActivateShashkasExcept(m_shashka);
        }
    }

    /// <summary>
    /// Undoes stepNextShashka but keeps the library, so another start can be picked: deselects the
    /// checker, clears the end cells' highlight, reactivates all start checkers and empties m_path.
    /// </summary>
    public void dropPath()
    {
        if (m_path.Count == 0) { return; }
        int begin = (int)m_path[0];
        ArrayList pathes = m_pathesLibrary[begin] as ArrayList;
        LGMBoardCell backCell = cell(begin);
        LGMShashka shashka = backCell.shashka();
        if(shashka != null) {shashka.m_select = false;}
        m_shashka = null;
        if (pathes != null)
        {
            foreach(int end in pathes)
            {
                var eCell = cell(end);
                eCell.m_active = false;
            }
        }
        activateShashkas();
        m_path.Clear();
    }

    /// <summary>
    /// Appends i only when a start is chosen and i is one of its allowed ends; any other id is
    /// ignored.
    /// </summary>
    public void stepNextCell(int i)
    {
        if(m_path.Count == 0) { return; }
        int begin = (int)m_path[0];
        ArrayList shashkaWays = m_pathesLibrary[begin] as ArrayList;
        if(shashkaWays == null) { return; }
        if(shashkaWays.Count == 0) { return; }
        if (!shashkaWays.Contains(i)) { return; }
        m_path.Add(i);
    }
    
    /// <summary>
    /// Reads m_path[0] and m_path[1], so it must follow stepNextShashka and a successful
    /// stepNextCell. It deselects the checker and deactivates all start checkers and end cells,
    /// then passes start and end to onStepEnd; path and library stay until stepComplete.
    /// </summary>
    public void stepEnd()
    {
        if(m_shashka != null) { m_shashka.m_select = false; }
        deActivateShashkasExcept(null);
        
        int begin = (int)m_path[0];
        ArrayList pathes = m_pathesLibrary[begin] as ArrayList;
        if (pathes != null)
        {
            foreach (int end in pathes)
            {
                var eCell = cell(end);
                eCell.m_active = false;
            }
        }
        onStepEnd((int)m_path[0], (int)m_path[1]);
    }

    protected virtual void onStepEnd(int from, int to)
    {
        
    }

    public void stepComplete()
    {
        m_path.Clear();
        m_dels.Clear();
        m_pathesLibrary.Clear();
        m_shashka = null;
    }
    
    
    /// <summary>
    /// Each tick looks at the queue from the front. A step not yet begun is executed, a running one
    /// (begun, not ended) makes it wait, and a finished one is removed. Example with A and B
    /// queued: a tick executes A, ticks wait while A animates, a tick after A's onMoveEnd removes
    /// A, the next executes B, and the tick that removes B calls doOnTheEndOfSteps.
    /// </summary>
    private void onTimer(SELSALIO.Common.Events.LGEvent e)
    {
        for (int i = 0; i < m_steps.Count; i++)
        {
            LGMBoardMove step = m_steps[i] as LGMBoardMove;
            if (!step.m_begin && !step.m_end)
            {
                step.execute();
                break;
            }
            else if (step.m_begin && !step.m_end)
            {
                break;
            }
            else if (step.m_begin && step.m_end)
            {
                m_steps.Remove(step);
                if (m_steps.Count == 0) { doOnTheEndOfSteps(e); }
                break;
            }
        }
    }
    
    protected virtual void doOnTheEndOfSteps(SELSALIO.Common.Events.LGEvent e)
    {
        
    }


    public bool isWhite() { return m_color == 1; }
    public bool isBlack() { return m_color == 2; }


  }
}

namespace SELSALIO.Game.Common.Board
{
    public class LGMBoardMove : LGMGameObject
    {
        public LGMBoardCell m_cellFrom;
        public LGMBoardCell m_cellTo;
        public bool m_begin;
        public bool m_end;
        /// <summary>
        /// Checker to move; null means whatever is on top of m_cellFrom when execute runs.
        /// </summary>
        public LGMShashka m_shashka;

        public LGMBoardMove()
        {
            m_begin = false;
            m_end = false;
        }

        public LGMBoardMove(LGMShashka shashka)
        {
            m_begin = false;
            m_end = false;
            m_shashka = shashka;
        }

        /// <summary>
        /// Needs both cells, their views and the moving checker's view set. Each cell view's list
        /// is changed along with the model, Remove then Add, so the moved view ends last, matching
        /// the model's top, which LGVBoardCell.update names Checker&lt;id&gt;.
        /// </summary>
        public void execute()
        {
            m_begin = true;
            LGMShashka shashka = m_shashka;
            if (m_shashka == null)
            {
                shashka = m_cellFrom.shashka();
            }
            
            m_cellFrom.m_view.m_shashkas.Remove(shashka.m_view);
            m_cellTo.m_view.m_shashkas.Add(shashka.m_view);

            if(m_shashka == null) { m_cellFrom.m_board.moveShashka(m_cellFrom.m_id, m_cellTo.m_id); }
            else                  { m_cellFrom.m_board.moveShashka(m_shashka, m_cellFrom.m_id, m_cellTo.m_id); }
            shashka = m_cellTo.shashka();
            shashka.m_view.onStepBegin();
            Vector3 vPos = m_cellTo.m_view.shashkaRect();
            shashka.m_view.onMoveEnd = onMoveEnd;
            // The target is the destination cell's local position plus the offset from
            // shashkaRect.
            shashka.m_view.moveTo(m_cellTo.m_view.x() + vPos.x, m_cellTo.m_view.y() + vPos.y, 0.8f, 0f);
            shashka.m_view.bringToFront();
            shashka.m_view.m_owner.setNeedReorder();
        }
        
        /// <summary>
        /// Called when the checker's view reaches its target; setting m_end lets the next onTimer
        /// tick remove this step.
        /// </summary>
        public void onMoveEnd(LGVObject o)
        {
            LGMShashka shashka = m_cellTo.shashka();
            if (shashka != null && shashka.m_view != null)
            {
                shashka.m_view.onStepEnd();
            }
            m_end = true;
        }
    }
}

namespace SELSALIO.Game.Common.Board
{
  public class LGMBoardCell : LGMActiveObject
  {
  private LGVBoardCell              _m_view = null;
    public LGMBoard                 _m_board;
    public ArrayList                m_shashkas;
    public bool                     _m_select;
    public bool                     _m_active;

    public LGMBoardCell()
    {
        m_id = 0;
        m_view = null;
        m_board = null;
        m_shashkas = null;
        m_select = false;
        m_active = false;
    }

    public LGMBoardCell(int id)
    {
        m_id = id;
        m_view = null;
        m_board = null;
        m_shashkas = null;
        m_select = false;
        m_active = false;
    }

    /// <summary>
    /// Unlike the board's setter, this does not refresh the new view; it only detaches the old one
    /// if it still points here.
    /// </summary>
    public LGVBoardCell m_view
    {
      get { return _m_view; }
      set { if (_m_view == value) { return; }
			  LGVBoardCell old_value = _m_view;
			  _m_view = value;
			  if (old_value && old_value.m_model == this) { old_value.m_model = null; }
			}
    }

    public LGMBoard m_board
    {
        get { return _m_board; }
        set
        {
            if (_m_board == value) { return; }
            _m_board = value;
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

    // Client API
    public override bool create()
    {
	    onCreate ();
        return true;
    }
    
    public override void destroy()
    {
        if (m_shashkas != null)
        {
            for (int i = 0; i < m_shashkas.Count; i++)
            {
                LGMShashka shashka = m_shashkas[i] as LGMShashka;
                shashka.destroy();
            }
            m_shashkas.Clear();
        }
        onDestroy();
	    if (m_view != null) { if (m_view.m_model == this) { m_view.m_model = null; } m_view = null; }
    }

    public LGMShashka shashka()
    {
        if ((m_shashkas == null) || (m_shashkas.Count == 0)) { return null; }
        return m_shashkas[m_shashkas.Count - 1] as LGMShashka;
        
    }
    
    /// <summary>
    /// The checker below the top: for [a, b, c] shashka() is c and prevShashka() is b; null with
    /// fewer than two.
    /// </summary>
    public LGMShashka prevShashka()
    {
        if ((m_shashkas == null) || (m_shashkas.Count <= 1)) { return null; }
        return m_shashkas[m_shashkas.Count - 2] as LGMShashka;
    }
    
    public bool isShashka(LGMShashka shashka)
    {
        return m_shashkas != null && m_shashkas.Contains(shashka);
    }
    
    /// <summary>
    /// Null and checkers already here are ignored. The checker is not taken out of any other cell,
    /// so callers remove it there first; it then takes this cell's id as its m_id and this cell as
    /// m_cell.
    /// </summary>
    public void addShashka(LGMShashka shashka)
    {
        if(shashka == null) { return; }
        if (m_shashkas == null) { m_shashkas = new ArrayList(); }
        if (m_shashkas.Contains(shashka)) { return; }
        
        
        m_shashkas.Add(shashka);
        shashka.m_id = m_id;
        shashka.m_cell = this;
        
        if (m_view != null) { m_view.update(); }
    }
    
    /// <summary>
    /// The back link is cleared only if it still names this cell; the checker's m_id is left
    /// unchanged.
    /// </summary>
    public void delShashka(LGMShashka shashka)
    {
        if (m_shashkas == null) { return; }
        if (m_shashkas.Count == 0) { return; }
        if(!m_shashkas.Contains(shashka)) { return; }
        m_shashkas.Remove(shashka);
        if (shashka != null && shashka.m_cell == this) { shashka.m_cell = null; }
        if (m_view != null) { m_view.update(); }
    }
    
    /// <summary>
    /// Each flag setter refreshes the view only on a change, so the final update covers the case
    /// where neither flag changed.
    /// </summary>
    public void clean()
    {
        if (m_shashkas != null) 
        {
            foreach(LGMShashka shashka in m_shashkas) { shashka.destroy(); } 
            m_shashkas.Clear(); 
        }
        m_select = false;
        m_active = false;
        
        if (m_view != null) { m_view.update(); }
    }
  }
}
