// Stand-in for NGUI's NGUITools: creating, finding and destroying UI objects.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Unlike NGUI, this keeps the prefab's layer, rotation and scale; it sets only the parent and
	/// a zero local position.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		string name = typeof(T).Name;
		GameObject go = new GameObject(name.StartsWith("UI") ? name.Substring(2) : name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go.AddComponent<T>();
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(false))
			depth = Mathf.Max(depth, w.depth);
		T widget = AddChild<T>(go);
		widget.depth = depth + 1;
		return widget;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		return comp != null ? comp : go.AddComponent<T>();
	}

	public static void Destroy(Object obj)
	{
		if (!obj)
			return;
		GameObject go = obj is Transform t ? t.gameObject : obj as GameObject;
		if (go == null)
		{
			Object.Destroy(obj);
			return;
		}
		go.transform.parent = null;
		Object.Destroy(go);
	}

	public static T[] FindActive<T>() where T : Component
	{
		List<T> list = new List<T>();
		foreach (GameObject root in Engine.roots())
			list.AddRange(root.GetComponentsInChildren<T>(false));
		return list.ToArray();
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T[] found = t.gameObject.GetComponents<T>();
			if (found.Length > 0)
				return found[0];
		}
		return null;
	}

	public static string GetHierarchy(GameObject obj)
	{
		if (obj == null)
			return "";
		string path = obj.name;
		for (Transform t = obj.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}
}
