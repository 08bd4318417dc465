/*
 * Checks the main menu and the in-game menu. Covered are arrow-key highlight movement with
 * wrapping, the delayed tooltip, the demo label and registration line, and pausing a level to
 * resume it or end the game.
 */
using GamePlayer;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void MainMenuButtonsActOnClickReturnArrowsAndHover()
	{
		MainMenu();
		string s = Screen();
		Assert.Contains("Demo label: DEMO", s);
		Assert.DoesNotContain("registered:", s);
		Assert.Contains("highlight: Play", s);

		// Down skips the hidden Resume and End Game; up from the top wraps to the bottom.
		Do("key DownArrow");
		Assert.Contains("highlight: Options", Screen());
		// From Options, the first Up returns to Play and the second wraps to Customize at the
		// bottom.
		Do("key UpArrow", "key UpArrow");
		Assert.Contains("highlight: Customize", Screen());
		Do("key Return", "wait 1");
		Assert.Contains("customize title: Customize your wisp", Screen());

		// The tooltip grows after a short delay.
		Do("click Back", "wait 1", "hover Options", "wait 0.1");
		Assert.Contains("highlight: Options", Screen());
		// At 0.1 seconds the highlight is already on but the tooltip is not shown; by 0.5 seconds
		// it is.
		Assert.DoesNotContain("bubble text", Screen());
		Do("wait 0.4");
		Assert.Contains("bubble text: Sound and display", Screen());
		Do("click Play", "wait 1");
		s = Screen();
		Assert.Contains("level select title: Choose a level", s);
		Assert.DoesNotContain("bubble text", s);
		Assert.DoesNotContain("Options label", s);
	}

	[Fact]
	public void RegisteringHidesTheDemoTagAndShowsTheAddress()
	{
		MainMenu();
		// Registering while the menu is open changes the screen only after a delay: still DEMO at
		// one second, the registration line by 2.5 seconds.
		GameSession.Demo = false;
		GameSession.EmailAddress = "ann@example.com";
		Do("wait 1");
		Assert.Contains("Demo label: DEMO", Screen());
		Do("wait 1.5");
		string s = Screen();
		Assert.DoesNotContain("Demo label", s);
		Assert.Contains("registered: registered to ann@example.com", s);

		// A registered copy shows the line from the start.
		Driver.Load("mainLevel");
		Do("wait 1");
		Assert.Contains("registered: registered to ann@example.com", Screen());
	}

	[Fact]
	public void HudMenuPausesThenResumesOrEndsTheGame()
	{
		PlayLevel(1);
		Assert.Contains("board:", Screen());
		Do("click Menu", "wait 1");
		string s = Screen();
		Assert.Contains("Resume label", s);
		Assert.Contains("End Game label", s);
		Assert.DoesNotContain("Play label", s);
		// While paused, the level's Undo button is hidden.
		Assert.DoesNotContain("Undo label", s);

		Do("click Resume", "wait 1");
		s = Screen();
		Assert.Contains("board:", s);
		Assert.Contains("Undo label", s);
		Assert.DoesNotContain("Resume label", s);

		// End Game ends the session, returns to the main menu and removes every tile object.
		Do("click Menu", "wait 1", "click End Game", "wait 1");
		s = Screen();
		Assert.False(GameState.GameInSession);
		Assert.Contains("Play label", s);
		Assert.DoesNotContain("End Game label", s);
		Assert.Null(Driver.TileAt(27));
		Assert.Empty(Object.FindObjectsOfType(typeof(HexTile)));
	}
}
