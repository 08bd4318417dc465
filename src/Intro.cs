/*
 * Runs the intro: Awake hides the loading text and poses the animation, and a key press either
 * skips near the end or starts the intro. EndIntro waits for mainLevel to stream in while cycling
 * an ellipsis, then loads it.
 */
using System.Collections;
using UnityEngine;

public class Intro : MonoBehaviour {
	public bool playOnAwake = false;
	bool playDelay = true;
	public string animationName = "spriteIntro";
	public string animationObjectName = "introMusic";	

	public TextMesh loading;
	public TextMesh ellipsis;

	public Animation animationObject;

	float time;

	public IEnumerator EndIntro() {
		loading.renderer.enabled = true;
		ellipsis.renderer.enabled = true;

		while( !Application.CanStreamedLevelBeLoaded( "mainLevel" ) ) {
			yield return new WaitForSeconds( 0.1f );
			// The dot count cycles 0, 1, 2, 3 every 0.1 s, e.g. 3 dots wraps to 0.
			int length = (ellipsis.text.Length + 1) % 4;
			string text = string.Empty;
			while( text.Length < length ) text = text + ".";
			ellipsis.text = text;
		}
		loading.renderer.enabled = false;
		Application.LoadLevel( "mainLevel" );
	}

	void Awake() {
		loading.renderer.enabled = false;
		ellipsis.renderer.enabled = false;
		animation.Sample();
		animation.Stop();
		if( playOnAwake )
			animation.Play();
	}

	void Start() {
		if( animation[ animationName ] == null )
			return;

		// The skip point lies two seconds before the clip ends, in normalized time; e.g. a 10 s
		// clip gives 0.8.
		time = 1.0f - 2.0f / animation[ animationName ].length;
	}

	void Update() {
		if( Input.anyKeyDown ) {
			if( animation.isPlaying ) {

				if( animation[ animationName ].normalizedTime < time ) {
					animation[ animationName ].normalizedTime = time;
					// The music object jumps to the same normalized time so that it stays in step.
					animationObject[ animationObjectName ].normalizedTime = time;
				}

			} else if( !playDelay && !playOnAwake ) {
				animation.Play();
			} else {
				// When playOnAwake is off, the first key press while idle only clears playDelay,
				// and a later press starts the animation.
				playDelay = false;
			}
		}
	}
}
