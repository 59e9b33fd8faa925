/*
 * Closes the open picker modal, which is looked up by the base type LGVPickerBase.
 */
using UnityEngine;
using SELSALIO.Common;

public class LGVPickerBase : LGVObject
{
	public void onCloseTouch()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVPickerBase), true);
	}
}
