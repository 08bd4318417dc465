/*
 * Moves a child named graphic in repeated arcing hops toward targetPosition. Start aims the
 * graphic and fixes the step vector; each DoHop schedules one iTween hop whose completion calls
 * DoHop again. Once the graphic's x magnitude exceeds the target's, it sends StartAnimation to end
 * and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Hop : MonoBehaviour {

	public float hopDistance	= 2.0f;
	public float hopHeight		= 0.5f;
	public float hopTimeMin		= 0.5f;
	public float hopTimeMax		= 1.0f;
	public float hopDelayMin	= 0.15f;
	public float hopDelayMax	= 0.25f;

	public Vector3 targetPosition;

	public DemoEnd	end		= null;
	
	Vector3 vec;
	GameObject graphic;
	Vector3 startPosition;

	float h;

	HexTile tile	= null;

	void Start() {
		tile = GetComponentInChildren< HexTile >();
		graphic = transform.FindChild( "graphic" ).gameObject;
		startPosition = graphic.transform.position;
		vec = targetPosition - startPosition;
		graphic.transform.rotation = Quaternion.LookRotation( vec );
		vec.Normalize();
		// Each hop covers hopDistance along the start-to-target direction, e.g. 2 units by
		// default.
		vec *= hopDistance;
		
		StartCoroutine( DoHop() );
	}

	IEnumerator DoHop() {
		
		SoundRegistry.PlayOneShotAtPoint( "genericTileLand", transform.position, 0.25f );

		yield return new WaitForSeconds( 0.1f );
		
		// The stop test compares only the magnitude of x, not the full distance to the target.
		if( Mathf.Abs( graphic.transform.position.x ) > Mathf.Abs( targetPosition.x ) ) {
			end.SendMessage( "StartAnimation" );
			Destroy( gameObject );
			yield break;
		}
		
		Vector3[] knots = new Vector3[] {
			graphic.transform.position,
			graphic.transform.position + vec * 0.5f + Vector3.up * Random.Range( 0.5f, 1.0f ) * hopHeight,
			graphic.transform.position + vec
		};
		float delay = Random.Range( hopDelayMin, hopDelayMax );
		
		iTween.MoveTo(
				graphic,
				iTween.Hash(
						"path", knots,
						"time", Random.Range( hopTimeMin, hopTimeMax ),
						"delay", delay,
						"easetype", "linear",
						"oncompletetarget", gameObject,
						"oncomplete", "DoHop"
				)
	    );

		// Waiting the same delay makes the jump sound line up with the start of the hop.
		yield return new WaitForSeconds( delay );
		if( tile != null ) {
			SoundRegistry.PlayOneShotAtPoint( tile.jumpSound, transform.position, 0.25f );
		}
	}

}
