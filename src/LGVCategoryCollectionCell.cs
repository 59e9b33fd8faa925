/*
 * A lobby tile made from one of two prefabs, both with this component; setDelegate stores the
 * touch action that onTouch calls.
 */
using System;
using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// A lobby tile: its name, icon, online count and the action of a touch.
/// </summary>
public class LGVCategoryCollectionCell : LGVObject
{
	protected Action m_delegate;

	public static LGVCategoryCollectionCell categoryTCollectionCell(UIWidget parent)
	{
		return cell(parent, "LGVCategoryTCollectionCell");
	}

	public static LGVCategoryCollectionCell categoryCollectionCell(UIWidget parent)
	{
		return cell(parent, "LGVCategoryCollectionCell");
	}

	protected static LGVCategoryCollectionCell cell(UIWidget parent, string prefab)
	{
		// The prefab is instantiated as a child of parent, and the component is read from the new
		// object.
		GameObject go = NGUITools.AddChild(parent.gameObject, Resources.Load(LGApplication.getPathToPrefab(prefab)) as GameObject);
		return go.GetComponent<LGVCategoryCollectionCell>();
	}

	public void setName(string s)
	{
		find<UILabel>("Name").text = s;
	}

	public void setSprite(string s)
	{
		find<UISprite>("Icon").spriteName = s;
	}

	public void setCount(string s)
	{
		find<UILabel>("Count").text = s;
	}

	public void displayIconInfo(bool b)
	{
		// Shows or hides the whole Count label, not only its text.
		find<UILabel>("Count").gameObject.SetActive(b);
	}

	public void setDelegate(Action a)
	{
		m_delegate = a;
	}

	public void onTouch()
	{
		// A tile without a delegate ignores touches.
		if (m_delegate != null)
			m_delegate();
	}
}
