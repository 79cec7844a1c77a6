// Stand-in for the Unity engine's player loop; stand-in-only API that tests and the player use to run frames
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		static readonly ConcurrentQueue<Action> s_MainThread = new ConcurrentQueue<Action>();
		static int s_MainThreadId = -1;

		// False on a thread other than the one running the frames.
		internal static bool OnMainThread
		{
			get { return s_MainThreadId == -1 || s_MainThreadId == Environment.CurrentManagedThreadId; }
		}

		// Raised each frame after the Updates (Time already advanced).
		public static event Action AfterUpdate;

		// Raised at the end of Reset so that other stand-ins clear their static state.
		public static event Action Resetting;

		// Thread-safe: the action runs at the start of the next Frame.
		public static void RunOnMainThread(Action a)
		{
			if (a != null)
				s_MainThread.Enqueue(a);
		}

		// One frame: time, main-thread actions, Starts, Updates, AfterUpdate, delayed destroys, scene load.
		public static void Frame(float deltaTime)
		{
			s_MainThreadId = Environment.CurrentManagedThreadId;
			Time.Advance(deltaTime);
			Input.BeginFrame();

			int n = s_MainThread.Count;
			for (int i = 0; i < n; i++)
			{
				Action a;
				if (!s_MainThread.TryDequeue(out a))
					break;
				Guard(a);
			}

			// Starts: behaviours started during this phase (or created by a Start) start too.
			for (int pass = 0; pass < 100; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in World.s_Behaviours.ToArray())
				{
					if (mb.m_Destroyed || mb.m_Started || !mb.m_OnEnableCalled)
						continue;
					mb.m_Started = true;
					any = true;
					mb.Send("Start");
				}
				if (!any)
					break;
			}

			foreach (MonoBehaviour mb in World.s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Started || !mb.m_OnEnableCalled)
					continue;
				mb.Send("Update");
			}

			Action after = AfterUpdate;
			if (after != null)
			{
				foreach (Delegate d in after.GetInvocationList())
					Guard((Action)d);
			}

			World.ProcessDestroys();
			SceneManager.ProcessPendingLoad();
			Input.EndFrame();
		}

		// While the application is paused no frame runs, but real time passes (Time.realtimeSinceStartup).
		public static void PassTime(float seconds)
		{
			Time.PassRealTime(seconds);
		}

		// Calls OnApplicationPause(paused) on every live MonoBehaviour.
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in World.s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken)
					mb.Send("OnApplicationPause", paused);
		}

		// Clean engine for tests: no objects (no callbacks), empty queues, Time at 0, no active scene,
		// PlayerPrefs re-read from PlayerPrefs.DataFolder; then Resetting for the other stand-ins.
		public static void Reset()
		{
			World.Clear();
			Action ignored;
			while (s_MainThread.TryDequeue(out ignored)) { }
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			Resources.ClearCache();
			PlayerPrefs.Reload();
			Action r = Resetting;
			if (r != null)
				r();
		}

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
