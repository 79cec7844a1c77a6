// Stand-in for Fabric Crashlytics (Fabric.Internal.Crashlytics): crash reporting start-up component
using UnityEngine;

namespace Fabric.Internal.Crashlytics
{
	public class CrashlyticsInit : MonoBehaviour
	{
		/// <summary>Stand-in only: true once a CrashlyticsInit component has woken up.</summary>
		public static bool Started { get; private set; }

		static CrashlyticsInit()
		{
			PlayerLoop.Resetting += () => Started = false;
		}

		void Awake()
		{
			Started = true;
			Debug.Log("[Crashlytics] CrashlyticsInit started");
		}
	}
}
