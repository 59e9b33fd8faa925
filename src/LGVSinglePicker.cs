/*
 * Shows one item at a time in the label "Item". Keys and values are copied into aligned lists,
 * because a Dictionary enumerates Keys and Values in the same order. Prev and Next stop at the
 * ends instead of wrapping, and an unknown selectedItem keeps the current index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wheel of items: Prev/Next move the choice shown in the label "Item", Done hands back (text, key) and closes.
/// </summary>
public class LGVSinglePicker : LGVPickerBase
{
	protected List<string> m_keys = new List<string>();
	protected List<string> m_values = new List<string>();
	protected int m_index;
	protected Action<string, string> m_onSelect;

	public void setItems(Dictionary<string, string> items, Action<string, string> onSelect)
	{
		m_keys = new List<string>(items.Keys);
		m_values = new List<string>(items.Values);
		m_onSelect = onSelect;
		m_index = 0;
		showItem();
	}

	public string selectedItem
	{
		set
		{
			int i = m_keys.IndexOf(value);
			if (i >= 0)
				m_index = i;
			showItem();
		}
	}

	public void onPrevTouch()
	{
		if (m_index > 0)
			m_index--;
		showItem();
	}

	public void onNextTouch()
	{
		if (m_index < m_keys.Count - 1)
			m_index++;
		showItem();
	}

	public void onDoneTouch()
	{
		onCloseTouch();
		// The picker closes before the choice is reported. An empty list reports nothing.
		if (m_onSelect != null && m_keys.Count > 0)
			m_onSelect(m_values[m_index], m_keys[m_index]);
	}

	protected void showItem()
	{
		if (m_keys.Count > 0)
			find<UILabel>("Item").text = m_values[m_index];
	}
}
