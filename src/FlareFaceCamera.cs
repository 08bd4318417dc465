/*
 * Turns the object every frame so its forward axis points at the main camera.
 */
using UnityEngine;

public class FlareFaceCamera : MonoBehaviour 
{
	private void Update()
	{
		transform.LookAt(Camera.main.transform);
	}
	
}
