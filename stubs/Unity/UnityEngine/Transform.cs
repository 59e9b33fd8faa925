// Stand-in for UnityEngine.Transform: the hierarchy (children in order) with position and scale (rotation is kept, not applied).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Position and scale pass through the parent chain, but rotation never does, unlike Unity. On
	/// a placeholder, Find creates each missing child as a new placeholder, where Unity returns
	/// null.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal Transform() { }

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root => m_parent == null ? this : m_parent.root;
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.localToWorldMatrix.MultiplyPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				Matrix4x4 m = localToWorldMatrix;
				return new Vector3(m.m00, m.m11, m.m22);
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return m_parent == null ? m : m_parent.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			detach();
			if (p != null)
				attach(p);
			if (worldPositionStays)
			{
				position = pos;
				Vector3 s = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(div(scale.x, s.x), div(scale.y, s.y), div(scale.z, s.z));
			}
			Engine.awake(gameObject);
		}

		static float div(float a, float b) => b == 0 ? a : a / b;

		internal void attach(Transform p)
		{
			m_parent = p;
			p.m_children.Add(this);
		}

		internal void detach()
		{
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = null;
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = t.m_children.Find(c => c.name == part);
				if (next == null && t.gameObject.m_placeholder)
				{
					GameObject go = new GameObject(part);
					go.m_placeholder = true;
					go.transform.attach(t);
					Engine.awake(go);
					next = go.transform;
				}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string n) => Find(n);

		public void SetAsFirstSibling()
		{
			if (m_parent == null)
				return;
			m_parent.m_children.Remove(this);
			m_parent.m_children.Insert(0, this);
		}
	}
}
