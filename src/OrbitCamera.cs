using UnityEngine;

/// <summary>
/// A point on an orbit around orbitPosition, looking at it, that CameraLookAt follows in game.
/// Dragging with the right button turns it and the wheel zooms.
/// </summary>
public class OrbitCamera : MonoBehaviour {

	public float orbitDistance = 10.0f;
	public float orbitDistanceDefault = 10.0f;
	public Vector3 orbitPosition = Vector3.zero;

	public float minDistance = 5.0f;
	public float maxDistance = 25.0f;
	public float turnSpeed = 3.0f;
	public float zoomSpeed = 5.0f;

	private float bearing = 270.0f;
	private float declination = 60.0f;

	/// <summary>
	/// Goes back to the main camera's GameLogic angles and the default distance.
	/// </summary>
	public void Recenter() {
		GameLogic logic = (Camera.main != null) ? Camera.main.GetComponent<GameLogic>() : null;
		if (logic != null) {
			bearing = logic.bearingAngle;
			declination = logic.declinationAngle;
		}
		orbitDistance = orbitDistanceDefault;
		Place();
	}

	void Update() {
		if (GameState.GameInSession && !GameSession.instance.inputLocked) {
			if (Input.GetMouseButton(1)) {
				bearing += Input.GetAxis("Mouse X") * turnSpeed;
				// Kept between nearly level and nearly straight down, so the view never flips.
				declination = Mathf.Clamp(declination - Input.GetAxis("Mouse Y") * turnSpeed, 5.0f, 89.0f);
			}
			float wheel = Input.GetAxis("Mouse ScrollWheel");
			// Clamped only on a zoom, so a level's own distance may lie outside the range.
			if (wheel != 0.0f) {
				orbitDistance = Mathf.Clamp(orbitDistance - wheel * zoomSpeed, minDistance, maxDistance);
			}
		}
		Place();
	}

	void Place() {
		transform.rotation = Quaternion.Euler(declination, bearing, 0.0f);
		transform.position = orbitPosition - transform.forward * orbitDistance;
	}
}
