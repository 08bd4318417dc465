/*
 * Marks a pickup as collected and flies its graphic from a world position to its GUI slot along a
 * curved iTween path, with a trail, landing effect and sound. It also plays a "lost" animation and
 * resets its state. collectedOn stores Arena.Instance.Moves when the pickup is collected. Stop
 * compares that value with the current move count to halt the effects of pickups collected at a
 * later move.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {
	
	public GameObject graphic;
	public GameObject graphicLost;
	public Renderer[] variants;
	public GameObject shadow;
	
	public Camera guiCamera;
	
	[System.NonSerialized]
	public bool collected;
	[System.NonSerialized]
	public int collectedOn;
	
	bool inTransition=false;
	public bool InTransition { get { return inTransition; } set { inTransition = value; } }
	
	private GameObject trail;
	
	public static void Stop()
	{
		Collectable[] collectables = (Collectable[])FindObjectsOfType(typeof(Collectable));
		foreach(Collectable c in collectables) {
			// collectedOn above the current move count means the pickup was collected at a move
			// the arena has since gone back past; only those pickups have their tweens halted and
			// trail destroyed.
			if(c.collectedOn>Arena.Instance.Moves) {
				if(c.graphic) {
					iTween.Stop(c.graphic);
				}
				if(c.graphicLost) {
					iTween.Stop(c.graphicLost);
				}
				if(c.trail) {
					Destroy(c.trail);
				}
			}
		}
	}
	
	/// <summary>
	/// Reports the pickup's own renderer, which Show switches.
	/// </summary>
	public bool Visible
	{
		get
		{
			return renderer.enabled;
		}
	}
	
	public void Collect()
	{
		// A repeated call returns early, so the first collectedOn is kept.
		if(collected) { return; }
		if(graphic.renderer) {
			graphic.renderer.enabled = true;
		}
		collectedOn = Arena.Instance.Moves;
		collected=true;
	}
	
	public void CollectFrom(Vector3 position)
	{
		Collect();
		
		Vector3 restPos = graphic.transform.position;
		// The world position goes to screen space through the main camera, then into the GUI
		// camera's world space; z is then replaced so the start lies in the graphic's own depth
		// plane.
		Vector3 startPos = guiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(position));
		startPos.z=restPos.z;
		
		graphic.transform.position = startPos;
		
		// calculate curve
		Vector3 dir = startPos-graphic.transform.parent.position;
		
		// swap x and y
		dir.z = dir.x;
		// After these four steps dir is (old y, old x, 0); for example (3, 1, z) becomes (1, 3,
		// 0).
		dir.x = dir.y;
		dir.y = dir.z;
		dir.z = 0;
		
		// check how far we have to go
		float t = dir.magnitude;
		
		// normalize
		dir/=t;
		
		// make sure we always swirl the same way
		if(dir.y<0) {
			// Flipping keeps dir.y at zero or above, so the bend always falls to the same side.
			dir = -dir;
		}
		
		// amplify the effect a bit
		dir*=0.5f;
		
		// adjust speed so further away means slower speed
		t/=5f;
		
		// The middle point is the halfway point pushed by dir at half length, which bends the
		// path; t is now distance / 5, so a 10-unit flight takes 2 seconds.
		Vector3[] path = {
			startPos,
			Vector3.Lerp(startPos, graphic.transform.parent.position, 0.5f)+dir,
			graphic.transform.parent.position
		};
		
		// The trail is parented to the graphic so it follows the flight; Stop and Uncollect
		// destroy it.
		trail = ObjectRegistry.Spawn("collectableTrailEffect", graphic.transform.position);
		trail.transform.parent = graphic.transform;
		
		iTween.MoveTo(graphic, iTween.Hash("path", path, "time", t, "easetype", "easeInQuad", "oncomplete", "Landed", "oncompletetarget", this.gameObject));
		// The scale tween grows the graphic to 3 times its size over the first half of the flight,
		// then MidPoint receives t/2 and shrinks it back to 1 over the rest.
		iTween.ScaleTo(graphic, iTween.Hash("scale", Vector3.one*3, "time", t/2, "easetype", "linear", "oncomplete", "MidPoint", "oncompleteparams", t/2, "oncompletetarget", this.gameObject));

		InTransition = true;
	}
	
	public void CollectVariantFrom(Vector3 position, int variant)
	{
		CollectFrom(position);
		// Only the renderer at index variant is shown; an index outside the array hides them all.
		for(int i=0;i<variants.Length;i++) {
			variants[i].enabled = i==variant;
		}
	}
	
	private void Landed()
	{
		GameObject landEffect = ObjectRegistry.Spawn("collectableLandEffect", graphic.transform.position);
		landEffect.transform.DetachChildren();

		if(trail) {
			// Emission is switched off instead of destroying the trail, so particles already
			// emitted can still play out.
			trail.particleEmitter.emit = false;
		}
		InTransition = false;
		
		SoundRegistry.PlayOneShotAtPoint("sfxCollectGUI", transform.position, 1);
	}
	
	public void Lost()
	{
		if(graphic.renderer) {
			graphic.renderer.enabled = false;
		}
		if(graphicLost && graphicLost.renderer) {
			graphicLost.renderer.enabled = true;
			graphicLost.transform.localScale = Vector3.zero;
			// First stage of a two-stage pop: grow from zero to twice the size, then LostMidPoint
			// restarts from zero with an elastic tween to normal size.
			iTween.ScaleTo(graphicLost, iTween.Hash("scale", Vector3.one*2, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "LostMidPoint", "oncompletetarget", this.gameObject));
		}
	}
	
	public void LostMidPoint()
	{
		graphicLost.renderer.enabled = true;
		graphicLost.transform.localScale = Vector3.zero;
		iTween.ScaleTo(graphicLost, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
		StartCoroutine("LostSound");
		LostSound();
	}
	
	private void LostSound()
	{
		SoundRegistry.PlayOneShot("sfxBerriesLost", 1);
	}
	
	private void MidPoint(float time)
	{
		iTween.ScaleTo(graphic, iTween.Hash("scale", Vector3.one, "time", time, "easetype", "linear"));
	}
	
	private void Start()
	{
		collected=false;
		// -1 marks a pickup that has not been collected; it is never above a move count of zero or
		// more, so Stop skips it.
		collectedOn=-1;
		
		InTransition = false;
	}
	
	public void Show(bool visible)
	{
		// Besides setting visibility, Show hides all collected graphics and resets the collected
		// state.
		renderer.enabled = visible;
		if(shadow!=null) {
			shadow.renderer.enabled = visible;
		}
		if(graphic.renderer) {
			graphic.renderer.enabled = false;
		}
		if(graphicLost && graphicLost.renderer) {
			graphicLost.renderer.enabled = false;
		}
		if(variants!=null) {
			foreach(Renderer rn in variants) {
				rn.enabled = false;
			}
		}
		collectedOn = -1;
		collected = false;
	}
	
	/// <summary>
	/// Resets the collected state like Show, without changing visibility, and destroys any trail.
	/// </summary>
	public void Uncollect()
	{
		if(graphic.renderer) {
			graphic.renderer.enabled = false;
		}
		if(graphicLost && graphicLost.renderer) {
			graphicLost.renderer.enabled = false;
		}
		if(variants!=null) {
			foreach(Renderer rn in variants) {
				rn.enabled = false;
			}
		}
		collectedOn = -1;
		collected = false;
		if(trail!=null) {
			Destroy(trail);
		}
	}
}
