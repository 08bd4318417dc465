/*
 * Extends HexTile with a beast that enters the "disabled" state whenever adjacency resolution
 * finds a neighbouring distraction of its type. Entering that state plays the attack animation,
 * the attack sound (once per new distractor) and the exclamation particles, and turns the beast
 * toward the distractor. SetState keeps _disabled and the animations in step with state.
 * ValidTileAdjacency lets the Girl next to it only while it is disabled or while a matching
 * distraction sits beside the player's sprite. StartTile sets animation layers, starts the random
 * idle loop and spawns the exclamation effect.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Beast tile that gets distracted by an adjacent distraction tile of distractorType and then
/// lets the girl pass.
/// </summary>
[AddComponentMenu("A Day in the Woods/Hex Beast")]
public class HexBeast : HexTile
{
    public GameObject beast;
    public string distractorType = "";
    public bool permanentDistract = false;
    public GameObject exclamationPrefab;
    public float exclamationHeight = 3.0f;
    public string attackAnimation = "";
    public string idleAnimation = "";
    public string nudgeAnimation = "";
    
    public string attackSound = "";
    
    public Animation animationObject;
    public string[] idleAnimations;

    public int index = 0;
    public Material[] materials;

    protected GameObject exclamation = null;
    /// <summary>
    /// The last tile that distracted this beast; Rotate aims at it while disabled.
    /// </summary>
    protected HexTile _distractor = null;
    	
	public override void Rotate(Vector3 argDirection) 
	{
		// If we're disabled, we'll look at the tile through our jaws
		if ( _disabled ) {
			// Faces from the point argDirection away from the beast toward the distractor.
			_targetRotation = Quaternion.LookRotation( _distractor.transform.position - (transform.position + argDirection ) );
		}
		else {
			base.Rotate(argDirection);
		}
	}    	

	public override void ResolveTileAdjacencies() 
	{
		// Non-permanent beasts start each resolution undistracted and become disabled again only
		// if a matching distraction is still adjacent.
		if (!permanentDistract) 
			state = "";
		
		foreach ( HexTile t in _adjacent ) {
			if ( ((t.flags & DistractBeast) > 0) && t.tileType == distractorType && !_disabled ) {				
				state = "disabled";
				
				// A permanent beast consumes the distraction; tiles without RemoveDistraction
				// ignore the message.
				if (permanentDistract) 
					t.SendMessage("RemoveDistraction", SendMessageOptions.DontRequireReceiver);

				// The sound plays only when the distractor changes, so later resolutions with the
				// same one stay silent.
				if ( _distractor != t ) {
					SoundRegistry.PlayOneShotAtPoint ( attackSound, transform.position, 1.0f );
					_distractor = t;
				}
				
				JumpTo( this );
			}
		}
		ShowExclamation();
	}
	
	public override void SetState(string argState) {
		if (state == argState) return;

		if ( argState == "disabled" ) {
			_disabled = true;
			// The attack clip restarts from its beginning and fades in over 0.2 s.
			if ( animationObject != null && attackAnimation != "" && state != "disabled" ) {
				animationObject[attackAnimation].time = 0.0f;
				animationObject.CrossFade(attackAnimation, 0.2f);
			}
		}
		else if ( argState == "" ) {
			_disabled = false;

			// Returning to "" cuts the attack clip's weight to zero and snaps straight to idle.
			if (animationObject != null ) {
				if (attackAnimation != "" ) { 
					animationObject[attackAnimation].enabled = false;
					animationObject[attackAnimation].weight = 0;
				}
				if ( idleAnimation != "" ) animationObject.CrossFade(idleAnimation, 0.0f);					
			}

		}
	}  	
	
	private void ShowExclamation() {
		if (exclamation == null) 
			return;
		// Any other state leaves the emitter as it was.
		if ( state == "" ) {
			exclamation.particleEmitter.emit = false;
		}
		if ( state == "disabled") {
			exclamation.particleEmitter.emit = true;
		}
	}
	
	public void SetVariant( int argVariant ) {
		if ( beast != null ) {
			Renderer[] renderers = beast.GetComponentsInChildren<Renderer>();
			foreach ( Renderer r in renderers ) {
				Material[] materials = r.sharedMaterials;
				// Each renderer gets its own copy of the chosen material in slot index. The
				// variant is clamped: with 3 materials, 7 uses the last and -1 the first.
				materials[index] = (Material)Material.Instantiate(this.materials[Mathf.Clamp(argVariant,0,this.materials.Length - 1)]);
				r.sharedMaterials = materials;
			}
		}
	}
	
	public override void StartTile() 
	{
		if (animationObject != null ) {
			// A random start time keeps several beasts from idling in step.
			if (animationObject[idleAnimation] != null ) animationObject[idleAnimation].normalizedTime = Random.value;
			// Attack (5) sits above nudge (4), which sits above the extra idles (3), so a higher
			// layer overrides a lower one while playing.
			if (animationObject[attackAnimation] != null ) animationObject[attackAnimation].layer = 5;	
			if (animationObject[nudgeAnimation] != null ) animationObject[nudgeAnimation].layer = 4;	
					
			if (idleAnimations != null && idleAnimations.Length > 0) { 
				foreach ( string a in idleAnimations ) {
					if (animationObject[a] != null) animationObject[a].layer = 3;		
				}
				StartCoroutine( "IdleAnimations" );
			}
		}		

        if (exclamationPrefab != null) {        
	        exclamation = (GameObject)Instantiate( exclamationPrefab );
	        exclamation.transform.parent = graphic.transform;
	        // Attached under graphic at exclamationHeight, with its emitter off until
	        // ShowExclamation turns it on.
	        exclamation.transform.localPosition = Vector3.up * exclamationHeight;
	        exclamation.transform.localRotation = Quaternion.identity;
	        
	        exclamation.particleEmitter.emit = false;
	    }
	}

	IEnumerator IdleAnimations( ) {
		while (true) {
			// Example, a 2 s clip after a 3–5 s pause: fade in over 0.5 s, fade out starting at
			// 1.5 s, done after another 0.5 s. Random.Range with ints never returns
			// idleAnimations.Length.
			float delay = Random.Range( 3.0f, 5.0f );
			yield return new WaitForSeconds( delay );
			
			int anim = Random.Range( 0, idleAnimations.Length );
			float length = animationObject[idleAnimations[anim]].length;
			animationObject.CrossFade( idleAnimations[anim], length * 0.25f );
			yield return new WaitForSeconds( length * 0.75f );
			animationObject.Blend( idleAnimations[anim], 0.0f, length * 0.25f );
			yield return new WaitForSeconds( length * 0.25f );			
		}
	}
	
	IEnumerator StartNudge() {
		float length = animationObject[nudgeAnimation].length;
		// The nudge fades in over 5% of its length and fades out over its last 25%.
		animationObject.CrossFade( nudgeAnimation, length * 0.05f);
		yield return new WaitForSeconds( length * 0.75f );
		animationObject.Blend( nudgeAnimation, 0.0f, length * 0.25f );	
	}
	
	public override void Nudge() {
		// Falls back to the base nudge when there is no animation or no nudge clip.
		if (animationObject != null && animationObject[nudgeAnimation] != null ) {
			StartCoroutine("StartNudge");
		}
		else
			base.Nudge();
	}	
		
    public override bool ValidTileAdjacency( HexTile argTile ) {		
		// A tile that blocks beasts (a campfire) is never a valid neighbour.
		if ( ( argTile.flags & BlockBeast ) == 0 )
        {        
	        // Any distraction of distractorType next to the player's sprite makes the beast passable.
	        foreach ( HexTile t in HexTile.sprite.adjacent ) {
	        	if ( ( t.flags & DistractBeast ) != 0 && t.tileType == distractorType )
	        		return true;
	        }
	        
	        // Without such a distraction, any tile but the Girl may be adjacent, and the Girl only
	        // while the beast is disabled.
	        if (argTile.tileType != "Girl" || _disabled) return true;
    	}
        return false;    	
    }
}
