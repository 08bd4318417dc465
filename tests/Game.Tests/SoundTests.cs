/*
 * Checks the sound registry and the audio managers: one-shot and looping sources, clip cycling and
 * random choice, a cap on sounds playing at once, pitch that follows Time.timeScale, fading,
 * AudioManager's "prefab:clip" names, seasonal music and analytics requests caught by a
 * LocalServer. Each test starts from the main menu or the main level so that the managers exist.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GamePlayer;
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
	/// <summary>
	/// Plays the landing sound at the origin at full volume and returns its source, or null when
	/// the registry drops the sound.
	/// </summary>
	static AudioSource Land() { return SoundRegistry.PlayOneShotAtPoint("genericTileLand", Vector3.zero, 1f); }

	[Fact]
	public void RegistersCycleCapLoopFadeAndFollowTimeScale()
	{
		MainMenu();
		// Landings cycle through their three clips; a fifth while four play is dropped.
		AudioSource[] lands = { Land(), Land(), Land(), Land() };
		// The clip name ends in a digit, so playback may start on any of the three clips; with
		// first = 2 the expected names end in 2, 3, 1, 2.
		int first = lands[0].clip.name.Last() - '0';
		Assert.Equal(Enumerable.Range(0, 4).Select(i => "genericTileLand" + ((first - 1 + i) % 3 + 1)), lands.Select(s => s.clip.name));
		Assert.Null(Land());
		Do("wait 0.5");
		// Unity's overloaded == treats a destroyed source as null, so this shows the first landing
		// was removed once it finished.
		Assert.True(lands[0] == null);
		Assert.NotNull(Land());

		// Hovering picks either of its two clips at random.
		Assert.Equal(2, Enumerable.Range(0, 40).Select(i => SoundRegistry.GetAudioClip("sfxButtonOver").name).Distinct().Count());

		AudioSource loop = SoundRegistry.PlayLoopAtPoint("sfxUndo", Vector3.zero, 1f);
		Do("wait 2");
		Assert.True(loop.isPlaying);
		Time.timeScale = 0.5f;
		Do("wait");
		Assert.Equal(0.5f, loop.pitch);
		// A sound started while time is slowed keeps its own pitch under the time scale.
		AudioSource low = SoundRegistry.PlayOneShotAtPoint("sfxUndo", Vector3.zero, 1f, 0.8f);
		// The pitch is the requested 0.8 times the 0.5 time scale, and it goes back to 0.8 once
		// the time scale returns to 1.
		Assert.Equal(0.4f, low.pitch);
		Time.timeScale = 1f;
		Do("wait");
		Assert.Equal(1f, loop.pitch);
		Assert.Equal(0.8f, low.pitch);

		SoundRegistry.Fade("sfxUndo", 0.5f);
		Do("wait 0.25");
		// Halfway through the 0.5-second fade the volume is near half; after another 0.3 seconds
		// the fade is over and the source is gone.
		Assert.InRange(loop.volume, 0.3f, 0.7f);
		Do("wait 0.3");
		Assert.True(loop == null);
	}

	[Fact]
	public void AudioManagerPlaysPrefabAndClipByName()
	{
		MainMenu();
		AudioManager audio = Driver.Find("AudioManager").GetComponent<AudioManager>();
		AudioSource chime = audio.Play("Chime:chime", Vector3.zero);
		Assert.Equal("chime", chime.clip.name);
		Assert.Contains("sound: chime", Log);
		// A known prefab with an unknown clip plays nothing and leaves no Chime instance behind.
		Assert.Null(audio.Play("Chime:nothing", Vector3.zero));
		Assert.Null(Driver.Find("Chime(Clone)"));
		// An unknown prefab part plays the clip on a bare source.
		Assert.Equal("chime", audio.Play("Nothing:chime", Vector3.zero).clip.name);
		Do("wait 0.6");
		Assert.True(chime == null);
	}

	[Fact]
	public void MusicPlaysTheSeasonTrackWithoutRestartingIt()
	{
		PlayerPrefs.SetInt("season", 2);
		PlayerPrefs.SetFloat("MusicVolume", 0.25f);
		PlayLevel(1);
		Assert.Equal(0.25f, MusicManager.Instance.volume);
		Assert.True(MusicManager.Instance.audio.loop);
		// A single music entry in the log shows the track was not restarted, and season 2 chose
		// the autumn track.
		Assert.Single(Regex.Matches(Log, "sound: music"));
		Assert.Contains("sound: music autumn", Log);
	}

	[Fact]
	public void AnalyticsSendsTheActionAndNothingWhileDisabled()
	{
		using (LocalServer server = new LocalServer("ok"))
		{
			Driver.Load("mainLevel");
			AnalyticsManager analytics = new GameObject("analytics").AddComponent<AnalyticsManager>();
			analytics.gameId = "DitW";
			analytics.host = server.Url.TrimEnd('/');
			WWW done = null;
			analytics.SendAction(w => done = w, AnalyticsManager.Action.LevelWon, "a b&c", 3);
			Do("wait");
			// The level label is URL-encoded, with the space as + and & as %26, so it stays inside
			// its query parameter.
			Assert.Equal(new[] { "/action.php?g=DitW&a=LevelWon&l=a+b%26c&v=3" }, server.Requests);
			Assert.True(done.isDone);
			Assert.Equal("ok", done.text);

			// Arena.Awake has turned the utility off.
			bbAnalyticsUtility.url = server.Url + "track";
			bbAnalyticsUtility.Send("Undo", "1", "2");
			try
			{
				bbAnalyticsUtility.enabled = true;
				bbAnalyticsUtility.Send("Reset", "1", "2");
			}
			finally { bbAnalyticsUtility.enabled = false; }
			// The utility's sends are not awaited here, so the test polls for up to five seconds
			// until a second request arrives, then waits a little longer so that an extra request,
			// such as the Undo sent while disabled, would be caught.
			for (int i = 0; i < 100 && server.Requests.Length < 2; i++) Thread.Sleep(50);
			Thread.Sleep(100);
			Assert.Equal(new[] { "/action.php?g=DitW&a=LevelWon&l=a+b%26c&v=3", "/track?g=DitW&a=Reset&l=1&v=2" }, server.Requests);
		}
	}
}
