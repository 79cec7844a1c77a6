// Stand-in for UnityEngine's MonoBehaviour (Unity engine): script lifecycle messages found by reflection
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_OnEnableCalled;
		internal bool m_Started;

		// Awake (once) and OnEnable when the object is active in the hierarchy.
		internal void Activate()
		{
			if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
				return;
			if (!m_Awoken)
			{
				m_Awoken = true;
				Send("Awake");
				if (m_Destroyed || !m_GameObject.activeInHierarchy)
					return;
			}
			if (m_Enabled && !m_OnEnableCalled)
			{
				m_OnEnableCalled = true;
				Send("OnEnable");
			}
		}

		internal void Deactivate()
		{
			if (m_OnEnableCalled)
			{
				m_OnEnableCalled = false;
				Send("OnDisable");
			}
		}

		internal void RefreshEnabled()
		{
			if (m_Enabled)
				Activate();
			else
				Deactivate();
		}

		// ---- messages by reflection --------------------------------------------------------------

		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMessage(Type type, string message)
		{
			MethodInfo found;
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue((type, message), out found))
					return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == message && !m.IsAbstract && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
					{
						found = m;
						break;
					}
				}
				if (found != null)
					break;
			}
			lock (s_Methods)
				s_Methods[(type, message)] = found;
			return found;
		}

		internal void Send(string message, params object[] args)
		{
			MethodInfo m = FindMessage(GetType(), message);
			if (m == null)
				return;
			object[] callArgs = m.GetParameters().Length == 0 ? null : (args.Length > 0 ? args : new object[] { null });
			try
			{
				// The return value is dropped. A message declared as IEnumerator, such as a
				// coroutine Start that Unity would run, therefore executes none of its body here.
				m.Invoke(this, callArgs);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}
	}
}
