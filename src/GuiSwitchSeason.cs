/*
 * A left/right arrow switch for the arena season. It is limited both by the largest Arena.Season
 * value and by how many seasons the player's stars unlock. Each completed click goes through the
 * Current setter, which clamps the index, saves it to prefs under "season" and tells Arena to
 * switch. OnEnable reloads the saved index, and the label shows the season's name.
 */
using UnityEngine;
using System;

[AddComponentMenu("GUI/Switch Season")]
public class GuiSwitchSeason : MonoBehaviour
{
	public TextMesh		seasonLabel;	
	public Collider left;
	public Collider right;	
	
	private int current = 0;
	private bool mouseDownL = false;
	private bool mouseDownR = false;

	public Color colDefault = Color.white;
	public Color colHighlight = Color.grey;
    
    /// <summary>
    /// Caches the largest Season enum value once. The star limit is recomputed on every read, so it
    /// follows the current star total.
    /// </summary>
    private static int maxCount = -1;
	public static int MaxCount {
		get {
			// Integer division truncates: 45 stars give 2, 25 give 1, and anything below 25 gives
			// 0.
			int maxSeasons = (Arena.TotalStars - 5) / 20;
			if (maxCount < 0) {
				int[] levels = (int[])Enum.GetValues(typeof( Arena.Season ));
				foreach ( int l in levels ) {
					maxCount = Mathf.Max( l, maxCount );
				}
			}
			return Mathf.Min( maxSeasons, maxCount );
		}
	}
	
	public int Current {
		get { return current; }
		set {
			// Every change is clamped, saved immediately and applied to the arena in one step.
			current = Mathf.Clamp( value, 0, MaxCount );
			StoreCurrentSeason();
			Arena.Instance.SetSeason( Current );
		}
	}
	
	public static Arena.Season GetSeason( int season )
	{
		return (Arena.Season) season;
	}
	
	public static int GetSeason( Arena.Season season)
	{
		return (int)season;
	}

	void OnEnable() {
		// Reads the field directly, so neither the clamp nor Arena.SetSeason runs here.
		current = PlayerPrefs.GetInt( "season", 0 );
		UpdateLabel();			
	}
	
	void StoreCurrentSeason() {
		PlayerPrefs.SetInt( "season", current );
		PlayerPrefs.Save();
	}

	void SeasonDecrease() {
		// Uses the property rather than the field, so each click both saves and applies the
		// season.
		Current = Mathf.Max( current - 1, 0 ); 
	}

	void SeasonIncrease() {
		Current = Mathf.Min( current + 1, MaxCount ); 
	}

	void Update () {
		RaycastHit hit;	
		// Arrows hidden by UpdateLabel at either end of the range are not hit-tested.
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
			if ( hitOnceRight && mouseDownR ) SeasonIncrease( );
			if ( hitOnceLeft && mouseDownL  ) SeasonDecrease( );
			
			mouseDownL = mouseDownR = false;
		}
		UpdateLabel();
	}
	
	void UpdateLabel() {
		seasonLabel.text = String.Format("{0}", GetSeason(current));
		left.renderer.enabled = ( current != 0 );
		right.renderer.enabled = ( current != MaxCount );
	}
}
