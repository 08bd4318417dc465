/*
 * Applies stored player settings at startup: resolution, fullscreen, graphics quality and master
 * volume. When any display setting is missing, it first switches to windowed mode, waits one
 * frame, then records the current resolution as fullscreen defaults.
 */
using UnityEngine;
using System.Collections;

public class GameInitializer : MonoBehaviour
{
	public ObjectRegistry objectRegistry;
	public SoundRegistry soundRegistry;
	
	IEnumerator Start() {
		// A stored value of -1 means the key is absent, which marks a first run.
		if (PlayerPrefs.GetInt("Resolution Width", -1) < 0 || PlayerPrefs.GetInt("Resolution Height", -1) < 0 || PlayerPrefs.GetInt("Fullscreen", -1) < 0) {
			Screen.fullScreen = false;
			yield return null;
			
			PlayerPrefs.SetInt("Resolution Width", Screen.currentResolution.width);
			PlayerPrefs.SetInt("Resolution Height", Screen.currentResolution.height);
			PlayerPrefs.SetInt("Fullscreen", 1);
		}
		
		// A missing quality key defaults to the current level, so no change is made.
		if (QualitySettings.currentLevel != (QualityLevel)PlayerPrefs.GetInt("GraphicsQuality", (int)QualitySettings.currentLevel)) {
			QualitySettings.currentLevel = (QualityLevel)PlayerPrefs.GetInt("GraphicsQuality", (int)QualitySettings.currentLevel);
		}
		
		int w = PlayerPrefs.GetInt("Resolution Width", -1);
		int h = PlayerPrefs.GetInt("Resolution Height", -1);
		bool f = PlayerPrefs.GetInt("Fullscreen", Screen.fullScreen ? 1 : 0) > 0;
		
		// Resolution is applied when width, height or fullscreen differs from current.
		if (Screen.width != w || Screen.height != h || Screen.fullScreen != f) {
			Screen.SetResolution(w, h, f, 0);
		}
		
		// Volume defaults to full when no value is stored.
		AudioListener.volume = PlayerPrefs.GetFloat("MasterVolume", 1f);
		
		yield break;
	}
}
