/*
 * Exercises the level select screen: its two pages of labels, the colour marking the last level
 * played, star counts, lock and berry bubbles, and Clear Profile and Unlock All. OpenLevelSelect
 * seeds level 1 as done with three stars in five moves and sets the last level played before
 * opening the screen. Numbers reads the label numbers from the screen text. Label finds a
 * LevelButton by the number it shows, and Stars counts that label's enabled star renderers.
 */
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

public class LevelSelectTests : GameTest
{
	// Level 1 done in 5 moves with three stars; the level select open.
	void OpenLevelSelect(int lastLevel)
	{
		PlayerPrefs.SetInt("level[0].stars", 3);
		PlayerPrefs.SetInt("level[0].moves", 5);
		PlayerPrefs.SetInt("lastLevel", lastLevel);
		MainMenu();
		Do("click Play", "wait 1");
	}

	// The level numbers shown on the labels, in order.
	static string Numbers()
	{
		// Label lines start with the ten-character prefix "  number: ", which is stripped to leave
		// the number.
		return string.Join(" ", Screen().Split('\n').Where(l => l.StartsWith("  number: ")).Select(l => l.Substring(10)));
	}

	static LevelButton Label(int n)
	{
		// Single fails the test unless exactly one LevelButton shows that number.
		return ((LevelButton[])Object.FindObjectsOfType(typeof(LevelButton))).Single(b => b.level.text == n.ToString());
	}

	static int Stars(int n) { return Label(n).stars.Count(s => s.renderer.enabled); }

	[Fact]
	public void LabelsShowStarsTheCurrentLevelAndLocksOverTwoPages()
	{
		// The last level played picks the page that opens.
		OpenLevelSelect(9);
		string s = Screen();
		// Stored last level index 9 (level 10) opens the second page. Number 11 is absent because
		// that label shows a lock instead.
		Assert.Equal("9 10 12 13 14 15 16", Numbers());
		// The stored last level, 10, is tinted green while the others stay white.
		Assert.Equal(Color.green, Label(10).level.renderer.material.color);
		Assert.Equal(Color.white, Label(9).level.renderer.material.color);
		Assert.Contains("lock: locked", s);
		Assert.Contains("up arrow", s);
		Assert.DoesNotContain("down arrow", s);
		// The second page marker is white while its page is shown and turns grey after scrolling
		// up.
		Assert.Equal(Color.white, Driver.Find("page(Clone)#2").renderer.material.color);
		Do("hover locked", "wait 0.6");
		s = Screen();
		Assert.Contains("bubble text: Bear Country", s);
		Assert.Contains("bubble text: Stars: 12", s);
		// Clicking a locked label keeps the level select open and starts no game.
		Do("click locked", "wait 1");
		Assert.Contains("level select title", Screen());
		Assert.False(GameState.GameInSession);

		Do("click scroll up", "wait 1");
		Assert.Equal("1 2 3 4 5 6 7 8", Numbers());
		Assert.Contains("down arrow", Screen());
		Assert.Equal(Color.grey, Driver.Find("page(Clone)#2").renderer.material.color);
		// Only level 1 has saved stars, so label 2 shows none.
		Assert.Equal(new[] { 3, 0 }, new[] { Stars(1), Stars(2) });
		Do("hover 1", "wait 0.6");
		s = Screen();
		Assert.Contains("bubble text: Into the Woods", s);
		Assert.Contains("bubble text: Best: 5 / Par: 7", s);
		Assert.DoesNotContain("berry", s);
		// The berry slot shows for a level with a berry, the berry once it was picked there.
		Do("hover 7", "wait 0.6");
		s = Screen();
		Assert.Contains("bubble text: " + Arena.Instance.levels[6].levelName, s);
		Assert.Contains("bubble text: Par: " + Arena.Instance.levels[6].par, s);
		Assert.Contains("berry slot: ( )", s);
		Assert.DoesNotContain("berry: berry", s);
		PlayerPrefs.SetInt("level[6].berry", 1);
		// Hovering 6 and then 7 again builds a new bubble, which reads the berry key just set.
		Do("hover 6", "hover 7", "wait 0.6");
		Assert.Contains("berry: berry", Screen());
		// Level 8's bubble has no berry part.
		Do("hover 8", "wait 0.6");
		Assert.DoesNotContain("berry", Screen());

		Do("click 2", "wait 1");
		s = Screen();
		Assert.Contains("level: 2 - Rocky Path", s);
		Assert.Contains("board: moves 0, par 10", s);
	}

	[Fact]
	public void ClearProfileAsksFirstAndUnlockAllOpensEveryLevel()
	{
		OpenLevelSelect(0);
		// The bare wait lets the question appear. No leaves the stored stars as they were.
		Do("click Clear Profile", "wait");
		Assert.Contains("question: Are you sure you want to / clear your profile? / ( This cannot be undone! )", Screen());
		Do("click No", "wait");
		Assert.Equal(3, PlayerPrefs.GetInt("level[0].stars"));
		Assert.DoesNotContain("question", Screen());

		// Yes deletes the stored stars and moves, and label 1 is redrawn with no stars.
		Do("click Clear Profile", "wait", "click Yes", "wait 1");
		Assert.False(PlayerPrefs.HasKey("level[0].stars"));
		Assert.False(PlayerPrefs.HasKey("level[0].moves"));
		Assert.False(GameState.GameInSession);
		Assert.Equal(0, Stars(1));

		// After Unlock All the second page shows label 11 as well, and it opens its level.
		Do("click Unlock All", "wait", "click scroll down", "wait 1");
		Assert.Equal("9 10 11 12 13 14 15 16", Numbers());
		Do("click 11", "wait 1");
		Assert.Contains("level: 11 - Bear Country", Screen());
	}
}
