/*
 * A left/right arrow switch that steps an index through the QualityLevel values, clamped between 0
 * and the largest defined value. It starts from the current quality and shows the level's name. It
 * hides an arrow at either end. It does not change QualitySettings itself; GuiOptions reads
 * Current and applies it.
 */
using UnityEngine;
using System;

[AddComponentMenu("GUI/Switch Quality")]
public class GuiSwitchQuality : MonoBehaviour
{
	public TextMesh		resolutionLabel;	
	public Collider left;
	public Collider right;	
	
	private int current = 0;
	private bool mouseDownL = false;
	private bool mouseDownR = false;

	public Color colDefault = Color.white;
	public Color colHighlight = Color.grey;
    
    /// <summary>
    /// -1 means not yet computed; the first read caches the largest QualityLevel value for every
    /// instance.
    /// </summary>
    private static int maxCount = -1;
	public static int MaxCount {
		get {
			if (maxCount < 0) {
				int[] levels = (int[])Enum.GetValues(typeof( QualityLevel ));
				foreach ( int l in levels ) {
					maxCount = Mathf.Max( l, maxCount );
				}
			}
			return maxCount;
		}
	}
	
	public int Current {
		get { return current; }
	}
	
	public static QualityLevel GetQualityLevel( int quality )
	{
		return (QualityLevel) quality;
	}
	
	public static int GetQualityLevel( QualityLevel quality)
	{
		return (int)quality;
	}

	void Start() {
		current = GetQualityLevel(QualitySettings.currentLevel);		
		UpdateLabel();		
	}

	void LevelDecrease() {
		// Clamped at 0 here and at MaxCount in LevelIncrease.
		current = Mathf.Max( current - 1, 0 ); 
	}

	void LevelIncrease() {
		current = Mathf.Min( current + 1, MaxCount ); 
	}

	void Update () {
		RaycastHit hit;	
		// An arrow that UpdateLabel has hidden can be neither hit nor highlighted.
		bool hitOnceLeft = left.renderer.enabled && left.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, Mathf.Infinity );
		bool hitOnceRight = right.renderer.enabled && right.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, Mathf.Infinity );

		left.renderer.material.color = hitOnceLeft ? colHighlight : colDefault;
		right.renderer.material.color = hitOnceRight ? colHighlight : colDefault;

		if ( Input.GetMouseButtonDown(0) ) {
			if ( hitOnceLeft ) mouseDownL = true; 
			if ( hitOnceRight ) mouseDownR = true; 
			if ( hitOnceRight || hitOnceLeft )
				SoundRegistry.PlayOneShot ( "sfxButtonDown", 1.0f );	
		}
		else if (Input.GetMouseButtonUp(0)) {
			// A step needs both the press and the release over the same arrow. Pressing one arrow
			// and releasing over the other does nothing, because both flags are cleared on
			// release.
			if ( hitOnceRight && mouseDownR ) LevelIncrease( );
			if ( hitOnceLeft && mouseDownL  ) LevelDecrease( );
			
			mouseDownL = mouseDownR = false;
		}
		UpdateLabel();
	}
	
	void UpdateLabel() {
		// Formatting the enum value shows its name, not the number.
		resolutionLabel.text = String.Format("{0}", GetQualityLevel(current));
		// Arrows are hidden at the ends of the range, which also stops their clicks in Update.
		left.renderer.enabled = ( current != 0 );
		right.renderer.enabled = ( current != MaxCount );
	}
}
