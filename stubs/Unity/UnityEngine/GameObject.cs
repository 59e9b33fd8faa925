// Stand-in for UnityEngine.GameObject: components, activity, component look-ups with Unity's rules and placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's GetComponent gives null when the component is missing. Here, on a placeholder
	/// object, a missing concrete component is added and returned, and GetComponentInChildren adds
	/// it on a new child.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_active = true;
		internal bool m_asset;
		internal bool m_placeholder;
		internal bool m_dontDestroy;
		Transform m_transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Engine.s_objects.Add(this);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_active;
		public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool isAsset => transform.root.gameObject.m_asset;
		internal bool live => !m_destroyed && activeInHierarchy && !isAsset;

		public void SetActive(bool value)
		{
			m_active = value;
			if (value)
				Engine.awake(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = add(type);
			if (c is MonoBehaviour b)
				Engine.awake(b);
			return c;
		}

		internal Component add(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)(find(typeof(T)) ?? blank(typeof(T)));
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (c is T t)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			if (all.Length > 0 || !m_placeholder)
				return all.Length > 0 ? all[0] : default(T);
			// On a placeholder the missing component comes on a new blank child, as if the prefab had one.
			return transform.Find(typeof(T).Name).gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			if (includeInactive || activeInHierarchy)
				collect(this, includeInactive, list);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.find(typeof(T)) is Component c)
					return (T)(object)c;
			return (T)(object)blank(typeof(T));
		}

		static void collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.m_active)
				return;
			foreach (Component c in go.m_components)
				if (c is T t)
					list.Add(t);
			foreach (Transform child in go.transform.m_children)
				collect(child.gameObject, includeInactive, list);
		}

		internal Component find(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		Component blank(Type type)
		{
			if (!m_placeholder || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
				return null;
			return AddComponent(type);
		}

		internal static GameObject instantiate(GameObject original)
		{
			GameObject go = clone(original, null);
			Engine.awake(go);
			return go;
		}

		static GameObject clone(GameObject src, Transform parent)
		{
			GameObject go = new GameObject(src.name);
			go.m_active = src.m_active;
			go.m_placeholder = src.m_placeholder;
			go.tag = src.tag;
			go.layer = src.layer;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null)
				t.attach(parent);
			foreach (Component c in src.m_components)
				if (!(c is Transform))
				{
					// Instantiate copies only each component's type and its enabled flag, not the
					// field values that Unity copies, so clones start with default fields.
					Component n = go.add(c.GetType());
					if (c is Behaviour b)
						((Behaviour)n).enabled = b.enabled;
				}
			foreach (Transform child in src.transform.m_children)
				clone(child.gameObject, t);
			return go;
		}
	}
}
