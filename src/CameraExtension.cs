/*
 * Measures how many world units one screen pixel spans at depth z by projecting two horizontally
 * adjacent screen points into the world, and gives the inverse as pixels per unit.
 */
using UnityEngine;

public static class CameraExtension {
	public static float UnitsPerPixel(this Camera cam, float z) {
		Vector3 worldPos1 = cam.ScreenToWorldPoint(Vector3.zero + new Vector3(0, 0, z));
		Vector3 worldPos2 = cam.ScreenToWorldPoint(Vector3.right + new Vector3(0, 0, z));
		return Vector3.Distance(worldPos1, worldPos2);
	}

	public static float PixelsPerUnit(this Camera cam, float z) {
		return 1.0f / cam.UnitsPerPixel(z);
	}
}
