// Stand-in for UnityEngine's Input and KeyCode (Unity engine); keys are pressed by the stand-in-only Input.PressKey
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		static readonly object s_Lock = new object();
		static HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key)
		{
			lock (s_Lock)
				return s_Down.Contains(key);
		}

		// Stand-in only: GetKeyDown(key) is true during the next frame only.
		public static void PressKey(KeyCode key)
		{
			lock (s_Lock)
				s_Pressed.Add(key);
		}

		internal static void BeginFrame()
		{
			lock (s_Lock)
			{
				s_Down = s_Pressed;
				s_Pressed = new HashSet<KeyCode>();
			}
		}

		internal static void EndFrame()
		{
			lock (s_Lock)
				s_Down = new HashSet<KeyCode>();
		}

		internal static void Reset()
		{
			lock (s_Lock)
			{
				s_Pressed = new HashSet<KeyCode>();
				s_Down = new HashSet<KeyCode>();
			}
		}
	}
}
