using UnityEngine;

public static class bbCameraUtility {

	/// <summary>
	/// Where the main camera's mouse ray meets the plane of that normal at that distance from the
	/// origin; false with no main camera or when the ray misses.
	/// </summary>
	public static bool MouseOnPlane(out Vector3 argPoint, Vector3 argNormal, float argDistance) {
		argPoint = Vector3.zero;
		Camera camera = Camera.main;
		if (camera == null) {
			return false;
		}
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		// Points p on the plane satisfy normal.p = distance.
		Plane plane = new Plane(argNormal, -argDistance);
		float enter;
		if (!plane.Raycast(ray, out enter)) {
			return false;
		}
		argPoint = ray.GetPoint(enter);
		return true;
	}
}
