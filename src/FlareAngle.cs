/*
 * Sets the flare's angle from the object's horizontal screen position: the left edge gives
 * minAngle, the right edge gives maxAngle, and offset is added; with the defaults, screen centre
 * gives 0.
 */
using UnityEngine;

[RequireComponent(typeof(FlareRenderer))]
public class FlareAngle : MonoBehaviour 
{
	public float angleStrength=1;
	public float minAngle=-10;
	public float maxAngle=10;
	public float offset;
	
	private FlareRenderer flareRender;
	
	private FlareRenderer FlareRender
	{
		get
		{
			if(flareRender==null) {
				flareRender = GetComponent<FlareRenderer>();
			}
			return flareRender;
		}
	}
	
	/// <summary>
	/// Returns the direction of (x, y) in radians, counter-clockwise from +x, within (0, 2π]: (1,
	/// 1) gives π/4, (-1, -1) gives 5π/4, (1, 0) gives 2π, and (0, 0) gives 3π/2.
	/// </summary>
	private float VecToAngle(float argX, float argY)
	{
		if (argX > 0.0)
			if (argY > 0.0) {
				return Mathf.Atan(argY / argX);
			} else {
				return 2 * Mathf.PI - Mathf.Atan(-argY / argX);
			}
		else if(argX < 0.0)
			return Mathf.PI - Mathf.Atan(-argY / argX);
		else if(argY > 0.0) {
			return Mathf.PI * 0.5f;
		} else {
			return Mathf.PI * 1.5f;
		}
	}

	private void Update()
	{
		Vector3 v = Camera.main.WorldToViewportPoint(transform.position);
		
		// Mathf.Lerp clamps v.x to 0..1, so positions off screen stay within minAngle..maxAngle.
		FlareRender.angle = Mathf.Lerp(minAngle, maxAngle, v.x) + offset;
	}
		
}
