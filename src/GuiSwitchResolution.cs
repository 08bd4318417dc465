/*
 * A left/right arrow switch over the display modes in Screen.resolutions. Start selects the mode
 * matching the current screen size. Each completed click wraps the index around the list and
 * relabels it as width x height. GuiOptions reads the chosen mode through the resolution property.
 */
using UnityEngine;
using System;

[AddComponentMenu("GUI/Switch Resolution")]
public class GuiSwitchResolution : MonoBehaviour
{
	public TextMesh		resolutionLabel;	
	public Collider left;
	public Collider right;	
	
	private bool mouseDownL = false;
	private bool mouseDownR = false;

	/// <summary>
	/// Kept out of serialized data, so both hold only what Start fills at runtime.
	/// </summary>
	[NonSerialized]
    public Resolution[] resolutions;
    [NonSerialized]
	public int current = 0;
	
	public Color colDefault = Color.white;
	public Color colHighlight = Color.grey;
	
	/// <summary>
	/// Throws if the list of resolutions is empty. Before Start has run (the switch is hidden in
	/// the web player) it is the current screen size, so applying keeps it.
	/// </summary>
	public Resolution resolution {
		get { return resolutions != null ? resolutions[current] : new Resolution { width = Screen.width, height = Screen.height }; } 
	}
	

	void Start() {
		resolutions = Screen.resolutions;
		// Falls back to the first mode when none matches the current screen size.
		current = 0;
		for ( int i = 0; i < resolutions.Length; i++ ) {
			if ( resolutions[i].width == Screen.width && resolutions[i].height == Screen.height ) {
				current = i;
				break;
			}			
		}
		UpdateLabel();
	}


	void Update() {
		RaycastHit hit;	
		// Unlike the quality switch, these arrows are never hidden, so both are hit-tested every
		// frame.
		bool hitOnceLeft = left.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, Mathf.Infinity );
		bool hitOnceRight = right.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, Mathf.Infinity );

		left.renderer.material.color = hitOnceLeft ? colHighlight : colDefault;
		right.renderer.material.color = hitOnceRight ? colHighlight : colDefault;

		if ( Input.GetMouseButtonDown(0) ) {
			if ( hitOnceLeft ) mouseDownL = true; 
			if ( hitOnceRight ) mouseDownR = true; 
			if ( hitOnceRight || hitOnceLeft )
				SoundRegistry.PlayOneShot ( "sfxButtonDown", 1.0f );	
		}
		else if (Input.GetMouseButtonUp(0)) {
			// Both directions wrap around: with 5 modes, right from index 4 gives 0 and left from
			// 0 gives 4.
			if ( hitOnceRight && mouseDownR ) current = ( current + 1 ) % resolutions.Length ;
			if ( hitOnceLeft && mouseDownL  ) { current = current - 1; current = current < 0 ? resolutions.Length - 1 : current;}
			
			mouseDownL = mouseDownR = false;
		}
		UpdateLabel();
	}
	
	void UpdateLabel() {
		resolutionLabel.text = String.Format("{0}x{1}", resolutions[current].width, resolutions[current].height);
	}
}
