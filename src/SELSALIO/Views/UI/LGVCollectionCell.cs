/*
 * A collection cell type that adds nothing to the selectable list cell.
 */
using UnityEngine;
using com.elrinex.lib;
using SELSALIO.Common.Events;

namespace SELSALIO.Views.UI
{
	public class LGVCollectionCell : LGVListSelectableCell
	{
#region Constructor
		public LGVCollectionCell() {
		}
#endregion
	}
}
