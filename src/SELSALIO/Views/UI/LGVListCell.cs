using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Views.UI
{
	/// <summary>
	/// A list cell. load() adds the cell prefab under the list's grid; the concrete cell then calls
	/// create(helper), which ties it to the list and sizes it.
	/// </summary>
	public class LGVListCell : LGVObject
	{
		protected LGVList m_owner;

		public int width
		{
			get { return GetComponent<UIWidget>().width; }
			set { GetComponent<UIWidget>().width = value; }
		}

		public int height
		{
			get { return GetComponent<UIWidget>().height; }
			set { GetComponent<UIWidget>().height = value; }
		}

		public static LGVListCellHelper load(LGVList owner, string prefab)
		{
			GameObject go = Resources.Load(LGApplication.getPathToPrefab(prefab)) as GameObject;
			GameObject cell = NGUITools.AddChild(owner.view().gameObject, go);
			LGVListCellHelper helper = NGUITools.AddMissingComponent<LGVListCellHelper>(cell);
			helper.m_owner = owner;
			helper.m_prefab = cell.name;
			return helper;
		}

		public void create(LGVListCellHelper helper)
		{
			m_owner = helper.m_owner;
			m_owner.onCreateCell(this);
		}
	}
}
