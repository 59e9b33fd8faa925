using System;
using System.Collections;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

/// <summary>
/// Base of the NGUI views and scenes: LGObject's helper API for a MonoBehaviour. Events are signed
/// with owner = this. Unity's Start runs onStart; onCreate, onUpdate and onDestroy are hooks that
/// the derived bases call.
/// </summary>
public class LGVObject : MonoBehaviour
{
	protected int m_uniqueId = LGObject.useNextId();

	public Action<LGVObject> onRotateBegin;
	public Action<LGVObject> onRotateEnd;
	public Action<LGVObject> onMoveEnd;

	// The view T of a prefab added to the placeholder at its size (the avatar, flag, image... factories).
	protected static T placed<T>(UIWidget placeholder, string prefab) where T : Component
	{
		GameObject go = NGUITools.AddChild(placeholder.gameObject, Resources.Load(LGApplication.getPathToPrefab(prefab)) as GameObject);
		UIWidget widget = go.GetComponent<UIWidget>();
		widget.width = placeholder.width;
		widget.height = placeholder.height;
		return go.GetComponent<T>();
	}

	void Start()
	{
		onStart();
	}

	void OnDestroy()
	{
		eventUnsignAll();
	}

	public virtual void onStart()
	{
	}

	protected virtual void onCreate()
	{
	}

	protected virtual void onDestroy()
	{
	}

	public virtual void onUpdate()
	{
	}

	/// <summary>
	/// The first descendant with that object name, inactive ones included; else transform.Find,
	/// which makes the child on a placeholder.
	/// </summary>
	public T find<T>(string name) where T : Component
	{
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
			if (t != transform && t.name == name)
				return t.GetComponent<T>();
		Transform child = transform.Find(name);
		return child != null ? child.GetComponent<T>() : null;
	}

	public T find<T>() where T : Component
	{
		T[] all = GetComponentsInChildren<T>(true);
		return all.Length > 0 ? all[0] : GetComponentInChildren<T>();
	}

	public T[] finds<T>() where T : Component
	{
		return GetComponentsInChildren<T>(true);
	}

	public virtual void hide()
	{
		gameObject.SetActive(false);
	}

	public virtual void unHide()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Re-bases the child widgets' depths so the lowest one sits just above depth.
	/// </summary>
	public void setSubviewHeight(int depth)
	{
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		int min = int.MaxValue;
		foreach (UIWidget w in widgets)
			if (w.transform != transform)
				min = Math.Min(min, w.depth);
		foreach (UIWidget w in widgets)
			if (w.transform != transform)
				w.depth += depth + 1 - min;
	}

	public GameObject addSubview(UnityEngine.Object prefab)
	{
		return NGUITools.AddChild(gameObject, prefab as GameObject);
	}

	public void removeChild(LGVObject child)
	{
		NGUITools.Destroy(child.gameObject);
	}

	/// <summary>
	/// The turn itself is visual; onRotateEnd fires once delay and duration (seconds) have passed.
	/// </summary>
	public void rotate2(float angle, float duration, float delay)
	{
		StartCoroutine(rotation(duration + delay));
	}

	IEnumerator rotation(float time)
	{
		for (float t = 0; t < time; t += Time.deltaTime)
			yield return null;
		if (onRotateEnd != null)
			onRotateEnd(this);
	}

	public string localizable(string name)
	{
		return LGApplication.app().localizator().text(name);
	}

	public string localizable(string name, string empty)
	{
		return LGApplication.app().localizator().text(name, empty);
	}

	public LGEventSchedule eventSchedule(string name, long count, long period, long delay, object data)
	{
		return LGApplication.app().manager().eventSchedule(this, name, count, period, delay, data);
	}

	public bool eventUnschedule(string name)
	{
		return LGApplication.app().manager().eventUnschedule(this, name);
	}

	public LGEvent eventSend(string name, object data, long error)
	{
		return LGApplication.app().manager().eventSend(this, name, data, error);
	}

	public bool eventSign(string name, Action<LGEvent> action)
	{
		return LGApplication.app().manager().eventSign(this, name, action);
	}

	public bool eventUnsign(string name, Action<LGEvent> action)
	{
		return LGApplication.app().manager().eventUnsign(this, name, action);
	}

	public bool eventUnsignAll()
	{
		return LGApplication.app().manager().eventUnsignAll(this) > 0;
	}

	protected void logMsg(string log)
	{
		LGApplication.log(GetType().Name + " (" + m_uniqueId + ")", log);
	}
}
