/*
 * Ramps the flare's size and colour from min to max over and over, jumping back to min when the
 * phase wraps.
 */
using UnityEngine;

public class FlarePulse : MonoBehaviour {

	public FlareRenderer flare;
	public Color minColor = Color.clear;
	public Color maxColor = Color.white;
	public float speed;
	
	public float minSize;
	public float maxSize;

	private float phase;

	
	private void Start()
	{
	}
	
	private void Update() {
		// The phase wraps within [0, 1); with speed 0.5 one cycle lasts 2 seconds.
		phase = Mathf.Repeat(phase + Time.deltaTime*speed, 1);
		flare.size = Mathf.Lerp(minSize, maxSize, phase);
		flare.FlareColor = Color.Lerp(minColor, maxColor, phase);
	}
}
