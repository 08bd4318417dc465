/*
 * Runs the closing scene of the game. Awake hides both cameras and the granny text and disables
 * the component. StartEndSequence re-enables them and fades the screen in from black. It then
 * calls SayGranny, which pops the text up and down and plays this object's animation. Bark,
 * started from elsewhere, fades back to black and reloads "mainLevel". The fadeOpacity field links
 * the coroutines to OnGUI, which draws the black overlay.
 */
using UnityEngine;
using System.Collections;

public class GameEnd : MonoBehaviour
{
	public TextMesh granny;

	public SoundRegistry registry;

	public Texture2D fadeTex;

	public Camera cam1;
	public Camera cam2;

	float fadeOpacity;

	/// <summary>
	/// The component is disabled so OnGUI draws nothing until StartEndSequence sets enabled to
	/// true.
	/// </summary>
	void Awake() {
		cam1.enabled = false;
		cam2.enabled = false;
		granny.transform.localScale = Vector3.zero;
		fadeOpacity = 1f;
		enabled = false;
	}
	
	IEnumerator StartEndSequence(Credits credits) {
		credits.gameObject.SetActiveRecursively(false);
		granny.transform.localScale = Vector3.zero;
		fadeOpacity = 1f;
		enabled = true;
		cam1.enabled = true;
		cam2.enabled = true;
		yield return new WaitForSeconds(.75f);
		SoundRegistry.PlayOneShot("sfxDebriefDoor", 1f, 0.72f);
		while (true) {
			// Dividing by 1f makes the fade take about one second. Clamp01 keeps the value from
			// going below zero, so the break fires on the frame it reaches zero.
			fadeOpacity = Mathf.Clamp01(fadeOpacity - Time.deltaTime / 1f);
			yield return null;
			if (fadeOpacity <= 0) break;
		}
		fadeOpacity = 0f;
		yield return new WaitForSeconds(2f);
		StartCoroutine(SayGranny());
	}

	public IEnumerator Bark() {
		SoundRegistry.PlayOneShot("sfxWolfGrowl", 0.8f, 0.75f);
		yield return new WaitForSeconds(1f);
		while (true) {
			// The fade back to black is faster than the fade in: it takes about 0.45 seconds to
			// reach full opacity.
			fadeOpacity = Mathf.Clamp01(fadeOpacity + Time.deltaTime / 0.45f);
			yield return null;
			if (fadeOpacity >= 1) break;
		}
		yield return new WaitForSeconds(3f);
		Application.LoadLevel("mainLevel");
	}

	void OnGUI() {
		if (fadeOpacity > 0f) {
			// Color.black has alpha 1, so multiplying it by fadeOpacity sets the overlay alpha to
			// fadeOpacity.
			GUI.color = Color.black * fadeOpacity;
			// The rectangle reaches 10 pixels past every screen edge so no border shows around the
			// overlay.
			GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), fadeTex);
		}
    }
	
	public IEnumerator SayGranny() {
		SoundRegistry.PlayOneShot("sfxSignDown", 1f);
		iTween.ScaleTo(granny.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutElastic
		));		
		yield return new WaitForSeconds(2f);
		iTween.ScaleTo(granny.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutCirc
		));	
		
		yield return new WaitForSeconds(1f);
		animation.Play();
	}
}
