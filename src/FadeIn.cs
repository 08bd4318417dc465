/*
 * Holds the screen black for fadeDelay seconds, fades it to clear over fadeTime, then removes this
 * component.
 */
using UnityEngine;
using System.Collections;

public class FadeIn : MonoBehaviour {

	public Texture2D fadeTex;
	public float fadeTime = 0.5f;

	private float fadeOpacity;
	public float fadeDelay = 0.5f;

	private IEnumerator Start()
	{
		fadeOpacity=1;
		yield return new WaitForSeconds(fadeDelay);

		while(true) {
			// The step is deltaTime/fadeTime, so with fadeTime 0.5 the opacity drops by 2 per
			// second.
			fadeOpacity = Mathf.MoveTowards(fadeOpacity, 0, Time.deltaTime/fadeTime);
			yield return null;
			if(Mathf.Approximately(fadeOpacity, 0)) {
				break;
			}
		}
		
		// Destroying the component stops OnGUI, so the black texture is no longer drawn.
		Destroy(this);
	}
	
	private void OnGUI() {
		GUI.color = Color.black * fadeOpacity;
		GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), fadeTex);
	}

}
