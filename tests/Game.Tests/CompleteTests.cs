/*
 * Plays levels to their end and checks what is saved and shown afterwards: the best stars and
 * moves in preferences, the debriefing and its rising star total, star-threshold unlock messages,
 * the scene loaded after the last level, and help pages, bubbles and signs. Each test seeds
 * preferences, opens a level through PlayLevel, clicks cells from the level's solution or a set
 * route, then reads the screen text and the log. Finish waits for either the cottage prompt or the
 * debriefing, because either one may come first.
 */
using System;
using GamePlayer;
using UnityEngine;
using Xunit;

public class CompleteTests : GameTest
{
	/// <summary>
	/// Level 1's results are stored under index 0. The berry read defaults to -1, so a missing key
	/// can be told apart from a stored 0.
	/// </summary>
	static int[] Saved() { return new[] { PlayerPrefs.GetInt("level[0].stars"), PlayerPrefs.GetInt("level[0].moves"), PlayerPrefs.GetInt("level[0].berry", -1) }; }

	// Plays the cells, then passes the cottage's message with a key and waits for the debriefing.
	static void Finish(params int[] cells)
	{
		Click(cells);
		// This waits up to five seconds for whichever comes first. Its result goes unchecked
		// because the assert below covers the failing case.
		Board.Until(() => GameSession.instance.gameGui.PressAnyKey || Arena.Instance.IsDebrief, 5);
		// Space is sent only when the prompt is up, so a level that goes straight to the
		// debriefing gets no stray key.
		if (GameSession.instance.gameGui.PressAnyKey) Do("key Space");
		Assert.True(Board.Until(() => Arena.Instance.IsDebrief, 1), "no debriefing after the moves");
	}

	[Fact]
	public void FinishingSavesTheStarsAndTheDebriefingCountsThemUp()
	{
		// Levels 2 and 3 hold three stars each, which gives the six stars the debriefing count
		// starts from.
		PlayerPrefs.SetInt("level[1].stars", 3);
		PlayerPrefs.SetInt("level[2].stars", 3);
		PlayLevel(1);
		Click(Solution(1));
		Assert.True(Board.Until(() => GameSession.instance.gameGui.PressAnyKey, 3));
		Do("wait 0.5");
		Assert.Contains("bubble text: " + Arena.Instance.CurrentLevelData.completeString, Screen());
		Assert.Contains("sound: sfxGirlAtHouse", Log);
		// Level 1 is done in five moves against par 7, so 3 stars and 5 moves are saved. The berry
		// key is written as 0 rather than left missing, which would read as -1.
		Assert.Equal(new[] { 3, 5, 0 }, Saved());
		Do("key Space", "wait 0.2");
		string s = Screen();
		foreach (string shown in new[] { "level number: 1", "level name: Into the Woods", "message: Perfect!", "debrief moves: 5", "debrief par: 7", "star count: 3" })
			Assert.Contains(shown, s);
		Assert.DoesNotContain("debrief berry", s);
		// The count runs on from the other levels' six stars as each star lands.
		Do("wait 0.8");
		// After 0.8 more seconds the total has gone from 6 to 7. One second later it is 9, which
		// is 6 plus level 1's three stars, and the third star is drawn.
		Assert.Contains("star count: 7", Screen());
		Do("wait 1");
		s = Screen();
		Assert.Contains("star count: 9", s);
		Assert.Contains("star 3: *", s);

		// Retry rebuilds the board at zero moves without the debriefing. Finishing again and
		// choosing Main Menu ends the session.
		Do("click Retry", "wait 0.5");
		s = Screen();
		Assert.Contains("board: moves 0, par 7", s);
		Assert.DoesNotContain("debrief", s);
		Finish(Solution(1));
		Do("click Main Menu", "wait 1");
		Assert.False(GameState.GameInSession);
		Assert.Contains("Play label", Screen());
	}

	// Level 1 (par 7) saved with some stars and moves, then played in 5, 7 or 9 moves.
	[Theory]
	[InlineData(1, 3, 0, 3, 5)]
	[InlineData(3, 6, 0, 3, 5)]
	[InlineData(2, 5, 1, 3, 7)]
	[InlineData(3, 5, 1, 3, 5)]
	[InlineData(3, 5, 2, 3, 5)]
	public void MoreStarsOrFewerMovesReplaceTheSavedResult(int stars, int moves, int detours, int savedStars, int savedMoves)
	{
		PlayerPrefs.SetInt("level[0].stars", stars);
		PlayerPrefs.SetInt("level[0].moves", moves);
		PlayLevel(1);
		// Each detour clicks 26 then 27, adding two moves, so runs take 5, 7 or 9 moves. For
		// example, saved 1 star in 3 moves then played in 5 gives 3/5, because more stars win even
		// with more moves. Saved 2/5 then played in 7 gives 3/7. Saved 3/5 then played in 7 or 9
		// keeps 3/5.
		for (int i = 0; i < detours; i++) Click(26, 27);
		Click(Solution(1));
		// Only stars and moves are compared; the berry entry is left out.
		Assert.Equal(new[] { savedStars, savedMoves }, new[] { Saved()[0], Saved()[1] });
	}

