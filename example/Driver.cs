/*
 * Drives the game from outside. Setup builds the shared assets once, Load enters a scene, and
 * every input helper changes the simulated Input state and then steps at least one frame, so each
 * command takes effect before the next one. Locate turns a target into screen pixels from
 * coordinates, a board cell, or an object found by name or visible text. Show writes the scene's
 * texts, images, buttons and immediate-mode drawing as text, plus the board during a session. Run
 * maps one command line onto these helpers and prints input errors instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace GamePlayer
{
	// The host's driving functions: load a scene, run frames, feed keys and the mouse, and read the
	// screen back as text. The player program and the tests both use it.
	public static class Driver
	{
		static bool ready;
		/// <summary>
		/// The reverse of LevelFile.legend, from tile type to character, for the board view;
		/// building it throws if two legend entries share a type.
		/// </summary>
		static readonly Dictionary<string, char> codes = LevelFile.legend.ToDictionary(kv => kv.Value, kv => kv.Key);

		// Builds the assets and registers the scenes once; each call points the preferences at a file.
		public static void Setup(string prefsPath, string updateUrl)
		{
			// Only the first call builds assets and scenes; later calls just change the update URL
			// and the preferences file. MainLevel.Build reads Assets.updateUrl, so it must be set
			// before the main level is built.
			if (!ready)
			{
				Assets.Build();
				Scenes.Register();
				ready = true;
			}
			Assets.updateUrl = updateUrl ?? string.Empty;
			PlayerPrefs.path = prefsPath;
		}

		public static void Load(string scene)
		{
			// Held keys, a changed time scale and a quit flag left by the previous scene are
			// cleared before loading.
			Input.ReleaseAll();
			Time.timeScale = 1f;
			Player.quit = false;
			Application.LoadLevel(scene);
			// One frame runs on the new scene before its sounds are gathered.
			Frame();
			RegistrySound.GatherUnregisteredSounds();
		}

		public static void Frame()
		{
			Player.Frame();
			RegistrySound.UpdateTimeScale();
		}

		public static void Wait(float seconds)
		{
			// Always at least one frame: with a frame time of 0.02 s, Wait(0.5) runs 25 frames and
			// Wait(0) runs one. The loop stops early once the game quits.
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Player.frameTime));
			for (int i = 0; i < frames && !Player.quit; i++) Frame();
		}

		/// <summary>
		/// Case-insensitive; an unknown name throws ArgumentException, which Run prints.
		/// </summary>
		static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

		/// <summary>
		/// Hold and Release each step a frame, so one press spans two frames.
		/// </summary>
		public static void Press(string key) { Hold(key); Release(key); }
		public static void Hold(string key) { Input.SetKey(Key(key), true); Frame(); }
		public static void Release(string key) { Input.SetKey(Key(key), false); Frame(); }

		public static void Hover(string target)
		{
			Input.mousePosition = Locate(target);
			Frame();
		}

		public static void Click(string target, int button)
		{
			Hover(target);
			// Mouse buttons count up from Mouse0, so button 1 is Mouse1; a click takes three
			// frames: move, press, release.
			Input.SetKey(KeyCode.Mouse0 + button, true);
			Frame();
			Input.SetKey(KeyCode.Mouse0 + button, false);
			Frame();
		}

		// A right-button drag, in a few steps.
		public static void Drag(float dx, float dy)
		{
			Input.SetKey(KeyCode.Mouse1, true);
			Frame();
			// Ten equal steps from wherever the pointer already is: Drag(100, 0) moves 10 pixels a
			// frame, twelve frames in all.
			for (int i = 0; i < 10; i++)
			{
				Input.mousePosition += new Vector3(dx / 10f, dy / 10f, 0f);
				Frame();
			}
			Input.SetKey(KeyCode.Mouse1, false);
			Frame();
		}

		public static void Wheel(float amount)
		{
			Input.SetAxis("Mouse ScrollWheel", amount);
			Frame();
			// Reset after the frame so the scroll is read once and not on every later frame.
			Input.SetAxis("Mouse ScrollWheel", 0f);
		}

		// ---- finding things on screen ----

		static bool Visible(Renderer r)
		{
			// Hidden when missing, disabled, not live, flattened on any axis (as the level select
			// berry starts), or almost transparent; a renderer with no material counts as visible.
			if (r == null || !r.enabled || !Player.IsLive(r.gameObject)) return false;
			Vector3 s = r.transform.lossyScale;
			if (s.x == 0f || s.y == 0f || s.z == 0f) return false;
			return r.sharedMaterial == null || r.sharedMaterial.color.a > 0.01f;
		}

		static IEnumerable<GameObject> Live()
		{
			foreach (Transform t in (Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform))) yield return t.gameObject;
		}

		// The camera that shows an object: the deepest enabled camera whose mask has its layer.
		public static Camera CameraFor(GameObject g)
		{
			Camera best = null;
			foreach (Camera c in UnityEngine.Camera.allCameras)
				if (c.enabled && (c.cullingMask & (1 << g.layer)) != 0 && (best == null || c.depth > best.depth)) best = c;
			return best ?? UnityEngine.Camera.main;
		}

		public static GameObject Find(string name)
		{
			// "Back#2" picks the second live object named Back, counting from 1; a '#' at the
			// start or a non-numeric suffix falls through to a plain name match, and #0 or a count
			// past the end gives null.
			int hash = name.LastIndexOf('#'), nth;
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
				return Live().Where(g => g.name == name.Substring(0, hash)).ElementAtOrDefault(nth - 1);
			GameObject found = null;
			// Among same-named objects the first found wins, unless it has no collider and a later
			// one does.
			foreach (GameObject g in Live())
				if (g.name == name && (found == null || (found.collider == null && g.collider != null))) found = g;
			if (found != null) return found;
			// With no name match, a visible text mesh whose text equals the name is returned
			// instead.
			foreach (TextMesh t in (TextMesh[])UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
				if (t.text == name && Visible(t.renderer)) return t.gameObject;
			return null;
		}

		public static HexTile TileAt(int cell)
		{
			// Null before an arena and its tiles exist; each tile's cell is recomputed, so a
			// lookup costs tiles times cells distance checks.
			if (Arena.Instance == null || Arena.Instance.Tiles == null) return null;
			foreach (HexTile t in Arena.Instance.Tiles)
				if (t != null && CellOf(t) == cell) return t;
			return null;
		}

		static int CellOf(HexTile tile)
		{
			// The nearest cell centre by squared XZ distance; -1 only when the level has no tiles.
			LevelData level = Arena.Instance.CurrentLevelData;
			int best = -1;
			float bestDistance = float.MaxValue;
			for (int i = 0; i < level.tiles.Length; i++)
			{
				float d = bbGeometryUtility.SqrDistanceXZ(level.GetTilePosition(i), tile.transform.position);
				if (d < bestDistance) { bestDistance = d; best = i; }
			}
			return best;
		}

		// Screen pixels of "x y", "tile N" or an object (by name, else by its visible text).
		public static Vector3 Locate(string target)
		{
			string[] parts = target.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			float x, y;
			// Two invariant-culture numbers are used as raw screen pixels; "tile N" goes through
			// TileAt and the main camera, and a non-numeric N throws FormatException.
			if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				return new Vector3(x, y, 0f);
			if (parts.Length == 2 && parts[0] == "tile")
			{
				HexTile tile = TileAt(int.Parse(parts[1], CultureInfo.InvariantCulture));
				if (tile == null) throw new ArgumentException("no tile " + parts[1]);
				return Flat(UnityEngine.Camera.main.WorldToScreenPoint(tile.transform.position));
			}
			GameObject g = Find(target);
			if (g == null) throw new ArgumentException("nothing called '" + target + "' on screen");
			Vector3 point = g.transform.position;
			BoxCollider box = g.collider as BoxCollider;
			// A box collider's centre, moved into world space, is the aim point instead of the
			// object's pivot.
			if (box != null) point = g.transform.TransformPoint(box.center);
			return Flat(CameraFor(g).WorldToScreenPoint(point));
		}

		/// <summary>
		/// Rounded to whole pixels with z dropped.
		/// </summary>
		static Vector3 Flat(Vector3 v) { return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), 0f); }

		// ---- the screen as text ----

		public static string Show()
		{
			StringBuilder s = new StringBuilder();
			s.AppendLine("scene: " + Application.loadedLevelName);
			foreach (TextMesh t in (TextMesh[])UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
				if (t.text.Length > 0 && !t.name.EndsWith("shadow") && Visible(t.renderer)) s.AppendLine("  " + t.name + ": " + t.text.Replace("\n", " / "));
			List<string> images = new List<string>();
			foreach (Widget w in (Widget[])UnityEngine.Object.FindObjectsOfType(typeof(Widget)))
				if (w.enabled && Visible(w.renderer) && w.renderer.sharedMaterial != null && w.renderer.sharedMaterial.mainTexture != null
					&& w.renderer.sharedMaterial.mainTexture != Make.Blank) images.Add(w.renderer.sharedMaterial.mainTexture.name);
			if (images.Count > 0) s.AppendLine("images: " + string.Join(", ", images));
			if (GuiItem.CurrentHighlight != null) s.AppendLine("highlight: " + GuiItem.CurrentHighlight.name);
			List<string> buttons = new List<string>();
			foreach (GuiItem item in (GuiItem[])UnityEngine.Object.FindObjectsOfType(typeof(GuiItem)))
				if (item.enabled) buttons.Add(item.name);
			if (buttons.Count > 0) s.AppendLine("buttons: " + string.Join(", ", buttons));
			// Texture draws appear only as a fade level above 0.005 alpha; other draws are
			// reported at their rectangle centre with y converted as height − y − h/2, so on a
			// 600-pixel screen a rect at y 100, height 40, reads 480.
			foreach (Player.Drawn d in Player.drawn)
			{
				if (d.kind == "texture")
				{
					if (d.color.a > 0.005f) s.AppendLine(string.Format(CultureInfo.InvariantCulture, "fade: {0:0.00}", d.color.a));
				}
				else s.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1} at {2:0} {3:0}{4}", d.kind, d.text,
					d.rect.x + d.rect.width / 2f, Screen.height - d.rect.y - d.rect.height / 2f, d.color == Color.white ? string.Empty : " (dimmed)"));
			}
			if (Screen.lockCursor) s.AppendLine("cursor: locked");
			// The board is only written during a session with a loaded arena.
			if (GameState.GameInSession && Arena.Instance != null && Arena.Instance.Tiles != null) Board(s);
			return s.ToString();
		}

		static void Board(StringBuilder s)
		{
			LevelData level = Arena.Instance.CurrentLevelData;
			// Indexed by the cell each tile stands on, so rows print in grid order whatever the
			// order of Arena.Tiles.
			HexTile[] cells = new HexTile[level.tiles.Length];
			foreach (HexTile t in Arena.Instance.Tiles) if (t != null) cells[CellOf(t)] = t;
			List<string> queued = new List<string>(), states = new List<string>();
			s.AppendLine(string.Format("board: moves {0}, par {1}, flowers {2}/{3}", Arena.Instance.Moves, level.par,
				Arena.Instance.FlowersCollectedCount, Arena.Instance.Flowers));
			s.AppendLine("       0  1  2  3  4  5  6  7");
			for (int row = 0; row < level.rows; row++)
			{
				// Each row is labelled with its first cell: with 8 columns, row 2 reads 16 and
				// holds cells 16 to 23.
				StringBuilder line = new StringBuilder(string.Format("  {0,2}:", row * level.columns));
				for (int column = 0; column < level.columns; column++)
				{
					int i = row * level.columns + column;
					HexTile t = cells[i];
					// An empty cell prints a space, and a type missing from the legend prints '?'.
					char code = t == null ? ' ' : codes.ContainsKey(t.tileType) ? codes[t.tileType] : '?';
					if (t != null && t.state != string.Empty)
					{
						// A tile with a non-empty state prints in lower case and is also listed on
						// the states line.
						code = char.ToLowerInvariant(code);
						states.Add(i + " " + t.tileType + " " + t.state);
					}
					line.Append(' ').Append(code).Append(t == null ? ' ' : Trim(t.trim));
					// Unity names an instance of the Queue prefab Queue(Clone), so an active child
					// with that name marks the tile as queued.
					if (t != null && t.GetComponentsInChildren<Transform>().Any(c => c.name == "Queue(Clone)" && c.gameObject.active)) queued.Add(i.ToString());
				}
				s.AppendLine(line.ToString());
			}
			if (states.Count > 0) s.AppendLine("states: " + string.Join(", ", states));
			if (queued.Count > 0) s.AppendLine("queued: " + string.Join(" ", queued));
		}

		static char Trim(HexTile.Trim trim)
		{
			switch (trim)
			{
				case HexTile.Trim.Valid: return '+';
				case HexTile.Trim.ValidOver: return '^';
				case HexTile.Trim.Edit: return '@';
				case HexTile.Trim.Conflict: return '!';
				case HexTile.Trim.ConflictOver: return 'x';
				default: return ' ';
			}
		}

		public static string Prefs()
		{
			StringBuilder s = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in PlayerPrefs.All)
				s.AppendLine(kv.Key + " = " + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
			return s.ToString();
		}

		// One command line; false once the player should end.
		public static bool Run(string line)
		{
			// Splits into the command and everything after it, so "click Main Menu" keeps the
			// space in its target.
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			string arg = words.Length > 1 ? words[1] : string.Empty;
			try
			{
				switch (words[0])
				{
					// Without an argument it waits one frame time, which Wait turns into a single
					// frame.
					case "wait": Wait(arg.Length > 0 ? float.Parse(arg, CultureInfo.InvariantCulture) : Player.frameTime); break;
					case "key": Press(arg); break;
					case "hold": Hold(arg); break;
					case "release": Release(arg); break;
					case "hover": Hover(arg); break;
					case "click": Click(arg, 0); break;
					case "rclick": Click(arg, 1); break;
					case "drag":
						// A drag needs two numbers; with one, reading d[1] throws
						// IndexOutOfRangeException, which the catch below prints.
						string[] d = arg.Split(' ');
						Drag(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture));
						break;
					case "wheel": Wheel(float.Parse(arg, CultureInfo.InvariantCulture)); break;
					case "show": Player.Print(Show().TrimEnd()); break;
					case "prefs": Player.Print(Prefs().TrimEnd()); break;
					case "quit": return false;
					default: Player.Print("unknown command: " + words[0]); break;
				}
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
			{
				// Bad numbers, unknown keys or targets, and a short drag argument are printed with
				// a "? " prefix, and the script goes on; other exceptions propagate.
				Player.Print("? " + e.Message);
			}
			// A quit raised by the game itself also ends the run.
			return !Player.quit;
		}
	}
}
