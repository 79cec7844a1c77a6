// Stand-in for UnityEngine's GameObject (Unity engine)
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		// Part of a prefab template (Resources / bundles): not in the scene, never gets lifecycle calls.
		internal bool m_Template;
		// For a template root: whether instances start active.
		internal bool m_TemplateActive = true;
		internal bool m_DontDestroyOnLoad;

		/// <summary>
		/// A plain field that keeps any int, whereas Unity's layer property accepts only 0 to 31
		/// and logs an error for other values.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false, false)
		{
		}

		internal GameObject(string name, bool template, bool rectTransform)
		{
			this.name = name;
			m_Template = template;
			Transform t = rectTransform ? new RectTransform() : new Transform();
			t.m_GameObject = this;
			m_Components.Add(t);
			if (!template)
				World.AddRoot(this);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Template || m_Destroyed)
					return false;
				for (Transform t = transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			World.RefreshActive(this);
		}

		// ---- components --------------------------------------------------------------------------

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed)
				throw new InvalidOperationException("AddComponent on a destroyed GameObject " + name);
			if (componentType == typeof(RectTransform))
			{
				World.MakeRectTransform(this);
				return transform;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
				throw new InvalidOperationException("A GameObject has one Transform");
			Component c = CreateComponent(componentType);
			if (!m_Template)
				World.ComponentAdded(c);
			return c;
		}

		// Creates the component without lifecycle calls (prefab building and cloning).
		internal Component CreateComponent(Type componentType)
		{
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
				throw new ArgumentException("Cannot add component of type " + componentType);
			foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
			{
				foreach (Type required in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (required == null)
						continue;
					if (required == typeof(RectTransform))
						World.MakeRectTransform(this);
					else if (!typeof(Transform).IsAssignableFrom(required) && GetComponent(required) == null)
					{
						Component dep = CreateComponent(required);
						if (!m_Template)
							World.ComponentAdded(dep);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list, false);
			return list.ToArray();
		}

		static bool Collect<T>(Transform t, bool includeInactive, List<T> list, bool firstOnly)
		{
			GameObject go = t.m_GameObject;
			if (!includeInactive && !go.activeInHierarchy)
				return false;
			foreach (Component c in go.m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					list.Add((T)(object)c);
					if (firstOnly)
						return true;
				}
			}
			foreach (Transform child in t.m_Children)
				if (Collect(child, includeInactive, list, firstOnly) && firstOnly)
					return true;
			return false;
		}

		// ---- find --------------------------------------------------------------------------------

		// Active objects only; a name with '/' is a path ("/Root/Child" from a root, "A/B" from any object A).
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject root in World.Roots())
			{
				GameObject found = FindIn(root.transform, parts, fromRoot);
				if (found != null)
					return found;
			}
			return null;
		}

		static GameObject FindIn(Transform t, string[] parts, bool onlyHere)
		{
			if (!t.m_GameObject.activeInHierarchy)
				return null;
			if (t.m_GameObject.name == parts[0])
			{
				Transform cur = t;
				for (int i = 1; i < parts.Length && cur != null; i++)
				{
					Transform next = null;
					foreach (Transform c in cur.m_Children)
						if (c.m_GameObject.name == parts[i] && c.m_GameObject.activeInHierarchy)
						{
							next = c;
							break;
						}
					cur = next;
				}
				if (cur != null)
					return cur.m_GameObject;
			}
			if (onlyHere)
				return null;
			foreach (Transform c in new List<Transform>(t.m_Children))
			{
				GameObject found = FindIn(c, parts, false);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
