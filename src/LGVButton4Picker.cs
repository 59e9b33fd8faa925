/*
 * A picker with four buttons: setActions stores one Action per button and each onButtonNTouch
 * calls the one at its index.
 */
using System;
using UnityEngine;

public class LGVButton4Picker : LGVPickerBase
{
	/// <summary>
	/// Until setActions runs, every slot is null.
	/// </summary>
	protected Action[] m_actions = new Action[4];

	public void setActions(Action b1, Action b2, Action b3, Action b4)
	{
		// The whole array is replaced; b1 to b4 map to Button1 to Button4 in order.
		m_actions = new Action[] { b1, b2, b3, b4 };
	}

	public void setButton1Label(string s) { find<UILabel>("Button1").text = s; }
	public void setButton2Label(string s) { find<UILabel>("Button2").text = s; }
	public void setButton3Label(string s) { find<UILabel>("Button3").text = s; }
	public void setButton4Label(string s) { find<UILabel>("Button4").text = s; }

	public void onButton1Touch() { m_actions[0](); }
	public void onButton2Touch() { m_actions[1](); }
	public void onButton3Touch() { m_actions[2](); }
	public void onButton4Touch() { m_actions[3](); }
}
