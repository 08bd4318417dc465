/*
 * Moves the camera each frame toward one of three poses: a pan pose set through CameraPan or
 * CameraPanImmediate, a menu pose in front of menuTarget while menuActive is set, or the
 * OrbitCamera's own transform. A set pan pose wins over the menu, and the menu wins over the
 * orbit. lookAtTarget is a separate transform that trails the chosen focus point and sets the
 * camera's facing in the pan branch. CameraPanClear hands control back to the menu or orbit
 * branch.
 */
using UnityEngine;

// This livens up the camera.

public class CameraLookAt : MonoBehaviour {

	public Transform lookAtTarget;
	
	public Transform arenaTarget;
	public Transform menuTarget;
	
	public OrbitCamera orbit;
	private bool menuActive = false;
	
	private Transform cameraPosition;
	private Transform target;
	
	public float blendSpeed=0.1f;
	public float targetBlendSpeed=0.1f;
	
	public float distance = 10;
	public float multiplier=1;

	/// <summary>
	/// Each Lerp and Slerp closes a fixed share of the remaining gap per frame, so the motion slows
	/// as it nears the goal and depends on frame rate; with blendSpeed 0.1 and multiplier 1, the
	/// gap shrinks to 0.9 of itself every frame.
	/// </summary>
	void Update () {
		if (cameraPosition!=null) {
			transform.position = Vector3.Lerp(transform.position, cameraPosition.position, blendSpeed*multiplier);
			lookAtTarget.position = Vector3.Lerp(lookAtTarget.position, target.position, targetBlendSpeed*multiplier);
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lookAtTarget.position-transform.position), blendSpeed*multiplier);
		} else if (menuActive) {
			// The menu pose sits distance units behind menuTarget along its forward axis; with
			// distance 10 the camera settles 10 units back, facing the target.
			lookAtTarget.position = Vector3.Lerp(lookAtTarget.position, menuTarget.position, targetBlendSpeed*multiplier);
      		transform.position = Vector3.Lerp(transform.position, menuTarget.position-menuTarget.forward*distance, blendSpeed*multiplier);
      		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(menuTarget.position-transform.position), blendSpeed*multiplier);
		} else {
			// In orbit mode the rotation copies the orbit's rotation; lookAtTarget still drifts
			// toward arenaTarget but does not steer the camera here.
			transform.position = Vector3.Lerp(transform.position, orbit.transform.position, blendSpeed*multiplier);
			lookAtTarget.position = Vector3.Lerp(lookAtTarget.position, arenaTarget.position, targetBlendSpeed*multiplier);
			transform.rotation = Quaternion.Slerp(transform.rotation, orbit.transform.rotation, blendSpeed*multiplier);
		}
	}
	
	private void MenuActive(bool setActive)
	{
		menuActive = setActive;
		multiplier = 1;
	}
	
	/// <summary>
	/// Returns false when this exact pair is already the active pan, so a caller can tell whether a
	/// new pan began; the camera then blends there in Update.
	/// </summary>
	public bool CameraPan (Transform camPosition, Transform camTarget)
	{
		multiplier = 1;
		if (cameraPosition==camPosition && target==camTarget) {
			return false;
		} else {
			cameraPosition=camPosition;
			target=camTarget;
			return true;
		}
	}
	
	/// <summary>
	/// Same duplicate check as CameraPan, but snaps position and facing at once, so the pan has no
	/// blend.
	/// </summary>
	public bool CameraPanImmediate (Transform camPosition, Transform camTarget)
	{
		multiplier = 1;
		if (cameraPosition==camPosition && target==camTarget) {
			return false;
		} else {
			cameraPosition=camPosition;
			target = camTarget;
			transform.position = cameraPosition.position;
			transform.LookAt(target);
			return true;
		}
	}
	
	public bool CameraPanClear (Transform camPosition, Transform camTarget)
	{
		// Returns false only when both transforms differ from the current pan; if either one
		// matches, the pan is cleared.
		if (cameraPosition!=camPosition && target!=camTarget) {
			return false;
		} else {
			cameraPosition=null;
			target=null;
			return true;
		}
	}

}
