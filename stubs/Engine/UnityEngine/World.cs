// Stand-in for the Unity engine's scene object registry, activation and destruction (Unity engine internals)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class World
	{
		static readonly List<GameObject> s_Roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();

		// ---- roots -------------------------------------------------------------------------------

		internal static void AddRoot(GameObject go)
		{
			if (!s_Roots.ContainsRef(go))
				s_Roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			s_Roots.RemoveRef(go);
		}

		internal static void SetRootIndex(GameObject go, int index)
		{
			if (!s_Roots.RemoveRef(go))
				return;
			s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), go);
		}

		internal static List<GameObject> Roots()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_Roots)
				if (!go.m_Destroyed)
					list.Add(go);
			return list;
		}

		// Active scene objects (or their components) of the type, depth first.
		internal static IEnumerable<Object> EnumerateActive(Type type)
		{
			// Unity guarantees no order for such searches; this stub's order follows root order.
			foreach (GameObject root in Roots())
				foreach (Object o in EnumerateActive(root.transform, type))
					yield return o;
		}

		static IEnumerable<Object> EnumerateActive(Transform t, Type type)
		{
			GameObject go = t.m_GameObject;
			if (!go.activeInHierarchy)
				yield break;
			if (type.IsInstanceOfType(go))
				yield return go;
			foreach (Component c in go.m_Components.ToArray())
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					yield return c;
			foreach (Transform child in t.m_Children.ToArray())
				foreach (Object o in EnumerateActive(child, type))
					yield return o;
		}

		// ---- lifecycle ---------------------------------------------------------------------------

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
				return;
			s_Behaviours.Add(mb);
			mb.Activate();
		}

		// After activeSelf or the parent changed: Awake/OnEnable or OnDisable through the subtree.
		internal static void RefreshActive(GameObject go)
		{
			if (go.m_Template || go.m_Destroyed)
				return;
			if (go.activeInHierarchy)
				ActivateTree(go);
			else
				DeactivateTree(go);
		}

		static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.activeInHierarchy)
					return;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
					mb.Activate();
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.m_Parent == go.transform && child.m_GameObject.activeInHierarchy)
					ActivateTree(child.m_GameObject);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed)
					mb.Deactivate();
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				DeactivateTree(child.m_GameObject);
		}

		// A template subtree moved under a scene object (or back): it joins (leaves) the scene.
		internal static void SetTemplate(Transform t, bool template)
		{
			GameObject go = t.m_GameObject;
			go.m_Template = template;
			foreach (Component c in go.m_Components)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !template && !s_Behaviours.ContainsRef(mb))
					s_Behaviours.Add(mb);
			}
			foreach (Transform child in t.m_Children)
				SetTemplate(child, template);
		}

		// The object's Transform becomes a RectTransform (UI components need one).
		internal static void MakeRectTransform(GameObject go)
		{
			Transform old = go.transform;
			if (old is RectTransform)
				return;
			RectTransform rt = new RectTransform();
			rt.m_GameObject = go;
			rt.CopyFrom(old);
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null)
			{
				int i = old.m_Parent.m_Children.IndexOfRef(old);
				old.m_Parent.m_Children[i] = rt;
			}
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = rt;
				rt.m_Children.Add(child);
			}
			old.m_Children.Clear();
			go.m_Components[0] = rt;
			old.m_Destroyed = true;
		}

		// ---- destruction -------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			float due = delay > 0f ? Time.time + delay : float.NegativeInfinity;
			for (int i = 0; i < s_PendingDestroys.Count; i++)
			{
				if (ReferenceEquals(s_PendingDestroys[i].Key, obj))
				{
					if (due < s_PendingDestroys[i].Value)
						s_PendingDestroys[i] = new KeyValuePair<Object, float>(obj, due);
					return;
				}
			}
			s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, due));
		}

		// End of frame: destroys whose time has come.
		internal static void ProcessDestroys()
		{
			List<Object> due = new List<Object>();
			float now = Time.time;
			s_PendingDestroys.RemoveAll(p =>
			{
				if (p.Value <= now || p.Key.m_Destroyed)
				{
					due.Add(p.Key);
					return true;
				}
				return false;
			});
			foreach (Object o in due)
				if (!o.m_Destroyed)
					DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (!go.m_Template)
				{
					DeactivateTree(go);
					SendOnDestroy(go.transform);
				}
				Transform t = go.transform;
				if (t.m_Parent != null)
					t.m_Parent.m_Children.RemoveRef(t);
				else
					s_Roots.RemoveRef(go);
				MarkDestroyed(t);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.Deactivate();
					if (mb.m_Awoken)
						mb.Send("OnDestroy");
					s_Behaviours.RemoveRef(mb);
				}
				if (c.m_GameObject != null)
					c.m_GameObject.m_Components.RemoveRef(c);
				c.m_Destroyed = true;
				return;
			}
			// Other objects, such as assets, are only flagged here; nothing is freed as Unity
			// would.
			obj.m_Destroyed = true;
		}

		static void SendOnDestroy(Transform t)
		{
			foreach (Component c in t.m_GameObject.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_Awoken && !mb.m_Destroyed)
					mb.Send("OnDestroy");
			}
			foreach (Transform child in t.m_Children.ToArray())
				SendOnDestroy(child);
		}

		static void MarkDestroyed(Transform t)
		{
			GameObject go = t.m_GameObject;
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components)
			{
				c.m_Destroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
					s_Behaviours.RemoveRef(mb);
			}
			foreach (Transform child in t.m_Children)
				MarkDestroyed(child);
		}

		// ---- scenes ------------------------------------------------------------------------------

		// Destroys every root object not kept by DontDestroyOnLoad.
		internal static void UnloadScene()
		{
			foreach (GameObject root in Roots())
				if (!root.m_DontDestroyOnLoad)
					DestroyNow(root);
		}

		// Stand-in reset: everything gone, no callbacks.
		internal static void Clear()
		{
			foreach (GameObject root in s_Roots)
				MarkDestroyed(root.transform);
			s_Roots.Clear();
			s_Behaviours.Clear();
			s_PendingDestroys.Clear();
		}
	}

	// List lookups by reference: a destroyed Object equals null (and every other destroyed Object).
	internal static class RefList
	{
		internal static int IndexOfRef<T>(this List<T> list, T item) where T : class
		{
			for (int i = 0; i < list.Count; i++)
				if (ReferenceEquals(list[i], item))
					return i;
			return -1;
		}

		internal static bool ContainsRef<T>(this List<T> list, T item) where T : class
		{
			return list.IndexOfRef(item) >= 0;
		}

		internal static bool RemoveRef<T>(this List<T> list, T item) where T : class
		{
			int i = list.IndexOfRef(item);
			if (i < 0)
				return false;
			list.RemoveAt(i);
			return true;
		}
	}
}
