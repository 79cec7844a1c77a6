// Stand-in for UnityEngine's Transform (Unity engine): hierarchy, sibling order and positions in parent space
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		// ---- hierarchy ---------------------------------------------------------------------------

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, null) || p.m_Destroyed)
				p = null;
			if (p == m_Parent)
				return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this)
					throw new InvalidOperationException("SetParent would make " + name + " its own ancestor");
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;

			if (m_Parent != null)
				m_Parent.m_Children.RemoveRef(this);
			else
				World.RemoveRoot(m_GameObject);
			m_Parent = p;
			if (p != null)
			{
				p.m_Children.Add(this);
				if (p.m_GameObject.m_Template != m_GameObject.m_Template)
					World.SetTemplate(this, p.m_GameObject.m_Template);
			}
			else if (!m_GameObject.m_Template)
				World.AddRoot(m_GameObject);

			if (worldPositionStays)
			{
				Quaternion parentRot = p != null ? p.rotation : Quaternion.identity;
				Vector3 parentScale = p != null ? p.lossyScale : Vector3.one;
				m_LocalRotation = Quaternion.Inverse(parentRot) * worldRot;
				m_LocalScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
				position = worldPos;
			}
			if (wasActive != m_GameObject.activeInHierarchy)
				World.RefreshActive(m_GameObject);
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> siblings = m_Parent != null ? m_Parent.m_Children : null;
			if (siblings == null)
			{
				World.SetRootIndex(m_GameObject, index);
				return;
			}
			siblings.RemoveRef(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}


		// Finds a descendant by a relative path of child names ("a/b"), active or not.
		public Transform Find(string path)
		{
			if (path == null)
				return null;
			Transform cur = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform c in cur.m_Children)
					if (c.m_GameObject.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				cur = next;
			}
			return cur;
		}

		public IEnumerator GetEnumerator()
		{
			// A copy, so that the loop body may reparent or destroy children.
			return new List<Transform>(m_Children).GetEnumerator();
		}

		// ---- space -------------------------------------------------------------------------------

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
			set { m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
		}

		// Local point of this transform -> world point.
		internal Vector3 TransformPoint(Vector3 p)
		{
			// TransformPoint and InverseTransformPoint are internal here, while Unity's Transform
			// exposes both as public methods.
			Vector3 inParent = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
			return m_Parent != null ? m_Parent.TransformPoint(inParent) : inParent;
		}

		// World point -> local point of this transform.
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = m_Parent != null ? m_Parent.InverseTransformPoint(p) : p;
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		internal virtual void CopyFrom(Transform other)
		{
			m_LocalPosition = other.m_LocalPosition;
			m_LocalRotation = other.m_LocalRotation;
			m_LocalScale = other.m_LocalScale;
		}
	}
}
