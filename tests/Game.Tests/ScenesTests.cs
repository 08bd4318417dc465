/*
 * Drives the demo ending, the end-game credits and the model viewer through the shared Driver,
 * scripted Do commands, the Screen() text dump and the Log of sounds and opened pages. Each test
 * loads its scene directly, advances time with waits and asserts on positions, time scale, cursor
 * lock and which level is loaded.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GamePlayer;
using UnityEngine;
using Xunit;

public class ScenesTests : GameTest
{
	// Runs frames until the condition holds, for at most the given seconds.
	static bool Until(Func<bool> condition, float seconds)
	{
		// Each pass runs one frame and adds one Player.frameTime, so the loop stops at the first
		// frame where the condition holds or once the seconds are used up; the final call checks
		// again, so a condition met on the last frame still counts.
		for (float t = 0f; t < seconds && !condition(); t += Player.frameTime) Driver.Frame();
		return condition();
	}

	[Fact]
	public void DemoEndHopsNagsAndClosesToTheMainLevel()
	{
		Driver.Load("demoEnd");
		Do("wait 1");
		Transform hopper = Driver.Find("Wolf(Clone)").transform.Find("graphic");
		float x = hopper.position.x;
		Do("wait 1");
		// The wolf graphic must have moved during the second wait, which shows the hop is
		// animated.
		Assert.NotEqual(x, hopper.position.x);
		Assert.Contains("sound: sfxWolfJump", Log);
		Assert.Contains("sound: genericTileLand", Log);
		string s = Screen();
		Assert.Contains("nag title: Thanks for playing the demo!", s);
		Assert.Contains("fade: 0.75", s);

		Do("click Buy");
		Assert.Contains("open: http://shop.example/a-day-in-the-woods/#buynow", Log);
		Do("click Close", "wait 1");
		s = Screen();
		Assert.DoesNotContain("nag title", s);
		Assert.Contains("fade: 0.5", s);
		// One second after Close the level is still demoEnd, and within the next 1.2 seconds it
		// becomes mainLevel.
		Assert.Equal("demoEnd", Application.loadedLevelName);
		Do("wait 1.2");
		Assert.Equal("mainLevel", Application.loadedLevelName);
	}

	[Fact]
	public void CreditsRollThenTheEndingReturnsToTheMainLevel()
	{
		Driver.Load("endGameCredits");
		Do("wait 1");
		// Top to bottom, by surname.
		string[] lines = ((TextMesh[])UnityEngine.Object.FindObjectsOfType(typeof(TextMesh))).Where(t => t.name == "credit(Clone)")
			.OrderByDescending(t => t.transform.position.y).Select(t => t.text).ToArray();
		Assert.Equal(9, lines.Length);
		// Ordering by the second space-separated word must leave the array unchanged; for example,
		// "A Smith" has to come above "B Taylor" whatever the first names are.
		Assert.Equal(lines.OrderBy(l => l.Split(' ')[1]), lines);
		Assert.Contains("congratulations: Congratulations!", Screen());

		// Holding a key keeps the congratulations; letting go starts the roll.
		Transform roll = Driver.Find("credit roll").transform;
		float y = roll.position.y;
		Do("hold Space", "wait 1");
		Assert.Equal(y, roll.position.y);
		Assert.Equal(1f, Time.timeScale);
		Do("release Space", "wait 1");
		Assert.True(roll.position.y > y);

		Do("hold Space", "wait");
		// Holding Space during the roll sets the time scale to 10, where during the
		// congratulations it stayed at 1.
		Assert.Equal(10f, Time.timeScale);
		Assert.True(Until(() => Screen().Contains("thanks: Thank you for playing!"), 5f));
		Do("release Space");
		Assert.True(Until(() => Screen().Contains("granny: Granny: There you are, dear!"), 10f));
		Assert.DoesNotContain("sfxWolfGrowl", Log);
		Assert.True(Until(() => Log.Contains("sound: sfxWolfGrowl"), 8f));
		Assert.Equal("endGameCredits", Application.loadedLevelName);
		Assert.True(Until(() => Application.loadedLevelName == "mainLevel", 6f));
	}

	[Fact]
	public void ViewerCyclesTogglesAndLocksTheCursor()
	{
		Driver.Load("viewer");
		Do("wait");
		Assert.Contains("shown: Girl", Screen());
		Assert.True(UnityEngine.Screen.lockCursor);
		Do("key Space", "key Space");
		Assert.Contains("shown: Bear", Screen());

		Do("key F2", "wait");
		string s = Screen();
		Assert.Matches("F2 flowers sway at [0-9 ]+\\(dimmed\\)", s);
		// The numbers after the F3 entry are read from the screen text and passed to click, so the
		// test clicks that entry without a hard-coded position.
		Do("click " + Regex.Match(s, "F3 mirror follows the camera at ([0-9 ]+)").Groups[1].Value, "wait");
		s = Screen();
		Assert.Matches("F3 mirror follows the camera at [0-9 ]+\\(dimmed\\)", s);
		Assert.DoesNotMatch("F4 cursor lock at [0-9 ]+\\(dimmed\\)", s);

		// Turning the cursor lock off unlocks; back on, a click locks again.
		Do("key F4");
		Assert.False(UnityEngine.Screen.lockCursor);
		Do("key F4", "click 500 300");
		Assert.True(UnityEngine.Screen.lockCursor);
		Do("key Escape");
		Assert.False(UnityEngine.Screen.lockCursor);
		Assert.True(Player.quit);
	}
}
