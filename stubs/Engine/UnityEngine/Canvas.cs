// Stand-in for Unity's Canvas (UI root: sorting and camera)
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Camera worldCamera;
	}
}
