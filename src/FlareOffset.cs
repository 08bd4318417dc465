/*
 * Places the object relative to its parent by the parent's viewport position mapped to -1..1 and
 * scaled by offset.
 */
using UnityEngine;

public class FlareOffset : MonoBehaviour 
{
	public float offset=1;
	
	private void Update()
	{
		Vector3 v = Camera.main.WorldToViewportPoint(transform.parent.position);
		// Screen centre maps to (0, 0) and the top-right corner to (1, -1), because y is flipped.
		v.x = v.x * 2.0f - 1.0f;
		v.y = -(v.y * 2.0f - 1.0f);
		
		v.z = 0;
		
		transform.localPosition = v*offset;
	}
}
