/*
 * Runs the options menu: it pushes slider volumes to the audio system every frame and applies
 * resolution, fullscreen, widescreen and quality changes behind a keep-or-revert prompt from
 * GameSession. While a prompt is up, the component is disabled. OnDisable then saves the volumes
 * and hides the whole menu hierarchy. The prompt's callbacks (ApplyResolutionSettings,
 * RevertSettings, ProfileClearConfirm, ProfileClearCancel) are called by method name on this
 * gameObject. Each callback makes the object active and then enables the component, which runs
 * OnEnable and reloads the widgets from the screen and prefs.
 */
using UnityEngine;

[AddComponentMenu("GUI/Options")]
public class GuiOptions : MonoBehaviour
{
	public GuiSwitchResolution	resolution;
	public GuiSwitchQuality		quality;
	public GuiCheckbox			fullscreen;
	public GuiCheckbox			widescreen;	
	public GuiSlider			slideMusic;
	public GuiSlider			slideSfx;

	/// <summary>
	/// Setting enabled to false triggers OnDisable, so the menu is saved and hidden for as long as
	/// the confirmation dialog is shown.
	/// </summary>
	void ProfileClear() {
		GameSession.instance.Confirmation( "Are you sure you want to\nclear your profile?\n( This cannot be undone! )", gameObject, "ProfileClearConfirm", "ProfileClearCancel" );
		enabled = false;
	}

	void ProfileClearCancel() {
		// OnDisable deactivated the object, so it must be made active first; only the later enable
		// then runs OnEnable.
		gameObject.active = true;
		enabled = true;
	}

	void ProfileClearConfirm() {
		gameObject.active = true;
		enabled = true;
		GameSession.instance.ProfileClear();
	}
	
	void ApplySettings() {
		// Resolution and volumes take effect at once, but the display settings are written to
		// prefs only by ApplyResolutionSettings.
		Screen.SetResolution( resolution.resolution.width, resolution.resolution.height, fullscreen.State );

		PlayerPrefs.SetFloat("MusicVolume", slideMusic.Value);

		PlayerPrefs.SetFloat("MasterVolume", slideSfx.Value);
		MusicManager.Instance.volume = slideMusic.Value;
		AudioListener.volume = slideSfx.Value;

		Widescreen.SetWide( widescreen.State );

		// Widescreen is compared with its saved pref and quality with the applied level, and
		// neither changes before confirmation. So a changed widescreen or quality always brings up
		// the prompt, whose countdown is given 10 seconds.
		if ( 	( Screen.fullScreen != fullscreen.State ) || 
				( Screen.width != resolution.resolution.width ) || 
				( Screen.height != resolution.resolution.height ) ||
				( PlayerPrefs.GetInt( "widescreen" ) != ( widescreen.State ? 1 : 0 ) ) ||
				( QualitySettings.currentLevel != GuiSwitchQuality.GetQualityLevel( quality.Current ) )
			) {
			GameSession.instance.Confirmation( "Would you like to keep these settings?\n(Settings will be restored in {0:0} seconds)", 10.0f, gameObject, "ApplyResolutionSettings", "RevertSettings" );

			enabled = false;
		}
	}

	/// <summary>
	/// Persists every pending display choice, and applies quality, which ApplySettings left
	/// untouched. It then saves prefs and brings the menu back.
	/// </summary>
	void ApplyResolutionSettings( ) {
		PlayerPrefs.SetInt("Fullscreen", fullscreen.State ? 1 : 0);
		PlayerPrefs.SetInt("Resolution Width", resolution.resolution.width);
		PlayerPrefs.SetInt("Resolution Height", resolution.resolution.height);
		PlayerPrefs.SetInt("widescreen", widescreen.State ? 1 : 0);
		PlayerPrefs.SetInt("GraphicsQuality", quality.Current);
		Screen.SetResolution( resolution.resolution.width, resolution.resolution.height, fullscreen.State );
		Widescreen.SetWide( widescreen.State );
		QualitySettings.currentLevel = GuiSwitchQuality.GetQualityLevel( quality.Current );

		PlayerPrefs.Save();

		gameObject.active = true;
		enabled = true;
	}

	void RevertSettings( ) {
		// Restores the last confirmed values. Quality falls back to the current level and
		// fullscreen to the current mode when nothing was saved.
		QualitySettings.currentLevel = (QualityLevel)PlayerPrefs.GetInt("GraphicsQuality", (int)QualitySettings.currentLevel );
		int width = PlayerPrefs.GetInt("Resolution Width", -1);
		int height = PlayerPrefs.GetInt("Resolution Height", -1);
		bool isfullscreen = PlayerPrefs.GetInt("Fullscreen", Screen.fullScreen ? 1 : 0 ) > 0;
		Screen.SetResolution( width, height, isfullscreen );
		Widescreen.SetWide( PlayerPrefs.GetInt("widescreen", 0) > 0 );

		gameObject.active = true;
		enabled = true;
	}



	void OnDisable () 
	{
		PlayerPrefs.SetFloat("MusicVolume", slideMusic.Value);
		PlayerPrefs.SetFloat("MasterVolume", slideSfx.Value);
		MusicManager.Instance.volume = slideMusic.Value;
		AudioListener.volume = slideSfx.Value;

		PlayerPrefs.Save();
		
		if (gameObject != null) gameObject.SetActiveRecursively(false);
	}
	
	void OnEnable () 
	{
		// Reactivates the children that OnDisable hid.
		gameObject.SetActiveRecursively(true);

		fullscreen.State = Screen.fullScreen;
		widescreen.State = PlayerPrefs.GetInt("widescreen", 0) > 0;

		// Music defaults to half volume, as GameState reads it; sfx defaults to the listener's
		// current volume.
		slideMusic.Value = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
		slideSfx.Value = PlayerPrefs.GetFloat("MasterVolume", AudioListener.volume);
		
		// In the web player these three controls are hidden, but ApplySettings still reads them.
		resolution.gameObject.SetActiveRecursively(!GameState.isWebPlayer);
		fullscreen.gameObject.SetActiveRecursively(!GameState.isWebPlayer);
		widescreen.gameObject.SetActiveRecursively(!GameState.isWebPlayer);
	}
	/// <summary>
	/// While the menu is enabled, volumes track the sliders live; they reach prefs only through
	/// ApplySettings or OnDisable.
	/// </summary>
	void Update() 
	{
		// User Interface..

		// Sound Slider
		MusicManager.Instance.volume = slideMusic.Value;
		AudioListener.volume = slideSfx.Value;
	}
}
