using UnityEngine;

namespace SELSALIO.Views.UI
{
	/// <summary>
	/// Put on a loaded cell's root: the list it belongs to and the prefab it came from.
	/// </summary>
	public class LGVListCellHelper : MonoBehaviour
	{
		public LGVList m_owner;
		public string m_prefab;
	}
}
