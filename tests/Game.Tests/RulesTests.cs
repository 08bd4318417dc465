using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
	// A refused move leaves the tile where it was and the count as it was.
	void Refused(int cell, int moves)
	{
		string type = At(cell);
		Click(cell);
		Assert.Equal(type, At(cell));
		Assert.Equal(moves, Arena.Instance.Moves);
	}

	[Fact]
	public void GirlMayNotStandBesideASpiderOrAScaryTree()
	{
		PlayLevel(13);
		Click(26, 19, 28);
		Assert.Equal("Girl", At(27));
		// 28 is beside the spider at 21.
		Refused(27, 3);
		Assert.Contains("sound: sfxTileIllegal", Log);

		// 28 is beside the scary tree at 29 until the woodcutter clears it.
		PlayLevel(8);
		Click(20, 11, 19, 28);
		Refused(20, 4);
		Click(36, 35);
		Assert.Contains("states: 29 ScaryTree removed", Screen());
		Assert.Contains("sound: sfxScaryTreeRemove", Log);
		Click(36, 28, 20);
		Assert.Equal("Girl", At(28));
	}

	[Fact]
	public void BeastsAreDistractedByTheirRabbitOrHive()
	{
		PlayLevel(10);
		Refused(11, 0);
		// The wolf beside the rabbit eats it and stays tame for good.
		Click(20, 28);
		Assert.Contains("states: 12 Rabbit removed, 20 Wolf disabled", Screen());
		Assert.Contains("sound: sfxRabbitEaten", Log);
		Click(19, 11);
		Assert.Equal("Girl", At(19));
		Click(20);
		Assert.Contains("states: 11 Wolf disabled, 12 Rabbit removed", Screen());

		// The bear is tame only while beside its hive.
		PlayLevel(12);
		Click(11, 19);
		Refused(18, 2);
		Click(27, 28);
		Assert.Contains("states: 27 Bear disabled" + System.Environment.NewLine, Screen());
		Click(27);
		Assert.DoesNotContain("states:", Screen());
		Assert.Equal("Bear", At(28));

		// A rabbit tile without its rabbit lets the moves go on.
		PlayLevel(10);
		((HexDistraction)Driver.TileAt(12)).distraction = null;
		Click(20, 28, 19, 11);
		Assert.Equal("Girl", At(19));
	}

	[Fact]
	public void CampfireKeepsBeastsAway()
	{
		PlayLevel(14);
		Click(18, 26, 27, 28);
		// 28 is beside the fire at 21.
		Refused(36, 4);
		Do("key U", "wait 0.3");
		Click(36);
		Assert.Equal("Bear", At(27));
		Assert.Equal(4, Arena.Instance.Moves);
	}

	[Fact]
	public void WoodcutterClearsObstaclesButNotBesideABeast()
	{
		PlayLevel(6);
		Click(35, 27, 34, 25, 17, 18, 19, 28);
		Assert.DoesNotContain("removed", Screen());
		Click(27);
		Assert.Contains("states: 21 TreeStump removed, 29 Bush removed", Screen());
		Assert.Contains("sound: sfxStumpRemove", Log);
		Assert.Contains("sound: sfxBushRemove", Log);

		// A berry still on its bush is lost with it.
		PlayLevel(7);
		Click(11, 19, 27, 34, 33, 25, 26);
		Assert.DoesNotContain("lost berry", Screen());
		Click(34);
		Do("wait 0.5");
		string s = Screen();
		Assert.Contains("states: 18 BerryBush removed", s);
		Assert.Contains("lost berry: lost", s);
		Assert.Contains("sound: sfxBerriesLost", Log);

		for (int i = 0; i < 4; i++) PlayerPrefs.SetInt("level[" + i + "].stars", 3);
		PlayLevel(11);
		// 34 is beside the bear at 27.
		Refused(33, 0);
	}

	[Fact]
	public void GirlPicksFlowersAndBerriesAndTheCottageWantsEveryFlower()
	{
		PlayLevel(7);
		Click(11, 19, 27, 35, 34, 26);
		Assert.DoesNotContain("berry: berry", Screen());
		Click(27);
		Do("wait 0.5");
		Assert.Contains("states: 18 BerryBush collected", Screen());
		Assert.Contains("berry: berry", Screen());
		Assert.Contains("sound: sfxCollectBerry", Log);

		PlayLevel(4);
		Click(25, 26, 19, 28, 20);
		string s = Screen();
		Assert.Contains("flowers 1/2", s);
		Assert.Contains("states: 29 Flowers collected", s);
		Assert.Contains("flower 1: flower", s);
		Assert.Contains("sound: sfxCollectFlower", Log);
		// Undo puts the flower back.
		Do("key U", "wait 0.3");
		s = Screen();
		Assert.Contains("flowers 0/2", s);
		Assert.DoesNotContain("states:", s);
		Assert.DoesNotContain("flower 1: flower", s);
		Assert.Equal("Flowers", At(29));

		// One flower short, the cottage will not have her.
		Click(20, 21, 29, 28);
		Assert.Contains("bubble text: You must collect all the flowers / before going to granny's.", Screen());
		Assert.Contains("sound: sfxGirlAtHouseNoFlowers", Log);
		Do("wait 2");
		Assert.DoesNotContain("sound: sfxGirlAtHouse" + System.Environment.NewLine, Log);
		Assert.False(Arena.Instance.GameOver);

		// A flower tile without its flower is still picked, and the moves go on.
		PlayLevel(4);
		((HexCollectable)Driver.TileAt(29)).collectable = null;
		Click(25, 26, 19, 28, 20, 21);
		Assert.Contains("flowers 1/2", Screen());
		Assert.Equal(6, Arena.Instance.Moves);
	}

	[Fact]
	public void EveryLevelIsValidAndItsSolutionCompletesIt()
	{
		PlayerPrefs.SetInt("level[0].stars", 180);
		MainMenu();
		LevelData[] levels = Arena.Instance.levels;
		Assert.Equal(16, levels.Length);
		Assert.All(HexTile.tileTypes, type => Assert.Contains(levels, l => l.tiles.Any(t => t.tileType == type)));
		List<string> failed = new List<string>();
		for (int n = 1; n <= levels.Length; n++)
		{
			if (!GameState.GameInSession || Arena.Instance.CurrentLevel != n - 1) PlayLevel(n);
			if (!levels[n - 1].IsValidLevel()) failed.Add(n + " is not valid");
			foreach (int cell in Solution(n))
			{
				Do("click tile " + cell);
				Board.Until(() => Arena.Instance.QueueLength == 0 && !Arena.Instance.QueueIsLocked, 2);
			}
			GameGui gui = GameSession.instance.gameGui;
			Board.Until(() => gui.PressAnyKey || Arena.Instance.IsDebrief, 5);
			if (gui.PressAnyKey) Do("key Space");
			if (Board.Until(() => Arena.Instance.IsDebrief, 1))
			{
				if (n < levels.Length) Do("click Next");
			}
			else failed.Add(n + " is not complete after its solution");
		}
		Assert.True(failed.Count == 0, "level " + string.Join(", level ", failed));
	}
}
