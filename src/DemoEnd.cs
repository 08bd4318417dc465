/*
 * Runs an end scene: spawns one character tile that hops from a random origin to that point
 * mirrored in x, and shows the nag screen. Once the nag screen is no longer visible, the screen
 * fades to black over two seconds and mainLevel loads.
 */
using UnityEngine;
using System.Collections;

public class DemoEnd : MonoBehaviour {

	public ObjectRegistry objectRegistry;
	public SoundRegistry soundRegistry;

	public Vector3[] origins;
	
	/// <summary>
	/// These names are used both to spawn objects through ObjectRegistry and to pick hop settings
	/// in StartAnimation.
	/// </summary>
	private static string[] tiles = new string[] { "Bear", "Girl", "Rabbit", "Wolf", "WoodCutter" };
	
	/// <summary>
	/// Scaling by (-1, 1, 1) mirrors a point across the x axis; an origin at (3, 0, 1) gets the
	/// target (-3, 0, 1).
	/// </summary>
	private static Vector3 flipX;
	
	private void ShowNagScreen()
	{
		GameObject o = ObjectRegistry.Spawn("NagScreen");
		
		NagScreen n = o.GetComponent<NagScreen>();
		n.backgroundOpacity = 0;
	}
	
	/// <summary>
	/// The first StartAnimation always spawns the Wolf; later calls use the random pick stored at
	/// the end of StartAnimation.
	/// </summary>
	private string nextTile="Wolf";
	
	public Texture2D fadeTex;

	private float fadeOpacity;
	
	private IEnumerator Start ()
	{
		flipX = new Vector3(-1, 1, 1);
		
		StartAnimation();
		ShowNagScreen();

		while(true) {
			if(!NagScreen.Visible) {
				break;
			}
			yield return null;
		}
		
		fadeOpacity=0;
		
		while(true) {
			// deltaTime/2 makes the fade last about two seconds.
			fadeOpacity = Mathf.Clamp01(fadeOpacity+Time.deltaTime/2);
			yield return null;
			
			if(fadeOpacity>=1) {
				break;
			}
		}
		
		Application.LoadLevel("mainLevel");
	}
	
	private void OnDrawGizmos()
	{
		// Set here as well, so gizmos in the editor draw correctly even when Start has not run.
		flipX=new Vector3(-1, 1, 1);
		// draw sequence
		foreach(Vector3 pos in origins) {
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(pos, 0.2f);
			
			Gizmos.color = Color.red;
			// Red marks the mirrored target of each white origin.
			Gizmos.DrawWireSphere(Vector3.Scale(pos, flipX), 0.2f);
		}
	}

	private void OnGUI() {
		GUI.color = Color.black * fadeOpacity;
		GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), fadeTex);
	}
	
	private void GoToBuyNow()
	{
		// Opens an external store page in the browser.
		Application.OpenURL("http://shop.example/a-day-in-the-woods/#buynow");
	}

	private void StartAnimation ()
	{
		// prepare hop length
		string tile = nextTile;
		
		float hopDelayMin=0;
		float hopDelayMax=0;
		float hopTimeMin=0;
		float hopTimeMax=0;
		float hopHeight=0;
		
		// A tile name without a case keeps all hop settings at zero.
		switch(tile) {
			case "Bear":
				hopHeight=0.5f;
				hopDelayMin=0.3f;
				hopDelayMax=0.4f;
				hopTimeMin=0.4f;
				hopTimeMax=0.5f;
				break;
			case "Girl":
				hopHeight=0.5f;
				hopDelayMin=0.5f;
				hopDelayMax=0.6f;
				hopTimeMin=0.3f;
				hopTimeMax=0.45f;
				break;
			case "Rabbit":
				hopHeight=0.3f;
				hopDelayMin=0;
				hopDelayMax=1.4f;
				hopTimeMin=0.3f;
				hopTimeMax=0.2f;
				break;
			case "Wolf":
				hopHeight=0.4f;
				hopDelayMin=0.3f;
				hopDelayMax=0.5f;
				hopTimeMin=0.4f;
				hopTimeMax=0.5f;
				break;
			case "WoodCutter":
				hopHeight=0.5f;
				hopDelayMin=0.1f;
				hopDelayMax=0.2f;
				hopTimeMin=0.4f;
				hopTimeMax=0.65f;
				break;
		}

		// The Hop component is added at runtime and receives its settings below.
		GameObject g = ObjectRegistry.Spawn(tile);
		Hop h = g.AddComponent<Hop>();
	
		// spawn in random spot
		g.transform.position = origins[Random.Range(0, origins.Length)];
	
		// set target
		h.targetPosition = Vector3.Scale(g.transform.position, flipX);
		
		h.end=this;
		h.hopDelayMax = hopDelayMax;
		h.hopDelayMin = hopDelayMin;
		h.hopTimeMax = hopTimeMax;
		h.hopTimeMin = hopTimeMin;
		h.hopHeight = hopHeight;
		
		// determine next tile
		nextTile = tiles[Random.Range(0, tiles.Length)];
	}
}
