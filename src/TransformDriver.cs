using UnityEngine;

public class TransformDriver : MonoBehaviour {
    public Transform driver;

    public float factor = -1;

	void FixedUpdate () {
        Vector3 driverEulers = driver.rotation.eulerAngles;
        // Only the x angle is scaled, e.g. with factor -1 a driver pitch of 30 becomes 330 after
        // the Euler round trip, a mirrored tilt.
        driverEulers.x *= factor;

        transform.rotation = Quaternion.Euler(driverEulers);
	}
}
