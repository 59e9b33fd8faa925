using System;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;

namespace SELSALIO.Views.UI
{
	/// <summary>
	/// A list in sections: each section is its header cell followed by its cells, in one flat list.
	/// Cell indexes are counted within a section, headers excluded.
	/// </summary>
	public class LGVListSectioned : LGVList
	{
		protected List<LGVListCell> m_headers = new List<LGVListCell>();

		public LGVListSectioned(LGNavigatorScene parent, string name, Action<LGEvent> callback)
			: base(parent, name, callback)
		{
		}

		public int sectionsCount()
		{
			return m_headers.Count;
		}

		int sectionStart(int s)
		{
			return m_elements.IndexOf(m_headers[s]);
		}

		public int countInSection(int s)
		{
			if (s >= m_headers.Count)
				return 0;
			int end = s + 1 < m_headers.Count ? sectionStart(s + 1) : m_elements.Count;
			return end - sectionStart(s) - 1;
		}

		public LGVListCell cellInSectionAt(int s, int i)
		{
			return cellAt(sectionStart(s) + 1 + i);
		}

		public void addLastSection(LGVListCell header)
		{
			m_headers.Add(header);
			addLast(header);
		}

		public void removeSection(int s)
		{
			for (int i = countInSection(s); i >= 0; i--)
				remove(sectionStart(s) + i);
			m_headers.RemoveAt(s);
		}

		/// <summary>
		/// An index past the section's end adds the cell last in it.
		/// </summary>
		public void addInSection(LGVListCell c, int s, int i)
		{
			insert(c, sectionStart(s) + 1 + Math.Min(i, countInSection(s)));
		}

		public void addFirstInSection(LGVListCell c, int s)
		{
			addInSection(c, s, 0);
		}

		public void addLastInSection(LGVListCell c, int s)
		{
			addInSection(c, s, countInSection(s));
		}
	}
}
