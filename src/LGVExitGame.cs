/*
 * A quit confirmation modal: Yes quits the application, No hides the modal registered under
 * LGVExitGame's type.
 */
using UnityEngine;
using SELSALIO.Common;

public class LGVExitGame : LGVObject
{
	public void setTitleCaption(string s) { find<UILabel>("Title").text = s; }
	public void setButtonNoCaption(string s) { find<UILabel>("No").text = s; }
	public void setButtonYesCaption(string s) { find<UILabel>("Yes").text = s; }

	public void onYesTouch()
	{
		Application.Quit();
	}

	public void onNoTouch()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVExitGame), true);
	}
}
