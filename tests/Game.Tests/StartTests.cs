/*
 * Covers startup: the splash and intro timing that leads to the main menu, the stored display and
 * volume settings, and the update check. LocalServer answers on a loopback port with a fixed text
 * so the game's requests can be observed, and Driver.Setup points the version request at it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GamePlayer;
using UnityEngine;
using Xunit;

// A local HTTP server on a free port that answers every request with one text and keeps the
// requested paths.
sealed class LocalServer : IDisposable
{
	readonly HttpListener http = new HttpListener();
	readonly List<string> requests = new List<string>();
	public readonly string Url;

	public LocalServer(string answer)
	{
		// Binding to port 0 lets the system pick a free port, which is read back and released so
		// HttpListener can take it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		http.Prefixes.Add(Url);
		http.Start();
		// Requests are answered on a background task; when Dispose closes the listener,
		// GetContextAsync throws and the empty catch ends the loop.
		Task.Run(async () =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext c = await http.GetContextAsync();
					// This lock is shared with Requests, which copies the list, so tests read a
					// snapshot while the task may still be adding paths.
					lock (requests) requests.Add(c.Request.RawUrl);
					byte[] body = Encoding.UTF8.GetBytes(answer);
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			}
			catch (Exception) { }
		});
	}

	public string[] Requests { get { lock (requests) return requests.ToArray(); } }

	public void Dispose() { http.Close(); }
}

public class StartTests : GameTest
{
	[Fact]
	public void SplashAndIntroLeadToTheMainMenuWithDisplayDefaultsStored()
	{
		Driver.Load("splash");
		Do("wait 0.6");
		Assert.Contains("fade: 0.8", Screen());
		Do("wait 0.5");
		Assert.DoesNotContain("fade:", Screen());
		// Keys are ignored for two seconds, then one fades to the intro.
		Do("key Space", "wait 2");
		Assert.Equal("splash", Application.loadedLevelName);
		Do("key Space", "wait 2");
		Assert.Equal("intro", Application.loadedLevelName);

		// The intro waits for two presses, then a third skips to two seconds before its end.
		Do("wait 13");
		Assert.Equal("intro", Application.loadedLevelName);
		// The first two presses are ignored and the third jumps ahead; 1.5 seconds later the intro
		// is still running, and one second after that it has ended.
		Do("key Space", "key Space", "wait 1", "key Space", "wait 1.5");
		Assert.Equal("intro", Application.loadedLevelName);
		Do("wait 1");
		Assert.Equal("mainLevel", Application.loadedLevelName);

		Do("wait 1");
		Assert.Equal("GameState", GameState.Instance.name);
		Assert.Contains("highlight: Play", Screen());
		// On a first run the defaults of 1920 by 1080 fullscreen are written to PlayerPrefs and
		// applied to the screen.
		Assert.Equal(new[] { 1920, 1080, 1 }, new[] { PlayerPrefs.GetInt("Resolution Width"), PlayerPrefs.GetInt("Resolution Height"), PlayerPrefs.GetInt("Fullscreen") });
		Assert.Equal(1920, UnityEngine.Screen.width);
		Assert.True(UnityEngine.Screen.fullScreen);
	}

	[Fact]
	public void SavedDisplayAndVolumesAreAppliedAndKept()
	{
		PlayerPrefs.SetInt("Resolution Width", 800);
		PlayerPrefs.SetInt("Resolution Height", 600);
		PlayerPrefs.SetInt("Fullscreen", 0);
		PlayerPrefs.SetFloat("MasterVolume", 0.3f);
		PlayerPrefs.SetFloat("MusicVolume", 0.2f);
		MainMenu();
		Assert.Equal(new[] { 800, 600 }, new[] { UnityEngine.Screen.width, UnityEngine.Screen.height });
		Assert.False(UnityEngine.Screen.fullScreen);
		Assert.Equal(800, PlayerPrefs.GetInt("Resolution Width"));
		Assert.Equal(0.3f, AudioListener.volume);
		Assert.Equal(0.2f, MusicManager.Instance.volume);
	}

	// Local version 1.2.0 against what the update server answers.
	[Theory]
	[InlineData("1.3", true)]
	[InlineData("1.1.9", false)]
	[InlineData("1.x.0", true)]
	[InlineData("1.2", false)]
	public void UpdateNoticeShowsOnlyForANewerVersion(string remote, bool shown)
	{
		using (LocalServer server = new LocalServer(remote))
		{
			// Setup is called before MainMenu so that the version request made at launch goes to
			// this server.
			Driver.Setup(prefsFile, server.Url + "version");
			MainMenu();
			string s = Screen();
			Assert.Contains("version: 1.2.0", s);
			// 1.3 counts as newer than 1.2.0 while 1.2 does not, and the unreadable part in 1.x.0
			// still makes the notice show.
			Assert.Equal(shown, s.Contains("update notice: A new version is available!"));
			Assert.Equal(new[] { "/version" }, server.Requests);
		}
	}
}
