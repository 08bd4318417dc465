/*
 * Parses the level text file line by line into LevelData assets. A "level" line starts a new
 * level, "name = value" lines set its fields, and "grid" switches to reading rows lines of exactly
 * columns tile codes each. Bubble lines collect until the next level starts or the file ends, when
 * Finish turns them into a help-manager prefab for the level they came from. Format errors,
 * including number parse errors, are rethrown with the file and line number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace GamePlayer
{
	// Reads src/levels.txt (the format is described at its top) into LevelData assets.
	public static class LevelFile
	{
		/// <summary>
		/// Each character maps to one tile type; Driver builds the reverse map from this, so the
		/// types must stay distinct.
		/// </summary>
		public static readonly Dictionary<char, string> legend = new Dictionary<char, string>
		{
			{ '.', "Null" }, { '*', "Sprite" }, { 'G', "Girl" }, { 'C', "Cottage" }, { 'g', "Ground" },
			{ 'B', "Bear" }, { 'W', "Wolf" }, { 'S', "Spider" }, { 'T', "ScaryTree" }, { 'R', "Rabbit" },
			{ 'H', "Hive" }, { 'F', "Flowers" }, { 'Y', "BerryBush" }, { 'K', "Bush" }, { 'U', "TreeStump" },
			{ 'O', "Boulder" }, { 'X', "CampFire" }, { '?', "Help" }, { 'L', "WoodCutter" }
		};

		public static LevelData[] Load()
		{
			return Load(Path.Combine(AppContext.BaseDirectory, "levels.txt"));
		}

		public static LevelData[] Load(string path)
		{
			List<LevelData> levels = new List<LevelData>();
			List<HelpManager.HelpString> bubbles = new List<HelpManager.HelpString>();
			LevelData level = null;
			// gridRow is -1 outside a grid, otherwise the next grid row to fill.
			int gridRow = -1, lineNumber = 0;
			foreach (string raw in File.ReadAllLines(path))
			{
				lineNumber++;
				string line = raw.Trim();
				// Blank and '#' lines are skipped even inside a grid and do not count as grid
				// rows.
				if (line.Length == 0 || line[0] == '#')
					continue;
				try
				{
					if (gridRow >= 0)
					{
						// rows and columns are never set by this file, so each grid must match the
						// size the new LevelData already has.
						if (line.Length != level.columns)
							throw new FormatException("a grid line needs " + level.columns + " cells");
						for (int column = 0; column < line.Length; column++)
						{
							string type;
							if (!legend.TryGetValue(line[column], out type))
								throw new FormatException("unknown tile code '" + line[column] + "'");
							// Cells are row-major: with 8 columns, row 2 column 3 is tile 19.
							level.tiles[gridRow * level.columns + column].tileType = type;
						}
						if (++gridRow == level.rows)
							gridRow = -1;
						continue;
					}
					if (line == "level")
					{
						// Closes the previous level; levels.Count is still its 1-based number, so
						// its help manager is named to match, helpManager01 for level01.
						Finish(level, bubbles, levels.Count);
						level = ScriptableObject.CreateInstance<LevelData>();
						levels.Add(level);
						level.name = string.Format("level{0:00}", levels.Count);
						continue;
					}
					if (level == null)
						throw new FormatException("expected 'level'");
					if (line == "grid")
					{
						gridRow = 0;
						continue;
					}
					int equals = line.IndexOf('=');
					if (equals < 0)
						throw new FormatException("expected 'name = value'");
					string key = line.Substring(0, equals).Trim(), value = Unescape(line.Substring(equals + 1).Trim());
					switch (key)
					{
					case "levelName": level.levelName = value; break;
					// An unparsable number throws FormatException and is reported with its line
					// like any other error.
					case "par": level.par = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "requiredStars": level.requiredStars = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "cameraDistance": level.cameraDistance = float.Parse(value, CultureInfo.InvariantCulture); break;
					case "helpString": level.helpString = value; break;
					case "completeString": level.completeString = value; break;
					case "completeSound": level.completeSound = value; break;
					case "bubble": bubbles.Add(Bubble(level, value)); break;
					default: throw new FormatException("unknown field '" + key + "'");
					}
				}
				catch (FormatException e)
				{
					throw new FormatException(string.Format("{0}({1}): {2}", path, lineNumber, e.Message));
				}
			}
			if (gridRow >= 0)
				throw new FormatException(path + ": the last grid is cut short");
			Finish(level, bubbles, levels.Count);
			return levels.ToArray();
		}

		// "cell move text" or "cell TileType text".
		static HelpManager.HelpString Bubble(LevelData level, string value)
		{
			// At most three parts, so the text keeps its spaces: "12 3 Mind the wolf" gives cell
			// 12, move 3 and text "Mind the wolf". NumberStyles.None rejects a sign, so no cell is
			// negative.
			string[] parts = value.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			int cell;
			if (parts.Length < 3 || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out cell) || cell >= level.tiles.Length)
				throw new FormatException("a bubble is 'cell move-or-tile-type text'");
			HelpManager.HelpString help = new HelpManager.HelpString();
			help.position = level.GetTilePosition(cell) + Vector3.up * 1.5f;
			help.text = parts[2].Trim();
			// A number ties the bubble to that move; any other word must be a known tile type, and
			// the bubble then uses proximity to it.
			if (int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out help.move))
				help.useProximity = false;
			else if (Array.IndexOf(HexTile.tileTypes, parts[1]) >= 0)
			{
				help.useProximity = true;
				help.tileType = parts[1];
			}
			else
				throw new FormatException("unknown tile type '" + parts[1] + "'");
			return help;
		}

		static void Finish(LevelData level, List<HelpManager.HelpString> bubbles, int number)
		{
			// A level without bubbles keeps whatever helpManager it had; clearing the list stops
			// bubbles carrying into the next level.
			if (level == null || bubbles.Count == 0)
				return;
			GameObject prefab = UnityEngine.Player.Prefab(string.Format("helpManager{0:00}", number));
			HelpManager manager = prefab.AddComponent<HelpManager>();
			manager.helpStrings = bubbles.ToArray();
			level.helpManager = manager;
			bubbles.Clear();
		}

		static string Unescape(string text)
		{
			// Only the two-character \n escape is recognised.
			return text.Replace("\\n", "\n");
		}
	}
}
