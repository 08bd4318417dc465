/*
 * Checks LevelData on its own, without a scene. A new instance is an 8 by 8 grid, and changing
 * columns or rows rebuilds the tile array row by row. Shifts move the contents only when the edge
 * being pushed is empty, and validity fails with a second girl or with the girl and sprite gone.
 * Tile positions are centred on the origin and staggered by column. Level fills tiles from index
 * and type pairs, and Types lists every tile's type for counting.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelDataTests : GameTest
{
	static LevelData Level(params string[] cells)
	{
		LevelData level = ScriptableObject.CreateInstance<LevelData>();
		// Arguments are read as index then type pairs; an unpaired last entry is skipped by the i
		// + 1 bound.
		for (int i = 0; i + 1 < cells.Length; i += 2) level.tiles[int.Parse(cells[i])].tileType = cells[i + 1];
		return level;
	}

	static string[] Types(LevelData level) { return level.tiles.Select(t => t.tileType).ToArray(); }

	[Fact]
	public void NewLevelsAreEightByEightAndResizingKeepsEachRow()
	{
		LevelData level = Level("0", "Girl", "5", "Wolf", "7", "Bear", "9", "Cottage", "63", "Sprite");
		Assert.Equal(8, level.columns);
		Assert.Equal(64, level.tiles.Length);
		// Five tiles were set, so the other 59 stay Null.
		Assert.Equal(59, Types(level).Count(t => t == "Null"));

		// Shrinking drops the last columns of every row (the bear and the sprite).
		level.columns = 6;
		// At six columns, index 6 is the first cell of row 1 (old cell 8, Null) and index 7 is old
		// cell 9, the cottage. The bear at 7 and the sprite at 63 sat in the dropped columns 6 and
		// 7.
		Assert.Equal(new[] { "Girl", "Wolf", "Null", "Cottage" }, new[] { 0, 5, 6, 7 }.Select(i => level.tiles[i].tileType));
		level.columns = 8;
		// Widening again adds empty columns 6 and 7 to each row, which puts the cottage back at
		// index 9.
		Assert.Equal(new[] { "Girl", "Wolf", "Null", "Null", "Null", "Cottage" }, new[] { 0, 5, 6, 7, 8, 9 }.Select(i => level.tiles[i].tileType));
		level.rows = 7;
		Assert.Equal(56, level.tiles.Length);
		level.rows = 8;
		// Removing a row and adding it back leaves 61 Null tiles, because only the girl, wolf and
		// cottage survive.
		Assert.Equal(64, Types(level).Count(t => t == "Null") + 3);
	}

	[Fact]
	public void ShiftsMoveOnlyWhenThePushedEdgeIsEmpty()
	{
		LevelData level = Level("9", "Girl", "14", "Wolf");
		// Cells 9 and 14 are columns 1 and 6 of row 1, and both move one column right. The second
		// shift is refused because the wolf now fills the last column, at 15.
		level.ShiftColumns(1);
		Assert.Equal(new[] { "Girl", "Wolf" }, new[] { 10, 15 }.Select(i => level.tiles[i].tileType));
		level.ShiftColumns(1);
		Assert.Equal("Wolf", level.tiles[15].tileType);
		Assert.Equal("Girl", level.tiles[10].tileType);
		level.ShiftColumns(-1);
		Assert.Equal(new[] { "Girl", "Wolf" }, new[] { 9, 14 }.Select(i => level.tiles[i].tileType));

		// Moving up one row takes 9 and 14 to 1 and 6. The next upward shift is refused because
		// row 0 is occupied.
		level.ShiftRows(-1);
		Assert.Equal(new[] { "Girl", "Wolf" }, new[] { 1, 6 }.Select(i => level.tiles[i].tileType));
		level.ShiftRows(-1);
		Assert.Equal("Girl", level.tiles[1].tileType);
		level.ShiftRows(1);
		Assert.Equal("Girl", level.tiles[9].tileType);
		Assert.Equal(64, level.tiles.Length);
		// Only two tiles hold pieces, so 62 stay Null and the array length is unchanged.
		Assert.Equal(62, Types(level).Count(t => t == "Null"));
	}

	[Fact]
	public void ValidityBerriesAndTilePositions()
	{
		LevelData level = Level("0", "Girl", "1", "Cottage", "2", "Sprite", "3", "BerryBush", "4", "BerryBush");
		Assert.True(level.IsValidLevel());
		// berries counts the BerryBush tiles, two here.
		Assert.Equal(2, level.berries);
		level.tiles[5].tileType = "Girl";
		Assert.False(level.IsValidLevel());
		level.tiles[0].tileType = "Null";
		level.tiles[2].tileType = "Ground";
		Assert.False(level.IsValidLevel());

		Vector3 sum = Enumerable.Range(0, 64).Select(level.GetTilePosition).Aggregate(Vector3.zero, (a, b) => a + b);
		Assert.True(sum.magnitude < 0.01f);
		Vector3 first = level.GetTilePosition(0);
		// Neighbouring columns step kTileSpacing in x and half a tile height in z, so columns 0
		// and 2 share a z. The next row lies a full kTileHeight further on.
		Assert.Equal(HexTile.kTileSpacing, level.GetTilePosition(1).x - first.x, 4);
		Assert.Equal(HexTile.kTileHalfHeight, level.GetTilePosition(1).z - first.z, 4);
		Assert.Equal(HexTile.kTileHeight, level.GetTilePosition(8).z - first.z, 4);
		Assert.Equal(0f, level.GetTilePosition(2).z - first.z, 4);

		AtlasData atlas = ScriptableObject.CreateInstance<AtlasData>();
		atlas.atlas = new Texture2D(1, 1);
		atlas.regions = new Rect[4];
		// Clear drops the regions array but keeps the atlas texture.
		atlas.Clear();
		Assert.Null(atlas.regions);
		Assert.NotNull(atlas.atlas);
	}
}
