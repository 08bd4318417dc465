/*
 * Sways a flower head and its stem with Perlin noise, and attaches a pre-warmed loot particle
 * effect at startup.
 */
using UnityEngine;

public class FlowerAnimator : MonoBehaviour 
{
	public Transform flower;
	public Transform stem;
	
	public Transform effectParent;
	public GameObject lootParticles;
	
	private float phase;
	
	private void Start()
	{
		// A random start phase keeps flowers from swaying in step.
		phase = Random.value*100;
		
		GameObject g = (GameObject)Instantiate(lootParticles, effectParent.position, effectParent.rotation);
		g.transform.parent = effectParent;
		g.transform.localPosition = Vector3.forward * 0.25f;
		
		for(int i=0;i<30;i++) {
			// Thirty steps of 0.1 s pre-warm about 3 seconds of particles, so the effect looks as
			// if it were already running.
			g.particleEmitter.Simulate(0.1f);
		}
	}
	
	/// <summary>
	/// Fills flower and stem from children with those exact names; if several match, the last one
	/// found wins.
	/// </summary>
	private void Reset()
	{
		Transform[] children = GetComponentsInChildren<Transform>();
		foreach(Transform t in children) {
			if(t.name=="flower") {
				flower = t;
			}
			if(t.name=="stem") {
				stem = t;
			}
		}
	}
	
	private void Update() 
	{
		phase+=Time.deltaTime;
		
		// PerlinNoise returns about 0..1, so subtracting 0.5 and multiplying by 20 gives about ±10
		// degrees; rows 100 to 400 give each axis its own curve.
		flower.localRotation = Quaternion.Euler((Mathf.PerlinNoise(100, phase)-0.5f)*20, 0, (Mathf.PerlinNoise(200, phase)-0.5f)*20);
		stem.localRotation = Quaternion.Euler((Mathf.PerlinNoise(300, phase)-0.5f)*20, 0, (Mathf.PerlinNoise(400, phase)-0.5f)*20);
	}
}
