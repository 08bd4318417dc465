/*
 * Level-select button that tracks hover, current and locked states. Enter and Exit toggle the
 * trim, and UpdateColor multiplies the current and hover colours onto the label, lock icon, border
 * and trim.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour {

	public Color colOver			= Color.grey;
	public Color colDefault			= Color.white;
	public Color colCurrent			= Color.green;

	public TextMesh level;
	public Widget trim;
	public Widget border;
	public Widget lockIcon;
	public GameObject[] stars;

	bool over						= false;
	bool current					= false;
	bool locked						= false;

	void Start() {
	}
	
	public void Enter() {
		if( !trim.enabled ) trim.enabled = true;
		over = true;
		UpdateColor();
	}
	
	public void Exit() {
		if( trim.enabled ) trim.enabled = false;
		over = false;
		UpdateColor();
	}

	public void Current() {
		current = true;
		UpdateColor();
	}

	public void Default() {
		current = false;
		UpdateColor();
	}

	public void Locked() {
		locked = true;
		lockIcon.enabled = true;
		level.renderer.enabled = false;
		// Only the first three stars' parents are toggled, so stars needs at least three entries.
		for( int i = 0; i < 3; ++i ) {
			stars[i].transform.parent.gameObject.SetActiveRecursively( false );
		}
	}

	public void Unlocked() {
		locked = false;
		lockIcon.enabled = false;
		level.renderer.enabled = true;
		for( int i = 0; i < 3; ++i ) {
			stars[i].transform.parent.gameObject.SetActiveRecursively( true );
		}
	}

	public void SetStars( int starCount ) {
		for( int i = 0; i < stars.Length; ++i ) {
			// Star i shows when i is below starCount, e.g. 2 lights stars 0 and 1.
			stars[ i ].renderer.enabled = ( i < starCount );
		}
	}

	public void SetLevelNumber( int number ) {
		level.text = number.ToString();
	}

	public bool IsLocked { get { return locked; } }

	public void UpdateColor() {
		// Colours multiply per channel, e.g. with the defaults a hovered current button is green
		// times grey = (0, 0.5, 0, 1).
		Color col = ( current ? colCurrent : colDefault ) * (over ? colOver : colDefault );
		level.renderer.material.color = col;
		lockIcon.Colour = col;
		border.Colour = col;
		trim.Colour = col;
	}

}
