using System;
using System.Collections;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;

namespace SELSALIO.Views.UI
{
	/// <summary>
	/// A scrolling list of cells inside the scene's child widget m_name. It sets itself up on the next
	/// update (ScrollLoaded) and then calls back. Changes between beginModify and endModify are laid
	/// out once at the end.
	/// </summary>
	public class LGVList : LGObject
	{
		protected LGNavigatorScene m_parent;
		protected string m_name;
		protected Action<LGEvent> m_callback;
		protected LGVGrid m_view;
		protected LGVScrollView m_scroll;
		protected ArrayList m_elements = new ArrayList();
		protected int m_invisibleCellHeight;
		protected bool m_multiple;
		protected int m_modify;
		protected bool m_animation;
		protected bool m_paging;
		protected LGVListSelectableCell m_selected;

		public LGVList(LGNavigatorScene parent, string name, Action<LGEvent> callback)
		{
			m_parent = parent;
			m_name = name;
			m_callback = callback;
			eventSign(eventLoaded, onLoaded);
			eventDelay(eventLoaded, this, 0);
		}

		protected string eventLoaded { get { return "/event/list/loaded/" + m_uniqueId; } }

		void onLoaded(LGEvent e)
		{
			eventUnsignAll();
			ScrollLoaded(e);
		}

		public virtual void ScrollLoaded(LGEvent e)
		{
			UIWidget wdgt = m_parent.find<UIWidget>(m_name);
			m_view = wdgt.GetComponentInChildren<LGVGrid>();
			m_view.onCustomSort = mysort;
			m_view.sorting = LGVGrid.Sorting.Custom;
			m_scroll = m_view.GetComponentInParent<LGVScrollView>();
			sendListLoaded(e);
		}

		protected void sendListLoaded(LGEvent e)
		{
			m_callback(e);
		}

		public LGVGrid view()
		{
			return m_view;
		}

		public int count()
		{
			return m_elements.Count;
		}

		public LGVListCell cellAt(int i)
		{
			return m_elements[i] as LGVListCell;
		}

		public void beginModify()
		{
			m_modify++;
		}

		public void endModify()
		{
			m_modify--;
			relayout();
		}

		public void addFirst(LGVListCell c)
		{
			insert(c, 0);
		}

		public void addLast(LGVListCell c)
		{
			insert(c, m_elements.Count);
		}

		protected void insert(LGVListCell c, int i)
		{
			m_elements.Insert(i, c);
			relayout();
		}

		public void remove(int i)
		{
			LGVListCell c = cellAt(i);
			m_elements.RemoveAt(i);
			if (c == m_selected)
				m_selected = null;
			NGUITools.Destroy(c.gameObject);
			relayout();
		}

		public void removeLast()
		{
			remove(m_elements.Count - 1);
		}

		public void select(LGVListSelectableCell c)
		{
			m_selected = c;
			c.onSelect();
		}

		public void deselectCell()
		{
			m_selected = null;
		}

		public void animationOn()
		{
			m_animation = true;
		}

		public void pagingOn()
		{
			m_paging = true;
		}

		/// <summary>
		/// Cells are named by their prefab and index ("LGVRoomTableCell0") and ordered as m_elements.
		/// </summary>
		protected void relayout()
		{
			if (m_modify > 0)
				return;
			for (int i = 0; i < m_elements.Count; i++)
				cellAt(i).name = cellAt(i).GetComponent<LGVListCellHelper>().m_prefab + i;
			m_view.Reposition();
			updateInvisible();
		}

		protected int mysort(Transform a, Transform b)
		{
			return indexOf(a) - indexOf(b);
		}

		int indexOf(Transform t)
		{
			for (int i = 0; i < m_elements.Count; i++)
				if (cellAt(i).transform == t)
					return i;
			return -1;
		}

		/// <summary>
		/// The panel's height left over below the cells; the view snaps back when they all fit.
		/// </summary>
		protected virtual void updateInvisible()
		{
			m_invisibleCellHeight = (int)m_view.panel().height;
			foreach (LGVListCell c in m_elements)
				m_invisibleCellHeight -= c.height;
			if (m_invisibleCellHeight > 0)
				m_scroll.ResetPosition();
			else
				m_scroll.UpdatePosition();
		}

		/// <summary>
		/// A cell of a vertical list is as wide as the list.
		/// </summary>
		public virtual void onCreateCell(LGVListCell cell)
		{
			cell.width = (int)m_view.panel().width;
		}
	}
}
