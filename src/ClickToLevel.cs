/*
 * Fades the screen to black and loads levelName after any key press, but only when autoTransition
 * is on and delay seconds have passed since Start.
 */
using UnityEngine;
using System.Collections;

public class ClickToLevel : MonoBehaviour {

	public Texture2D fadeTex;
	public bool autoTransition = false;
	public float delay=2;
	public string levelName=string.Empty;

	private float fadeOpacity;
	private bool allowSkip;

	private IEnumerator Start()
	{
		allowSkip=false;
		yield return new WaitForSeconds(delay);
		allowSkip=true;
	}

	private IEnumerator StartLevelTransition ()
	{
		if(!allowSkip) {
			yield break;
		}
		// Clearing allowSkip stops Update from starting a second transition on later key presses.
		allowSkip = false;
		fadeOpacity=0;

		while(true) {
			// Moving by deltaTime/1.5 per frame makes the fade from 0 to 1 take about 1.5 seconds.
			fadeOpacity = Mathf.MoveTowards(fadeOpacity, 1, Time.deltaTime/1.5f);
			yield return null;
			if(Mathf.Approximately(fadeOpacity, 1)) {
				break;
			}
		}
		// Waits each frame until the streamed level's data can be loaded.
		while(!Application.CanStreamedLevelBeLoaded(levelName)) {
			yield return null;
		}
		Application.LoadLevel(levelName);
	}

	private void OnGUI() {
		GUI.color = Color.black * fadeOpacity;
		GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), fadeTex);
	}

	private void Update()
	{
		if(allowSkip && Input.anyKeyDown && autoTransition) {
			StartCoroutine(StartLevelTransition());
		}
	}

}
