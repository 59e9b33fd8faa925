/*
 * Lays out an LGVList's grid with several cells per line. ScrollLoaded finds the grid and scroll
 * view under the named widget and sets the arrangement, cells per line, scroll direction and fixed
 * cell size, then reports that the list has loaded. updateInvisible works out how much panel space
 * the lines leave free and uses it to position the scroll view. onCreateCell gives each new cell
 * the fixed size computed in ScrollLoaded.
 */
using System;
using UnityEngine;
using com.elrinex.lib;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;

using Stopwatch = System.Diagnostics.Stopwatch;

namespace SELSALIO.Views.UI
{
	/// <summary>
	/// Simple View that displays its elements in a group of rows or columns.
	/// </summary>
	public class LGVCollection : LGVList
	{
		protected LGVGrid.Arrangement m_direction;
		/// <summary>
		/// Used as the grid's maxPerLine, the number of cells per line, and as the divisor of the
		/// widget size.
		/// </summary>
		protected int m_rows;
		
		public LGVCollection(LGNavigatorScene parent, string name, Action<LGEvent> callback,
                             int rows, LGVGrid.Arrangement direction)
			: base(parent, name, callback)
		{
			m_rows = rows;
			m_direction = direction;
		}
		
		public LGVCollection(LGNavigatorScene parent, string name, Action<LGEvent> callback, int rows)
			: base(parent, name, callback)
		{
			m_rows = rows;
			m_direction = LGVGrid.Arrangement.Horizontal;
		}
		
		/// <summary>
		/// One cell per line; leaves m_direction at its default value.
		/// </summary>
		public LGVCollection(LGNavigatorScene parent, string name, Action<LGEvent> callback)
			: base(parent, name, callback)
		{
			m_rows = 1;
		}

		/// <summary>
		/// With a vertical arrangement, the list scrolls vertically and the cell width is the
		/// widget width divided by m_rows; for example 600 / 3 gives 200. With any other
		/// arrangement, it scrolls horizontally and the cell height is derived from the widget
		/// height.
		/// </summary>
		public override void ScrollLoaded(LGEvent e)
		{
			UIWidget wdgt = m_parent.find<UIWidget>(m_name);		
			m_view = wdgt.GetComponentInChildren<LGVGrid>();
			m_view.onCustomSort = mysort;
			m_view.sorting = LGVGrid.Sorting.Custom;
			m_invisibleCellHeight = (int)m_view.panel().height;
			m_scroll = m_view.GetComponentInParent<LGVScrollView>();
			
			m_view.arrangement = m_direction;
			m_view.maxPerLine = m_rows;
			
			if (m_view.arrangement == LGVGrid.Arrangement.Vertical) {
				m_scroll.movement = UIScrollView.Movement.Vertical;
				m_view.cellWidth = wdgt.width/m_view.maxPerLine;
			}
			else {
				m_scroll.movement = UIScrollView.Movement.Horizontal;
				m_view.cellHeight = wdgt.height/m_view.maxPerLine;
			}
			
			LGEvent ev = LGEvent.lgEvent(string.Empty, 0, this, this);
			sendListLoaded(ev);
		}
		
		/// <summary>
		/// Starts from the panel's size along the scroll direction and subtracts the largest cell
		/// of each line. Example: vertical, panel height 500, 2 cells per line, cell heights 100,
		/// 120 and 80 give lines of 120 and 80, leaving 300. A positive remainder means the content
		/// fits, so the position is reset. In multiple mode, the method returns before touching the
		/// position.
		/// </summary>
		protected override void updateInvisible() 
		{
			int cellOffset = 0;
			
			if (m_view.arrangement == LGVGrid.Arrangement.Vertical) {
				m_invisibleCellHeight = (int)m_view.panel().height;
				for (int i = 0; i < m_elements.Count; ++i) {
					LGVListCell cell = m_elements[i] as LGVListCell;
					cellOffset = Mathf.Max(cellOffset, cell.height);
					
					if ((i + 1) % m_view.maxPerLine == 0 || i == m_elements.Count-1) {
						m_invisibleCellHeight -= cellOffset;
						cellOffset = 0;
					}
				}
			}
			else {
				m_invisibleCellHeight = (int)m_view.panel().width;
				for (int i = 0; i < m_elements.Count; ++i) {
					LGVListCell cell = m_elements[i] as LGVListCell;
					cellOffset = Mathf.Max(cellOffset, cell.width);
					
					if ((i + 1) % m_view.maxPerLine == 0 || i == m_elements.Count-1) {
						m_invisibleCellHeight -= cellOffset;
						cellOffset = 0;
					}
				}
			}
			
			if (count() > 0) {
				m_scroll.m_deltaH = cellAt(0).height/2;
				m_scroll.m_deltaW = cellAt(0).width/2;
			}
			else {
				m_scroll.m_deltaH = 0;
				m_scroll.m_deltaW = 0;
			}
			
			if (m_multiple) return;
			
			if (m_invisibleCellHeight > 0)
				m_view.panel().GetComponent<UIScrollView>().ResetPosition();
			else
				m_view.panel().GetComponent<UIScrollView>().UpdatePosition();
		}

		/// <summary>
		/// Fixes the cell size across the lines; the size along the scroll direction stays the
		/// cell's own.
		/// </summary>
		public override void onCreateCell(LGVListCell cell) {
			if (m_view.arrangement == LGVGrid.Arrangement.Vertical)
				cell.width = (int)m_view.cellWidth;
			else
				cell.height = (int)m_view.cellHeight;
		}
	}
}
