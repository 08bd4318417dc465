using UnityEngine;

public class TransformDriver : MonoBehaviour {
    public Transform driver;

    public float factor = -1;

	void FixedUpdate () {
        Vector3 driverEulers = driver.rotation.eulerAngles;
        // Only the x angle is scaled, as a signed pitch: with factor -1 a driver pitch of 30
        // becomes -30, a mirrored tilt, and with 0.5 a pitch of -10 (read as 350) becomes -5.
        driverEulers.x = Mathf.DeltaAngle(0f, driverEulers.x) * factor;

        transform.rotation = Quaternion.Euler(driverEulers);
	}
}
