// Stand-in for the game engine's API: only what this project calls, headless.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Fixed values: this stub always reports a standalone player that is playing, where Unity
		/// reports the runtime it is actually in.
		/// </summary>
		public static bool isWebPlayer { get { return false; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return Player.loadedLevel; } }

		// Takes effect at the end of the frame.
		public static void LoadLevel(string name) { Player.RequestLoad(name); }
		public static bool CanStreamedLevelBeLoaded(string name) { return Player.HasLevel(name); }
		/// <summary>
		/// Only prints the address; Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Player.Print("open: " + url); }
		/// <summary>
		/// Only records the request and prints it; Unity closes the player.
		/// </summary>
		public static void Quit() { Player.quit = true; Player.Print("quit"); }
	}

	public static class Time
	{
		public static float time, deltaTime, realtimeSinceStartup;
		public static float timeScale = 1f;

		internal static void Advance(float frame)
		{
			deltaTime = frame * timeScale;
			time += deltaTime;
			// realtimeSinceStartup counts only the simulated frames, unlike Unity, where it
			// follows the real clock.
			realtimeSinceStartup += frame;
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static bool fullScreen;
		public static bool lockCursor;
		public static Resolution currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static Resolution[] resolutions = new[]
		{
			new Resolution { width = 800, height = 600, refreshRate = 60 },
			new Resolution { width = 1024, height = 768, refreshRate = 60 },
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1280, height = 800, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 }
		};

		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }

		// As in the engine, the new mode takes effect at the end of the frame.
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			// preferredRefreshRate is ignored here; Unity asks the display for that rate.
			pending = () =>
			{
				if (width > 0 && height > 0) { Screen.width = width; Screen.height = height; }
				fullScreen = fullscreen;
			};
		}

		internal static Action pending;
	}

	public static class Debug
	{
		public static void Log(object message) { Player.Print(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Player.Print("warning: " + message); }
		public static void LogError(object message) { Player.Print("error: " + message); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Player.LoadResource(path, null); }
		public static Object Load(string path, Type systemTypeInstance) { return Player.LoadResource(path, systemTypeInstance); }
	}

	// Kept in a text file (one "key<TAB>type<TAB>value" line each) whose path the host sets.
	public static class PlayerPrefs
	{
		static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);
		static string file;

		public static string path
		{
			get { return file; }
			set
			{
				file = value;
				values.Clear();
				if (file == null || !File.Exists(file)) return;
				foreach (string line in File.ReadAllLines(file))
				{
					string[] p = line.Split('\t');
					if (p.Length < 3) continue;
					string text = string.Join("\t", p, 2, p.Length - 2).Replace("\\n", "\n");
					if (p[1] == "int") values[p[0]] = int.Parse(text, CultureInfo.InvariantCulture);
					else if (p[1] == "float") values[p[0]] = float.Parse(text, CultureInfo.InvariantCulture);
					else values[p[0]] = text;
				}
			}
		}

		public static IEnumerable<KeyValuePair<string, object>> All { get { return values; } }

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }

		public static void Save()
		{
			if (file == null) return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string text = Convert.ToString(kv.Value, CultureInfo.InvariantCulture).Replace("\n", "\\n");
				lines.Add(kv.Key + "\t" + type + "\t" + text);
			}
			File.WriteAllLines(file, lines);
		}
	}

	// A real HTTP GET on a background thread.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> request;
		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			request = Task.Run(() => client.GetStringAsync(url));
		}

		public bool isDone { get { return request.IsCompleted; } }
		public string text { get { return request.IsCompletedSuccessfully ? request.Result : string.Empty; } }

		// The headless loop waits for the answer instead of spinning frames.
		internal void Wait() { try { request.Wait(TimeSpan.FromSeconds(10)); } catch (AggregateException) { } }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
