using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test has its own preferences file and loads its scene fresh; what the game prints is kept.
public abstract class GameTest : IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");

	protected GameTest()
	{
		Player.output = log;
		// Engine settings a previous test may have left changed.
		Input.mousePosition = Vector3.zero;
		QualitySettings.currentLevel = QualityLevel.Good;
		AudioListener.volume = 1f;
		UnityEngine.Screen.SetResolution(1024, 768, false);
		Driver.Setup(prefsFile, string.Empty);
	}

	public void Dispose()
	{
		Player.output = Console.Out;
		GameSession.Demo = true;
		GameSession.EmailAddress = string.Empty;
		File.Delete(prefsFile);
	}

	protected static void Do(params string[] commands)
	{
		foreach (string command in commands) Driver.Run(command);
	}

	protected static string Screen() { return Driver.Show(); }

	protected string Log { get { return log.ToString(); } }

	// The main menu, settled, on a run that is not the first.
	protected void MainMenu()
	{
		PlayerPrefs.SetInt("firstTimeRun", 0);
		Driver.Load("mainLevel");
		Do("wait 2");
	}

	// Level n (from 1) picked in the level select, its board built and the camera settled.
	protected void PlayLevel(int n)
	{
		PlayerPrefs.SetInt("lastLevel", n - 1);
		MainMenu();
		Do("click Play", "wait 2", "click " + n, "wait 2");
	}

	// The shortest solution written beside each level in levels.txt: the cells to click.
	protected static int[] Solution(int n)
	{
		string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "levels.txt"));
		return lines.Where(l => l.StartsWith("# solution:")).ElementAt(n - 1).Substring(11)
			.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
	}

	protected static void Click(params int[] cells)
	{
		foreach (int cell in cells) Do("click tile " + cell, "wait 0.5");
	}

	protected static string At(int cell)
	{
		HexTile t = Driver.TileAt(cell);
		return t == null ? null : t.tileType;
	}
}
