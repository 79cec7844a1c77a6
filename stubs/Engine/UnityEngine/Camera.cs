// Stand-in for Unity's Camera: an orthographic mapping between screen pixels and world space
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		// The screen of a portrait phone.
		public int pixelWidth = 1080;
		public int pixelHeight = 1920;

		// The first live enabled camera named "Main Camera" (Unity's MainCamera tag), else the first
		// live enabled one.
		public static Camera main {
			get {
				Camera first = null;
				foreach (Camera camera in FindObjectsOfType<Camera>()) {
					if (!camera.enabled || !camera.gameObject.activeInHierarchy) {
						continue;
					}
					if (camera.gameObject.name == "Main Camera" || camera.gameObject.name == "MainCamera") {
						return camera;
					}
					if (first == null) {
						first = camera;
					}
				}
				return first;
			}
		}

		public Rect pixelRect {
			get { return new Rect(0f, 0f, pixelWidth, pixelHeight); }
		}

		private float UnitsPerPixel {
			get { return 2f * orthographicSize / pixelHeight; }
		}

		// Screen (pixels, z = distance in front of the camera) to world; the camera looks along +z.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 origin = transform.position;
			return new Vector3(origin.x + (position.x - 0.5f * pixelWidth) * UnitsPerPixel,
				origin.y + (position.y - 0.5f * pixelHeight) * UnitsPerPixel,
				origin.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 origin = transform.position;
			return new Vector3((position.x - origin.x) / UnitsPerPixel + 0.5f * pixelWidth,
				(position.y - origin.y) / UnitsPerPixel + 0.5f * pixelHeight,
				position.z - origin.z);
		}
	}
}
