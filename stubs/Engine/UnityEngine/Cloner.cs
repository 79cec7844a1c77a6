// Stand-in for the Unity engine's object cloning behind Object.Instantiate (Unity engine internals)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly object Skip = new object();

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component)
				srcGo = ((Component)original).gameObject;
			if (srcGo == null)
				return CloneAsset(original);

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(srcGo, map, pairs);
			bool templateRoot = srcGo.m_Template && srcGo.transform.m_Parent == null;
			clone.m_ActiveSelf = templateRoot ? srcGo.m_TemplateActive : srcGo.m_ActiveSelf;
			clone.name = srcGo.name + "(Clone)";

			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				Behaviour sb = p.Key as Behaviour;
				if (sb != null)
					((Behaviour)p.Value).m_Enabled = sb.m_Enabled;
				CopyFields(p.Key, p.Value, map, 0);
			}

			// The clone joins the scene as a root, then goes under its parent, then wakes up.
			World.SetTemplate(clone.transform, false);
			World.AddRoot(clone);
			if (parent != null)
				clone.transform.SetParent(parent, worldSpace);
			if (position.HasValue)
				clone.transform.position = position.Value;
			if (rotation.HasValue)
				clone.transform.rotation = rotation.Value;
			World.RefreshActive(clone);

			if (original is Component)
			{
				object c;
				return map.TryGetValue(original, out c) ? (Object)c : null;
			}
			return clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, true, src.transform is RectTransform);
			dst.layer = src.layer;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.transform.CopyFrom(src.transform);
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = dst;
				dst.m_Components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject d = CloneTree(child.m_GameObject, map, pairs);
				d.transform.m_Parent = dst.transform;
				dst.transform.m_Children.Add(d.transform);
			}
			return dst;
		}

		// Sprites, materials, textures...: a shallow copy.
		static Object CloneAsset(Object original)
		{
			// Lists, arrays and other reference fields are shared with the original, whereas
			// Unity's copy of an asset gets its own serialized data.
			MethodInfo mc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			Object copy = (Object)mc.Invoke(original, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Copies the fields Unity would serialize (public or [SerializeField]); components of the
		// engine stand-ins copy all their fields. References into the cloned hierarchy are remapped.
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					object v = CloneValue(f.GetValue(src), f.FieldType, map, engineType, depth);
					if (v != Skip)
						f.SetValue(dst, v);
				}
			}
		}

		static object CloneValue(object v, Type type, Dictionary<object, object> map, bool engineType, int depth)
		{
			// Delegate and UnityEvent fields keep whatever the new component's constructor gave
			// them, whereas Unity copies a UnityEvent's persistent listeners along with the other
			// serialized fields.
			if (typeof(Delegate).IsAssignableFrom(type) || IsUnityEvent(type))
				return Skip;
			// A null field stays null in the copy, whereas Unity's serializer has no null for
			// fields of a user [Serializable] class and gives the clone a fresh instance there.
			if (v == null)
				return null;
			if (v is Object)
			{
				object mapped;
				return map.TryGetValue(v, out mapped) ? mapped : v;
			}
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || vt.IsValueType || v is string)
				return v;
			if (depth > 8)
				return Skip;
			if (vt.IsArray)
			{
				Array a = (Array)v;
				Type et = vt.GetElementType();
				Array copy = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CloneValue(a.GetValue(i), et, map, engineType, depth + 1);
					if (e == Skip)
						return engineType ? v : Skip;
					copy.SetValue(e, i);
				}
				return copy;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v)
				{
					object e = CloneValue(item, et, map, engineType, depth + 1);
					if (e == Skip)
						return engineType ? v : Skip;
					copy.Add(e);
				}
				return copy;
			}
			if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.IsClass)
			{
				object copy = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(vt, true)
					: RuntimeHelpers.GetUninitializedObject(vt);
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return engineType ? v : Skip;
		}

		static bool IsUnityEvent(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				if (t.Namespace == "UnityEngine.Events")
					return true;
			return false;
		}
	}
}
