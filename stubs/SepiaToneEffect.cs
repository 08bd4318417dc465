// Stand-in for the sepia-tone image effect: only what this project calls, headless (rendering is not rebuilt).
using UnityEngine;

public class SepiaToneEffect : MonoBehaviour {
	public float effect;
}
