// Stand-in for UnityEngine.Object: Unity's null semantics, Destroy, Instantiate, DontDestroyOnLoad.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate of a plain Object is a MemberwiseClone that shares reference fields with the
	/// original, and of a GameObject it copies no field values; Unity copies serialized data.
	/// </summary>
	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.m_destroyed, bn = (object)b == null || b.m_destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object o)
		{
			return o is Object other ? this == other : o == null && m_destroyed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			if (obj != null)
				Engine.s_destroyLater.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.destroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go != null)
				go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go)
				return GameObject.instantiate(go);
			if (original is Component c)
				return GameObject.instantiate(c.gameObject).m_components[c.gameObject.m_components.IndexOf(c)];
			Object o = (Object)original.MemberwiseClone();
			o.m_destroyed = false;
			return o;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}
	}
}
