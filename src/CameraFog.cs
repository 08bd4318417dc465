/*
 * Gives one camera its own fog by swapping the global RenderSettings fog values around that
 * camera's render. OnPreRender saves the scene's current values into the underscore fields and
 * writes the public ones. OnPostRender writes the saved values back, so other cameras and the
 * scene keep their own fog. Both callbacks only run when the component sits on a Camera's
 * GameObject, and ExecuteInEditMode makes the swap show in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("DorreFen Toolkit/Camera/Camera Fog")]
public class CameraFog : MonoBehaviour {

	public bool fog;
	public Color fogColour;
	public float fogDensity;
	public FogMode fogMode;
	public float fogStartDistance;
	public float fogEndDistance;
	bool _fog;
	Color _fogColour;
	float _fogDensity;
	FogMode _fogMode;
	float _fogStartDistance;
	float _fogEndDistance;
	
	/// <summary>
	/// Seeds the public fields from the scene's current fog when the component is added or reset,
	/// so it starts out matching the scene.
	/// </summary>
	void Reset() {
        fog = UnityEngine.RenderSettings.fog;
        fogColour = UnityEngine.RenderSettings.fogColor;
        fogDensity = UnityEngine.RenderSettings.fogDensity;
        fogStartDistance = UnityEngine.RenderSettings.fogStartDistance;
        fogMode = UnityEngine.RenderSettings.fogMode;
        fogEndDistance = UnityEngine.RenderSettings.fogEndDistance;
	}
	
	void OnPreRender() {
        // get a snapshot of fog settings so we can restore them OnPostRender
		_fog = UnityEngine.RenderSettings.fog;
        _fogColour = UnityEngine.RenderSettings.fogColor;
        _fogDensity = UnityEngine.RenderSettings.fogDensity;
        _fogStartDistance = UnityEngine.RenderSettings.fogStartDistance;
        _fogMode = UnityEngine.RenderSettings.fogMode;
        _fogEndDistance = UnityEngine.RenderSettings.fogEndDistance;
		// overwrite global fog settings for this camera
		UnityEngine.RenderSettings.fog = fog;
        UnityEngine.RenderSettings.fogColor = fogColour;
        UnityEngine.RenderSettings.fogDensity = fogDensity;
        UnityEngine.RenderSettings.fogMode = fogMode;
        UnityEngine.RenderSettings.fogStartDistance = fogStartDistance;
        UnityEngine.RenderSettings.fogEndDistance = fogEndDistance;
	}
	
	void OnPostRender() {
		// restore scene fog settings
		UnityEngine.RenderSettings.fog = _fog;
        UnityEngine.RenderSettings.fogColor = _fogColour;
        UnityEngine.RenderSettings.fogDensity = _fogDensity;
        UnityEngine.RenderSettings.fogMode = _fogMode;
        UnityEngine.RenderSettings.fogStartDistance = _fogStartDistance;
        UnityEngine.RenderSettings.fogEndDistance = _fogEndDistance;
	}
}
