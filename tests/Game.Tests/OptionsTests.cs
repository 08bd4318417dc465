/*
 * Covers the options and customize screens. Display changes are applied with a ten-second
 * keep-or-revert question, and volume sliders are written to the preferences file. Clearing the
 * profile is also checked, as is wisp customisation, which is limited by demo mode and star
 * totals. OpenOptions stores 1024x768 windowed as the saved display, so reverts have a known
 * target. Slide drags a handle by holding the mouse, moving along x and releasing.
 */
using System.IO;
using GamePlayer;
using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
	// Saved 1024x768 windowed, the options open.
	void OpenOptions()
	{
		PlayerPrefs.SetInt("Resolution Width", 1024);
		PlayerPrefs.SetInt("Resolution Height", 768);
		PlayerPrefs.SetInt("Fullscreen", 0);
		MainMenu();
		Do("click Options", "wait 1");
	}

	// Drags a slider's handle far to one side.
	static void Slide(string handle, float dx)
	{
		Vector3 at = Driver.Locate(handle);
		// The pointer moves only in x, to the handle's position plus dx; 400 either way is taken
		// as past the end of the slider.
		Do("hover " + handle, "hold Mouse0", "hover " + (at.x + dx) + " " + at.y, "release Mouse0");
	}

	[Fact]
	public void KeptDisplaySettingsAndSlidersAreSaved()
	{
		OpenOptions();
		// One step right from 1024x768 gives 1280x720, and one step right in quality gives
		// Beautiful.
		Do("click resolution right", "click quality right", "click Fullscreen", "click Widescreen", "wait");
		string s = Screen();
		Assert.Contains("resolution value: 1280x720", s);
		Assert.Contains("quality value: Beautiful", s);
		Assert.Contains("fullscreen mark: x", s);
		Assert.Contains("widescreen mark: x", s);

		Do("click Apply", "wait");
		// Apply puts the new settings into effect at once and then asks, with a ten-second
		// countdown.
		Assert.Contains("question: Would you like to keep these settings? / (Settings will be restored in 10 seconds)", Screen());
		Do("wait 1");
		Assert.Contains("restored in 9 seconds", Screen());
		Assert.Equal(1280, UnityEngine.Screen.width);
		// Widescreen sets the camera aspect to 16:9.
		Assert.Equal(16f / 9f, Camera.main.aspect);
		// Kept: the countdown no longer reverts.
		Do("click Yes", "wait 11");
		Assert.Equal(new[] { 1280, 720, 1, 1, 4 }, new[] { PlayerPrefs.GetInt("Resolution Width"), PlayerPrefs.GetInt("Resolution Height"),
			PlayerPrefs.GetInt("Fullscreen"), PlayerPrefs.GetInt("widescreen"), PlayerPrefs.GetInt("GraphicsQuality") });
		Assert.Equal(QualityLevel.Beautiful, QualitySettings.currentLevel);
		Assert.True(UnityEngine.Screen.fullScreen);

		Slide("music handle", 400);
		Slide("effects handle", -400);
		// The music slider stops at 1, and the effects slider drives AudioListener.volume down to
		// 0.
		Assert.Equal(1f, MusicManager.Instance.volume);
		Assert.Equal(0f, AudioListener.volume);
		Do("click Back", "wait 1");
		// Leaving the screen writes the preferences file, where each entry is a tab-separated
		// name, type and value.
		string saved = File.ReadAllText(prefsFile);
		Assert.Contains("MusicVolume\tfloat\t1", saved);
		Assert.Contains("MasterVolume\tfloat\t0", saved);
	}

	[Theory]
	[InlineData("click No")]
	[InlineData("wait 10.5")]
	public void DeclinedOrTimedOutDisplaySettingsRevert(string answer)
	{
		OpenOptions();
		// Nothing changed: Apply asks nothing.
		Do("click Apply", "wait");
		Assert.DoesNotContain("question:", Screen());

		Do("click resolution right", "click Fullscreen", "click Widescreen", "click Apply", "wait");
		Assert.True(UnityEngine.Screen.fullScreen);
		// No, or letting ten seconds pass, restores 1024x768 windowed at 4:3. The saved width
		// stays 1024 and no widescreen key is written.
		Do(answer, "wait");
		Assert.Equal(new[] { 1024, 768 }, new[] { UnityEngine.Screen.width, UnityEngine.Screen.height });
		Assert.False(UnityEngine.Screen.fullScreen);
		Assert.Equal(4f / 3f, Camera.main.aspect);
		Assert.Equal(1024, PlayerPrefs.GetInt("Resolution Width"));
		Assert.False(PlayerPrefs.HasKey("widescreen"));
		string s = Screen();
		Assert.DoesNotContain("question:", s);
		Assert.Contains("options title", s);
	}

	[Fact]
	public void ClearProfileAsksFirst()
	{
		PlayerPrefs.SetInt("level[0].stars", 3);
		PlayerPrefs.SetInt("DitW_WispWing", 1);
		OpenOptions();
		Do("click Clear Profile", "wait");
		Assert.Contains("question: Are you sure you want to / clear your profile?", Screen());
		Do("click No", "wait");
		Assert.Equal(3, PlayerPrefs.GetInt("level[0].stars"));
		Do("click Clear Profile", "wait", "click Yes", "wait");
		Assert.False(PlayerPrefs.HasKey("level[0].stars"));
		Assert.False(PlayerPrefs.HasKey("DitW_WispWing"));
		// Clearing the profile removes level and wisp keys but keeps the saved display settings.
		Assert.Equal(1024, PlayerPrefs.GetInt("Resolution Width"));
		Assert.Contains("options title", Screen());

		// A question without a countdown stops the countdown of the one it replaces.
		Do("click Widescreen", "click Apply", "wait");
		GameSession.instance.Confirmation("Clear it?", null, string.Empty, string.Empty);
		Do("wait 1.5");
		// The new question is still up after 1.5 seconds.
		Assert.Contains("question: Clear it?", Screen());
	}

	[Fact]
	public void DemoCustomizeChangesNothing()
	{
		MainMenu();
		Do("click Customize", "wait 1");
		Assert.Contains("demo warning: The full game lets you change these", Screen());
		// In demo mode the wing step and colour swatch change the preview but write no preference
		// keys.
		Do("click wings right", "click colour(Clone)#3", "wait");
		string s = Screen();
		Assert.Contains("wings value: 1", s);
		Assert.Contains("WispWing label: leaf wings", s);
		Assert.False(PlayerPrefs.HasKey("DitW_WispWing"));
		Assert.False(PlayerPrefs.HasKey("DitW_WispColor"));
	}

	[Fact]
	public void CustomizeStepsThroughUnlockedPartsAndSeasons()
	{
		GameSession.Demo = false;
		// 12 stars: two variants of each part, no season but spring.
		for (int i = 0; i < 4; i++) PlayerPrefs.SetInt("level[" + i + "].stars", 3);
		MainMenu();
		// One step right moves to the second wing, which is saved as index 1.
		Do("click Customize", "wait 1", "click wings right", "wait");
		string s = Screen();
		Assert.DoesNotContain("demo warning", s);
		Assert.Contains("wings value: 2", s);
		Assert.Contains("WispWing label: butterfly wings", s);
		Assert.Equal(1, PlayerPrefs.GetInt("DitW_WispWing"));
		// The next threshold shown is 20, and no season arrow appears while spring is the only
		// season.
		Assert.Contains("next unlock: 20", s);
		Assert.DoesNotContain("season right", s);
		Do("click wings right", "wait");
		Assert.Contains("WispWing label: leaf wings", Screen());

		// The third swatch is saved as index 2 and tints every renderer of the wisp green.
		Do("click colour(Clone)#3", "wait");
		Assert.Equal(2, PlayerPrefs.GetInt("DitW_WispColor"));
		foreach (Renderer r in Wisp.instance.GetComponentsInChildren<Renderer>()) Assert.Equal(Color.green, r.material.color);

		// 27 stars: every variant and summer.
		for (int i = 4; i < 9; i++) PlayerPrefs.SetInt("level[" + i + "].stars", 3);
		// The scene is loaded again so the menu picks up the new total of 27 stars.
		Driver.Load("mainLevel");
		Do("wait 1", "click Customize", "wait 1", "click flare left", "click season right", "wait");
		s = Screen();
		Assert.Contains("WispFlare label: bright flare", s);
		Assert.Contains("season value: Summer", s);
		Assert.DoesNotContain("season right", s);
		Assert.Contains("next unlock: 30", s);
		// Summer is saved as season 1. It swaps the arena mat's texture and, once level 1 starts,
		// the music clip.
		Assert.Equal(1, PlayerPrefs.GetInt("season"));
		Assert.Equal("summer mat", Arena.Instance.mat.material.mainTexture.name);
		Do("click Back", "wait 1", "click Play", "wait 1", "click 1", "wait 1");
		Assert.Equal("music summer", MusicManager.Instance.audio.clip.name);
	}
}
