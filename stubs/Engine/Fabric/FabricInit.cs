// Stand-in for Fabric (Fabric, Fabric.Internal): SDK start-up component
using UnityEngine;

namespace Fabric
{
	internal static class NamespaceMarker { }
}

namespace Fabric.Internal
{
	public class FabricInit : MonoBehaviour
	{
		/// <summary>Stand-in only: true once a FabricInit component has woken up.</summary>
		public static bool Started { get; private set; }

		static FabricInit()
		{
			PlayerLoop.Resetting += () => Started = false;
		}

		void Awake()
		{
			Started = true;
			Debug.Log("[Fabric] FabricInit started");
		}
	}
}
