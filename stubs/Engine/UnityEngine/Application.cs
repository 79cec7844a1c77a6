// Stand-in for UnityEngine's Application and RuntimePlatform (Unity engine)
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		public static event LogCallback logMessageReceived;

		/// <summary>
		/// The platform is picked from the host OS, so only the three desktop players can come
		/// back, whereas Unity reports the platform the player was built for, such as Android or
		/// IPhonePlayer.
		/// </summary>
		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
					return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
					return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		/// <summary>
		/// The URL is only printed, whereas Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("[OpenURL] " + url);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			Console.WriteLine("[ExternalCall] " + functionName + "(" + string.Join(", ", args ?? new object[0]) + ")");
		}

		public static void ExternalEval(string script)
		{
			Console.WriteLine("[ExternalEval] " + script);
		}

		// No advertising identifier on this machine: the callback gets an empty id on a later frame.
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
		{
			if (delegateMethod == null)
				return false;
			PlayerLoop.RunOnMainThread(() => delegateMethod("", false, "no advertising identifier on this platform"));
			return true;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler == null)
				return;
			// As in Unity, handlers hear of other threads' messages on the main thread.
			if (!PlayerLoop.OnMainThread)
			{
				PlayerLoop.RunOnMainThread(() => RaiseLog(condition, stackTrace, type));
				return;
			}
			foreach (Delegate d in handler.GetInvocationList())
			{
				try
				{
					((LogCallback)d)(condition, stackTrace, type);
				}
				catch (Exception e)
				{
					lock (typeof(Application))
						Console.WriteLine("[Exception in logMessageReceived handler] " + e);
				}
			}
		}
	}
}