	[Fact]
	public void TheBerryStarNeedsTheBerry()
	{
		PlayLevel(7);
		Finish(Solution(7));
		string s = Screen();
		// The level's own solution skips the berry, so the slot stays empty and the rating is
		// Excellent, not Perfect.
		Assert.Contains("debrief berry slot: ( )", s);
		Assert.DoesNotContain("debrief berry: berry", s);
		Assert.Contains("message: Excellent!", s);
		Do("click Retry", "wait 0.5");
		// These sixteen clicks pick the berry on the way. That gives Perfect and saves 3 stars, 16
		// moves and berry 1 under index 6.
		Finish(11, 19, 27, 35, 34, 26, 27, 26, 34, 33, 42, 35, 34, 35, 36, 27);
		s = Screen();
		Assert.Contains("debrief berry: berry", s);
		Assert.Contains("message: Perfect!", s);
		Assert.Equal(new[] { 3, 16, 1 }, new[] { PlayerPrefs.GetInt("level[6].stars"), PlayerPrefs.GetInt("level[6].moves"), PlayerPrefs.GetInt("level[6].berry") });
	}

	// Three stars from level 1 on top of the other levels' stars.
	[Theory]
	[InlineData(7, "unlocked: Unlocked a / New Sprite!")]
	[InlineData(22, "unlocked: Unlocked a / New Season!")]
	[InlineData(42, "unlocked: Unlocked a / New Season!")]
	[InlineData(12, null)]
	public void StarThresholdsUnlockSpritePartsAndSeasons(int others, string message)
	{
		// Stars go three at a time to levels 2 onward, with the last one taking the remainder; 7
		// gives 3, 3 and 1. With level 1's three stars the totals are 10, 25, 45 and 15, and only
		// 15 shows no unlock message.
		for (int i = 1; others > 0; i++, others -= 3) PlayerPrefs.SetInt("level[" + i + "].stars", Math.Min(3, others));
		PlayLevel(1);
		Finish(Solution(1));
		Do("wait 1.6");
		if (message == null) Assert.DoesNotContain("unlocked:", Screen());
		else Assert.Contains(message, Screen());
		// Next opens level 2, recognised by its par of 10.
		Do("click Next", "wait 0.5");
		Assert.Contains("board: moves 0, par 10", Screen());
	}

	[Theory]
	[InlineData(true, "demoEnd")]
	[InlineData(false, "endGameCredits")]
	public void TheLastLevelEndsTheDemoOrTheGame(bool demo, string scene)
	{
		GameSession.Demo = demo;
		// A large star total is stored on level 1 before level 16 is picked.
		PlayerPrefs.SetInt("level[0].stars", 180);
		PlayLevel(16);
		Finish(Solution(16));
		Do("click Next", "wait 1");
		// Next after the last level first returns to the main scene. A second later the demo or
		// full-game ending scene has loaded, chosen by GameSession.Demo.
		Assert.Equal("mainLevel", Application.loadedLevelName);
		Do("wait 1");
		Assert.Equal(scene, Application.loadedLevelName);
	}

	// Help bubble i of the level being played, as shown.
	static string Bubble(int i) { return "bubble text: " + Arena.Instance.CurrentLevelData.helpManager.helpStrings[i].text.Replace("\n", " / "); }

	[Fact]
	public void HelpPagesOnAFirstRunAndF1BubblesAndTheSign()
	{
		// The scene is loaded without MainMenu, so firstTimeRun is never set to 0 and picking
		// level 5 shows three help pages first.
		Driver.Load("mainLevel");
		Do("wait 2", "click Play", "wait 1", "click 5", "wait 1");
		Assert.Contains("images: help page 1", Screen());
		Do("key Space", "wait 0.5");
		Assert.Contains("images: help page 2", Screen());
		Do("key Space", "wait 0.5");
		Assert.Contains("images: help page 3", Screen());
		Do("key Space", "wait 1");
		string s = Screen();
		Assert.DoesNotContain("images:", s);
		Assert.Contains("level: 5 - The Woodcutter", s);
		Assert.Contains(Bubble(0), s);
		// Closing the last page writes firstTimeRun as 0; the default of 1 would show if it had
		// not been written.
		Assert.Equal(0, PlayerPrefs.GetInt("firstTimeRun", 1));
		Do("click bubble", "wait 0.5");
		Assert.DoesNotContain("bubble text", Screen());

		// F1 brings the pages back during play and hides Undo until three Space presses close them
		// again.
		Do("key F1", "wait 0.5");
		s = Screen();
		Assert.Contains("images: help page 1", s);
		Assert.DoesNotContain("Undo label", s);
		Do("key Space", "key Space", "key Space", "wait 0.5");
		s = Screen();
		Assert.DoesNotContain("images:", s);
		Assert.Contains("Undo label", s);

		// The woodcutter's bubble shows while he stands on its cell.
		Click(26, 19, 20, 21, 28, 29);
		Assert.DoesNotContain("bubble text", Screen());
		Click(36);
		// Cell 36 is where the woodcutter's bubble shows. Moving back to 29 hides it.
		Assert.Contains(Bubble(1), Screen());
		Click(29);
		Assert.DoesNotContain("bubble text", Screen());

		// The sign's text shows once the camera has panned to it, and goes on the next click.
		PlayLevel(3);
		string sign = "sign text: " + Arena.Instance.CurrentLevelData.helpString.Replace("\n", " / ");
		Assert.DoesNotContain(sign, Screen());
		Do("click tile 18", "wait 2");
		Assert.Contains(sign, Screen());
		Do("click tile 18", "wait 2");
		Assert.DoesNotContain(sign, Screen());
		// Neither click on the sign's tile counted as a move.
		Assert.Equal(0, Arena.Instance.Moves);
	}
}
