/*
 * Plays levels through the driver and checks what the player sees: the board's cells, queued and
 * refused moves, undo and reset, the orbit camera, per-camera fog, the wisp's flare, swaying
 * flowers and the viewer scene. Board steps frames until a condition holds and reads cells back
 * from the printed board. The tests act with Do, Click and PlayLevel, then read the results with
 * At, Screen and Log.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GamePlayer;
using UnityEngine;
using Xunit;

// Frames until a condition holds; the board as the player sees it.
static class Board
{
	/// <summary>
	/// Steps frames of Player.frameTime each until the condition holds or the time runs out. The
	/// condition is checked once more after the loop, so the result is the final state even when
	/// time ran out.
	/// </summary>
	public static bool Until(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds && !condition(); t += Player.frameTime) Driver.Frame();
		return condition();
	}

	// A cell's letter and highlight from the printed board.
	public static string Cell(int n)
	{
		// Each row of the printed board starts with its first cell index, right-aligned in two
		// places after two spaces. Each cell is then three characters wide after the six-character
		// prefix. For example, n = 35 picks row "  32:" and reads 2 characters at 6 + 3 * 3 = 15.
		string row = Driver.Show().Split('\n').First(l => l.StartsWith(string.Format("  {0,2}:", n / 8 * 8)));
		return row.Substring(6 + n % 8 * 3, 2);
	}

	/// <summary>
	/// The tile types of all 64 cells, in index order, so whole boards can be compared.
	/// </summary>
	public static string[] Types() { return Enumerable.Range(0, 64).Select(i => Driver.TileAt(i).tileType).ToArray(); }
}

public class BoardTests : GameTest
{
	[Fact]
	public void BoardFollowsTheLevelAndSeasonAndHighlightsTheHoveredCell()
	{
		// The season is set before the level loads, so the level comes up in winter.
		PlayerPrefs.SetInt("season", 3);
		PlayLevel(9);
		Assert.Equal(Arena.Instance.CurrentLevelData.tiles.Select(t => t.tileType), Board.Types());
		Assert.Equal("winter mat", Arena.Instance.mat.material.mainTexture.name);
		Assert.Equal("winter back", Arena.Instance.back.material.mainTexture.name);
		// Winter is the atlas's last row; grass the fourth ground variant.
		Assert.Equal(new Vector2(0.5f, 0.75f), Driver.TileAt(26).graphic.renderer.material.mainTextureOffset);
		Assert.Equal(new Vector2(0f, 0.75f), Driver.TileAt(0).graphic.renderer.material.mainTextureOffset);
		// The wisp hovers over the gap.
		Assert.True((Wisp.instance.transform.position - Driver.TileAt(27).graphic.transform.position).magnitude < 0.01f);

		// Around the gap at 27: movable tiles glow, the fixed boulder shows a conflict.
		Assert.Equal(new[] { "g+", "W+", "O!", "g " }, new[] { 26, 28, 35, 42 }.Select(Board.Cell));
		Do("hover tile 26", "wait");
		Assert.Equal("g@", Board.Cell(26));
		// The hover mark follows the pointer: 26 drops back to its glow and the fixed boulder
		// shows x.
		Do("hover tile 35", "wait");
		Assert.Equal(new[] { "g+", "Ox" }, new[] { 26, 35 }.Select(Board.Cell));
		Do("hover tile 42", "wait");
		Assert.Equal(new[] { "O!", "g^" }, new[] { 35, 42 }.Select(Board.Cell));
	}

	[Fact]
	public void ClickedTilesQueueAndJumpInTurn()
	{
		PlayLevel(1);
		// The three clicks arrive in one step, so 34 and 35 wait behind the first jump while the
		// count still reads 1.
		Do("click tile 26", "click tile 34", "click tile 35");
		string s = Screen();
		Assert.Contains("queued: 34 35", s);
		Assert.Contains("board: moves 1, par 7", s);
		// The second jump must land within one second.
		Assert.True(Board.Until(() => Arena.Instance.Moves == 2, 1));
		Assert.Contains("queued: 35" + Environment.NewLine, Screen());
		Do("wait 0.5");
		s = Screen();
		Assert.DoesNotContain("queued", s);
		Assert.Contains("moves: 3", s);
		Assert.Contains("par: 7", s);
		// The gap went 27 → 26 → 34 → 35, so the girl is at 27 and the ground has shifted one cell
		// each way.
		Assert.Equal(new[] { "Girl", "Ground", "Ground", "Sprite" }, new[] { 27, 26, 34, 35 }.Select(At));

		// A board of more than 64 cells takes moves too.
		LevelData level = Arena.Instance.levels[0];
		// Nine rows make 72 cells. The finally block puts 8 back because the level data is shared
		// with the other tests.
		level.rows = 9;
		try
		{
			PlayLevel(1);
			Click(26);
			Assert.Equal("Girl", At(27));
			Assert.Equal(1, Arena.Instance.Moves);
		}
		finally { level.rows = 8; }
	}

	[Fact]
	public void IllegalMovesRollBackWithANudgeAndASound()
	{
		PlayLevel(9);
		// The wolf to 27, then ground round to open 26 beside the girl.
		Click(28, 19, 26);
		string[] before = Board.Types();
		Transform girl = Driver.TileAt(25).graphic.transform;
		Do("click tile 25", "wait 0.1");
		// The refused girl is lifted while the nudge plays, and it is back in place once the board
		// is restored.
		Assert.True(girl.localPosition.y > 0.05f);
		Assert.Contains("sound: sfxTileIllegal", Log);
		Do("wait 0.5");
		Assert.Equal(before, Board.Types());
		Assert.Equal(3, Arena.Instance.Moves);
		Assert.Contains("moves: 3", Screen());

		// A fixed tile refuses at once; the gap itself says nothing.
		Assert.DoesNotContain("sfxMoveIllegal", Log);
		Do("click tile 26", "wait");
		Assert.DoesNotContain("sfxMoveIllegal", Log);
		Do("click tile 35", "wait");
		Assert.Contains("sound: sfxMoveIllegal", Log);
		Assert.Equal(before, Board.Types());
	}

	[Fact]
	public void UndoResetAndTheCameraControls()
	{
		PlayLevel(1);
		Renderer flash = GameSession.instance.gameGui.renderFlash;
		Click(26);
		Do("key U");
		Assert.True(flash.enabled);
		Assert.Contains("sound: sfxUndo", Log);
		Assert.Equal("Girl", At(26));
		Assert.Contains("moves: 0", Screen());
		// Only one sound is heard, so the second U with nothing left to undo is silent. By now the
		// flash has gone out.
		Do("wait 0.3", "key U", "wait 0.3");
		Assert.Single(Regex.Matches(Log, "sfxUndo"));
		Assert.False(flash.enabled);
		Click(26, 34);
		// The Undo button reverts only the last move: 34 is ground again and the gap returns to
		// 26.
		Do("click Undo", "wait");
		Assert.Equal(new[] { "Girl", "Sprite", "Ground" }, new[] { 27, 26, 34 }.Select(At));
		Assert.Equal(2, Regex.Matches(Log, "sfxUndo").Count);

		Click(34);
		Do("key R", "wait 0.5");
		Assert.Equal(Arena.Instance.CurrentLevelData.tiles.Select(t => t.tileType), Board.Types());
		Assert.Contains("moves: 0", Screen());
		Click(26);
		Do("click Reset", "wait 0.5");
		Assert.Equal("Girl", At(26));
		// One level start each for PlayLevel, key R and the Reset button.
		Assert.Equal(3, Regex.Matches(Log, "sfxLevelStart").Count);

		// Zoom within 5 to 25, turn, recentre on a cell and back.
		OrbitCamera orbit = Arena.Instance.CameraLook.orbit;
		Vector3 home = orbit.transform.position, focus = orbit.orbitPosition;
		Do("wheel 0.6");
		// A wheel of 0.6 times zoomSpeed 5 gives 3, so 10 - 3 = 7.
		Assert.Equal(7f, orbit.orbitDistance, 3);
		Do("wheel 1");
		// 7 - 5 = 2 is clamped up to minDistance 5.
		Assert.Equal(5f, orbit.orbitDistance);
		Do("wheel -10");
		// 5 + 50 = 55 is clamped down to maxDistance 25.
		Assert.Equal(25f, orbit.orbitDistance);
		Do("key C");
		Assert.Equal(10f, orbit.orbitDistance);
		Do("hover tile 35", "drag 15 0");
		Assert.NotEqual(home, orbit.transform.position);
		Assert.Equal(focus, orbit.orbitPosition);
		Do("click Camera");
		Assert.Equal(home, orbit.transform.position);
		// A right click refocuses the orbit on the tile. Key C restores the focus, and the two
		// seconds let the main camera catch up.
		Do("rclick tile 35");
		Assert.Equal(Driver.TileAt(35).transform.position, orbit.orbitPosition);
		Do("key C", "wait 2");
		Assert.Equal(focus, orbit.orbitPosition);
		Assert.True((Camera.main.transform.position - home).magnitude < 0.01f);
	}

	// Reads the fog as a camera starts drawing.
	class FogProbe : MonoBehaviour
	{
		public bool fog;
		/// <summary>
		/// Fog is read as each camera starts drawing. Since the global setting is off afterwards,
		/// it is switched per camera.
		/// </summary>
		void OnPreRender() { fog = RenderSettings.fog; }
	}

	static float From(Vector3 spot) { return (Camera.main.transform.position - spot).magnitude; }

	[Fact]
	public void CameraBlendsFogIsPerCameraFlaresPulseAndFlowersSway()
	{
		PlayLevel(4);
		Transform orbit = Arena.Instance.CameraLook.orbit.transform;
		Vector3 menu = new Vector3(0f, 50f, -10f);
		Assert.True(From(orbit.position) < 0.01f);
		Do("click Menu", "wait 0.1");
		float far = From(menu);
		Do("wait 0.2");
		// Two tenths of a second on, the camera is closer than 90% of its earlier distance but not
		// yet there, so it blends rather than jumps.
		Assert.InRange(From(menu), 0.1f, far * 0.9f);
		Do("wait 2");
		Assert.True(From(menu) < 0.01f);
		Do("click Resume", "wait 2");
		Assert.True(From(orbit.position) < 0.01f);

		FogProbe main = Camera.main.gameObject.AddComponent<FogProbe>(), gui = Driver.Find("GUI Camera").AddComponent<FogProbe>();
		Do("wait");
		Assert.True(main.fog);
		Assert.False(gui.fog);
		Assert.False(RenderSettings.fog);

		// The flare is a camera-facing quad whose size pulses, tilted and shifted by its place on screen.
		FlareRenderer flare = Wisp.instance.GetComponentInChildren<FlareRenderer>();
		Vector3[] quad = flare.GetComponent<MeshFilter>().mesh.vertices;
		Assert.Equal(4, quad.Length);
		// A corner of a square with half-side size lies √2 × size from its centre, e.g. 0.5 gives
		// about 0.707.
		Assert.Equal(Mathf.Sqrt(2f) * flare.size, quad[0].magnitude, 3);
		float size = flare.size;
		Do("wait 0.1");
		Assert.NotEqual(size, flare.size);
		Assert.InRange(flare.size, 0.25f, 0.75f);
		Assert.NotEqual(0f, flare.angle);
		Assert.NotEqual(Vector3.zero, flare.transform.localPosition);
		// A dot product above 0.999 means the quad faces the camera within about 2.6 degrees.
		Assert.True(Vector3.Dot(flare.transform.forward, (Camera.main.transform.position - flare.transform.position).normalized) > 0.999f);

		Transform flower = Driver.TileAt(18).GetComponentInChildren<FlowerAnimator>().flower;
		Quaternion sway = flower.localRotation;
		Do("wait 0.5");
		Assert.NotEqual(sway, flower.localRotation);

		// The viewer's mirror tilts against the camera's 20 degrees; the title's shadow is black.
		Driver.Load("viewer");
		Do("wait");
		Assert.Equal(340f, Driver.Find("mirror").transform.eulerAngles.x, 2);
		// At half the factor a camera pitched 10 degrees up tilts it 5 degrees up.
		Driver.Find("mirror").GetComponent<TransformDriver>().factor = 0.5f;
		Camera.main.transform.rotation = Quaternion.Euler(-10f, 0f, 0f);
		Do("wait");
		// Euler angles read back in 0–360, so a tilt of -5 degrees shows as 355.
		Assert.Equal(355f, Driver.Find("mirror").transform.eulerAngles.x, 2);
		Assert.Equal(Color.black, Driver.Find("viewer title shadow").renderer.material.color);
	}
}
