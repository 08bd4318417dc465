using UnityEngine;

/// <summary>
/// Switches every camera between a fixed 16:9 view and the screen's own aspect.
/// </summary>
public static class Widescreen {

	public static void SetWide(bool argWide) {
		foreach (Camera c in (Camera[])Object.FindObjectsOfType(typeof(Camera))) {
			if (argWide) {
				c.aspect = 16f / 9f;
			} else {
				c.ResetAspect();
			}
		}
	}
}
