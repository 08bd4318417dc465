/*
 * Runs a hex-tile sliding puzzle. CreateLevel spawns tiles from the current LevelData. Each frame,
 * Update maps the mouse to the nearest tile, highlights the tiles next to the sprite tile, and
 * queues clicked tiles. MoveTile swaps the head of the queue with the sprite tile as a trial: if
 * every tile's adjacency test passes the move is kept, otherwise the undo stack rolls it back.
 * Static fields on HexTile (sprite, cottage, lastMovedTile, conflicts, actions) are the state
 * shared between the arena and its tiles. When all flowers are collected, GameOverStart saves
 * stars to PlayerPrefs and NextLevel runs the debrief before moving to the next level or retrying.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Arena")]
public class Arena : MonoBehaviour
{
	/// <summary>
	/// Snapshot of the score counters plus each tile's position, graphic rotation and state string.
	/// UndoPush captures one before each trial move and UndoPop restores it.
	/// </summary>
	[Serializable]
	public class UndoState
	{
		[Serializable]
		public class TileState
		{
			public Quaternion rotation;

			public string state = string.Empty;

			public Vector3 position = Vector3.zero;
		}

		public TileState[] tiles;

		public int collectedBerries;

		public int collectedFlowers;

		public int moves;

		public UndoState()
		{
			// Room for 64 tiles; UndoPush sizes it to the level's tile count.
			tiles = new TileState[64];
		}
	}

	public enum Season
	{
		Spring,
		Summer,
		Autumn,
		Winter
	}

	public LevelData[] levels;

	/// <summary>
	/// Raw level index; read and write it through CurrentLevel so the demo clamp applies.
	/// </summary>
	[SerializeField]
	private int _currentLevel;

	public string analyticsUrl = string.Empty;

	public Camera gameCamera;

	public Texture2D[] matTextures;

	public Texture2D[] backTextures;

	public MeshRenderer mat;

	public MeshRenderer back;

	private float _midX;

	private float _midZ;

	/// <summary>
	/// Starts true so Update ignores input until CreateLevel has finished building a level.
	/// </summary>
	private bool _gameOver = true;

	private bool _guiVisible = true;

	private static Arena _instance;

	/// <summary>
	/// Stack of snapshots with the newest last. UndoPush stops adding once it holds undoSteps (500)
	/// entries, so later moves are not recorded.
	/// </summary>
	private UndoState[] _undo;

	/// <summary>
	/// Tiles clicked but not yet moved. Update hands the head to MoveTile only while _queueLock is
	/// zero.
	/// </summary>
	private HexTile[] _queue;

	private HelpManager _manager;

	private int _collectedBerries;

	private int _collectedFlowers;

	private int _berries;

	private int _flowers;

	private int _moves;

	/// <summary>
	/// Random seed taken in Start and reapplied in ClearArena, so every level build replays the
	/// same random sequence.
	/// </summary>
	private int _seed;

	private HexTile _girl;

	private HexTile _overTile;

	private HexTile[] _tiles;

	private bool retry;

	/// <summary>
	/// Lock counter: QueueLock adds one after each kept move, QueueUnlock subtracts one but never
	/// goes below zero, and QueueClear sets it back to zero.
	/// </summary>
	private int _queueLock;

	private bool _unlockSpritePart;

	private bool _unlockSeason;

	private const int undoSteps = 500;

	public const int demoLevels = 16;

	public const string demoPurchaseUrl = "http://shop.example/a-day-in-the-woods/#buynow";

	private CameraLookAt _look;

	/// <summary>
	/// Tile under the mouse when Fire2 was pressed; together with downPosition it tells a click
	/// apart from a drag when recentring the camera.
	/// </summary>
	private HexTile clickTile;

	private Vector3 downPosition;

	private bool queueEnabled = true;

	private bool isDebrief;

	public GUISkin skin;

	/// <summary>
	/// Opacity from 0 to 1 of the black overlay that OnGUI draws; CompletedGame raises it.
	/// </summary>
	private float fadeOpacity;

	public Texture2D fadeTex;

	/// <summary>
	/// In demo mode both the getter and the setter clamp to 0..15; for example, setting 20 stores
	/// 15.
	/// </summary>
	public int CurrentLevel
	{
		get
		{
			if (GameSession.Demo)
			{
				return Mathf.Clamp(_currentLevel, 0, demoLevels - 1);
			}
			return _currentLevel;
		}
		set
		{
			if (GameSession.Demo)
			{
				_currentLevel = Mathf.Clamp(value, 0, demoLevels - 1);
			}
			else
			{
				_currentLevel = value;
			}
		}
	}

	public static Arena Instance
	{
		get
		{
			return _instance;
		}
	}

	public static int MaxSeasonUnlockCount
	{
		get
		{
			return 65;
		}
	}

	public static int MaxSpriteUnlockCount
	{
		get
		{
			// Each of the three variant counts n gives n*10-10, and the largest is returned; for
			// example, 5 variants give 40.
			return Mathf.Max(ObjectRegistry.GetVariantCount("WispTrail") * 10 - 10, ObjectRegistry.GetVariantCount("WispFlare") * 10 - 10, ObjectRegistry.GetVariantCount("WispWing") * 10 - 10);
		}
	}

	public static int NextSeasonUnlock
	{
		get
		{
			// Season thresholds run 25, 45, 65 and so on. With 30 stars: (25/20+1)*20+5 = 45. With
			// 3 stars, integer division of -2 by 20 truncates to 0, giving 25.
			return ((TotalStars - 5) / 20 + 1) * 20 + 5;
		}
	}

	public static int NextSpriteUnlock
	{
		get
		{
			// Returns a step index, not a star total; for example, 23 stars give 3.
			return TotalStars / 10 + 1;
		}
	}

	public static int MaxUnlockCount
	{
		get
		{
			return Mathf.Max(MaxSeasonUnlockCount, MaxSpriteUnlockCount);
		}
	}

	public static string Runtime
	{
		get
		{
			// Whole seconds since startup, as a string, used in the analytics payloads.
			return Mathf.RoundToInt(Time.realtimeSinceStartup).ToString();
		}
	}

	public static int TotalStars
	{
		get
		{
			// Adds the saved "level[i].stars" value of every level, counting 0 for unplayed
			// levels; returns 0 when there is no instance or no level list.
			int total = 0;
			if (Instance != null && Instance.levels != null)
			{
				for (int i = 0; i < Instance.levels.Length; i++)
				{
					total += PlayerPrefs.GetInt(string.Format("level[{0}].stars", i), 0);
				}
			}
			return total;
		}
	}

	public int BerriesLevelCount
	{
		get
		{
			return _berries;
		}
	}

	public int BerriesCollectedCount
	{
		get
		{
			return _collectedBerries;
		}
	}

	public CameraLookAt CameraLook
	{
		get
		{
			// Looks up the component once and caches it.
			if (_look == null)
			{
				_look = gameCamera.GetComponent<CameraLookAt>();
			}
			return _look;
		}
	}

	public int Columns
	{
		get
		{
			return (CurrentLevelData == null) ? 0 : CurrentLevelData.columns;
		}
	}

	public int Flowers
	{
		get
		{
			return _flowers;
		}
	}

	public int FlowersCollectedCount
	{
		get
		{
			return _collectedFlowers;
		}
	}

	public LevelData CurrentLevelData
	{
		get
		{
			// An out-of-range index logs "Not found" and returns null; Columns and Rows turn that
			// into 0.
			if (levels != null && CurrentLevel < levels.Length && CurrentLevel >= 0)
			{
				return levels[CurrentLevel];
			}
			print("Not found");
			return null;
		}
	}

	public string CurrentLevelDefinition
	{
		get
		{
			// Label used in analytics events: index, display name and asset name.
			return string.Format("{0} - {1} ({2})", CurrentLevel, levels[CurrentLevel].levelName, levels[CurrentLevel].name);
		}
	}

	public Season CurrentSeason
	{
		get
		{
			// Read from PlayerPrefs "season" with a default of 0 and cast straight to the enum, so
			// 0 is Spring.
			return (Season)PlayerPrefs.GetInt("season");
		}
	}

	public bool GameOver
	{
		get
		{
			return _gameOver;
		}
		set
		{
			_gameOver = value;
			// Ending the game also clears tile trims, except on the hovered tile.
			if (_gameOver && _tiles != null)
			{
				DeselectTiles();
			}
		}
	}

	public bool GuiVisible
	{
		get
		{
			return _guiVisible;
		}
		set
		{
			_guiVisible = value;
			if (!_guiVisible)
			{
				GameSession.instance.GuiHide();
			}
			else
			{
				GameSession.instance.GuiShow();
			}
		}
	}

	public bool IsDebrief
	{
		get
		{
			return isDebrief;
		}
		set
		{
			isDebrief = value;
			// Entering the debrief discards undo history, so a finished level cannot be undone.
			if (isDebrief)
			{
				UndoClear();
			}
		}
	}

	public bool IsGirlSafe
	{
		get
		{
			if (_girl != null)
			{
				// The girl counts as unsafe as soon as any tile one step away has isHazard set.
				HexTile[] adjacentTiles = GetAdjacentTiles(_girl, 1);
				foreach (HexTile hexTile in adjacentTiles)
				{
					if (hexTile.isHazard)
					{
						return false;
					}
				}
			}
			return true;
		}
	}

	public int Moves
	{
		get
		{
			return _moves;
		}
	}

	public int Rows
	{
		get
		{
			return (CurrentLevelData == null) ? 0 : CurrentLevelData.rows;
		}
	}

	public bool QueueIsLocked
	{
		get
		{
			return _queueLock != 0;
		}
	}

	public int QueueLength
	{
		get
		{
			return (_queue != null) ? _queue.Length : 0;
		}
	}

	public bool Retry
	{
		get
		{
			return retry;
		}
		set
		{
			retry = value;
		}
	}

	public bool UnlockSeason
	{
		get
		{
			return _unlockSeason;
		}
	}

	public bool UnlockSpritePart
	{
		get
		{
			return _unlockSpritePart;
		}
	}

	public HexTile[] Tiles
	{
		get
		{
			return _tiles;
		}
	}

	private void Awake()
	{
		// Warms shaders, sets up analytics (left disabled) and applies the saved season's textures
		// before any level exists.
		Shader.WarmupAllShaders();
		bbAnalyticsUtility.enabled = false;
		bbAnalyticsUtility.url = analyticsUrl;
		bbAnalyticsUtility.gameID = "DitW";
		bbAnalyticsUtility.Send("Initialized");
		fadeOpacity = 0f;
		SetSeason((int)CurrentSeason);
	}

	/// <summary>
	/// Returns the index of the allowHighlight tile nearest in XZ, counting only tiles whose
	/// squared distance is under 1. A point 0.8 from a tile gives 0.64 and qualifies. When nothing
	/// qualifies the result is 0, so Update treats the first tile as hovered.
	/// </summary>
	public int ClosestTile(Vector3 argPoint)
	{
		int result = 0;
		float closestDistance = 1f;
		int index = 0;
		foreach (HexTile hexTile in _tiles)
		{
			if (hexTile.allowHighlight)
			{
				float distance = bbGeometryUtility.SqrDistanceXZ(hexTile.transform.position, argPoint);
				if (distance < closestDistance)
				{
					result = index;
					closestDistance = distance;
				}
			}
			index++;
		}
		return result;
	}

	public void Collect(string argCollectable)
	{
		// Only these two names change a counter; any other string is ignored.
		if (argCollectable == "Flowers")
		{
			_collectedFlowers++;
		}
		if (argCollectable == "BerryBush")
		{
			_collectedBerries++;
		}
	}

	public void ConstrainWebDemo()
	{
		// In a fullscreen web player, leaves fullscreen and opens the purchase page.
		if (GameState.isWebPlayer && Screen.fullScreen)
		{
			Screen.fullScreen = false;
			Application.OpenURL(demoPurchaseUrl);
		}
	}

	public void StartCreateLevel()
	{
		// Stopping by name before starting ensures only one CreateLevel coroutine runs at a time.
		StopCoroutine("CreateLevel");
		StartCoroutine("CreateLevel");
	}

	public void ClearArena()
	{
		// GameOver is set first so its DeselectTiles runs while _tiles still exists; then the
		// tiles and help manager are destroyed and every counter and the queue lock are zeroed.
		GameOver = true;
		if (_manager != null)
		{
			Destroy(_manager.gameObject);
		}
		if (_tiles != null)
		{
			foreach (HexTile hexTile in _tiles)
			{
				Destroy(hexTile.gameObject);
			}
			_overTile = null;
			HexTile.sprite = null;
			_tiles = null;
		}
		IsDebrief = false;
		UnityEngine.Random.seed = _seed;
		HexTile.lastMovedTile = null;
		_girl = null;
		HexTile.sprite = null;
		_collectedBerries = 0;
		_collectedFlowers = 0;
		_moves = 0;
		_flowers = 0;
		_berries = 0;
		_queueLock = 0;
	}

	public IEnumerator CreateLevel()
	{
		// Waits until no help overlay is showing before rebuilding the level.
		while (GameSession.instance.gameGui.HelpVisible > 0)
		{
			yield return null;
		}
		PlayerPrefs.SetInt("lastLevel", CurrentLevel);
		PlayerPrefs.Save();
		Input.ResetInputAxes();
		ClearArena();
		if (CurrentLevelData.helpManager != null)
		{
			_manager = (HelpManager)Instantiate(CurrentLevelData.helpManager);
		}
		// The array is sized to columns times rows, then filled index by index from the level's
		// tile list.
		_tiles = bbArrayUtility<HexTile>.Resized(_tiles, Columns * Rows);
		GameSession.instance.gameGui.SetMoves(_moves);
		GameSession.instance.gameGui.SetPar(CurrentLevelData.par);
		GameSession.instance.gameGui.SetLevel(CurrentLevel + 1 + " - " + CurrentLevelData.levelName);
		Vector3 pos = Vector3.zero;
		SetSeason((int)CurrentSeason);
		int i = 0;
		while (i < CurrentLevelData.tiles.Length)
		{
			pos = CurrentLevelData.GetTilePosition(i);
			HexTile tile = CreateTile(CurrentLevelData.tiles[i].tileType, CurrentLevelData.tiles[i].variant, pos, CurrentLevelData.tiles[i].rotation);
			// Special types are recorded as they spawn: Girl for the hazard check, Sprite as the
			// empty slot that tiles swap with, Cottage for the ending camera and message. Berries
			// and flowers are counted for scoring.
			if (tile.tileType == "Girl")
			{
				_girl = tile;
			}
			else if (tile.tileType == "Sprite")
			{
				HexTile.sprite = (HexEmpty)tile;
			}
			else if (tile.tileType == "Cottage")
			{
				HexTile.cottage = (HexCottage)tile;
			}
			else if (tile.tileType == "BerryBush")
			{
				_berries++;
			}
			else if (tile.tileType == "Flowers")
			{
				_flowers++;
			}
			_tiles[i] = tile;
			i++;
		}
		if (MusicManager.Instance)
		{
			MusicManager.Instance.ReevaluateTracks();
		}
		GameSession.instance.gameGui.ShowBerries(_berries > 0);
		GameSession.instance.gameGui.SetBerries(false);
		GameSession.instance.gameGui.ShowFlower(_flowers);
		GameSession.instance.gameGui.SetFlower(0);
		GameSession.instance.gameGui.ResetGui();
		// Adjacency lists are rebuilt from positions before the tiles resolve against them. Only
		// after the camera reset does GameOver go false to allow input, and undo is cleared so the
		// first undo cannot reach the previous level.
		RecomputeAdjacentTiles();
		ResolveAllTiles();
		HexTile.RotateTrims();
		ResetCamera();
		GameOver = false;
		GuiVisible = true;
		UndoClear();
		SoundRegistry.PlayOneShot("sfxLevelStart", 1f);
		ShowValidMoves();
	}

	/// <summary>
	/// Spawns a registry object and parents it under the arena. The rotation is argRotation steps
	/// of 60 degrees, so 2 gives 120 degrees. Every child Rigidbody is forced kinematic while the
	/// rotation is set, then gets its saved flag back. Returns null if the spawn fails.
	/// </summary>
	public HexTile CreateTile(string argType, int argVariant, Vector3 argPosition, int argRotation)
	{
		GameObject tileObject = ObjectRegistry.Spawn(argType, argVariant);
		if (tileObject)
		{
			tileObject.transform.parent = transform;
			tileObject.transform.position = argPosition;
			HexTile tile = tileObject.GetComponent<HexTile>();
			tile.SetBaseTexture();
			Rigidbody[] bodies = tileObject.GetComponentsInChildren<Rigidbody>();
			bool[] wasKinematic = new bool[bodies.Length];
			for (int i = 0; i < bodies.Length; i++)
			{
				wasKinematic[i] = bodies[i].isKinematic;
				bodies[i].isKinematic = true;
			}
			tileObject.transform.rotation = Quaternion.Euler(0f, argRotation * 60, 0f);
			for (int j = 0; j < bodies.Length; j++)
			{
				bodies[j].isKinematic = wasKinematic[j];
			}
			return tile;
		}
		return null;
	}

	/// <summary>
	/// Clears the trim on every tile except the hovered one.
	/// </summary>
	private void DeselectTiles()
	{
		if (_tiles != null)
		{
			foreach (HexTile hexTile in _tiles)
			{
				if (hexTile == _overTile)
				{
					continue;
				}
				hexTile.trim = HexTile.Trim.None;
			}
		}
	}

	/// <summary>
	/// Blocks session input and drops hover and highlights; GameUnlock reverses this and redraws
	/// the valid moves.
	/// </summary>
	private void GameLock()
	{
		GameSession.instance.InputLock();
		_overTile = null;
		DeselectTiles();
	}

	private void GameUnlock()
	{
		GameSession.instance.InputUnlock();
		ShowValidMoves();
	}

	/// <summary>
	/// Works out the next sprite threshold (the next multiple of 10 above the old total) and the
	/// next season threshold (25, 45 and so on), each capped at its maximum, and tests only the
	/// nearer one. Example, old total 23: the sprite threshold is 30 and the season threshold is
	/// 25. The first branch fails and the second applies, so a new total of 26 sets _unlockSeason.
	/// </summary>
	private void TestUnlock(int argLastStars, int argNewStars)
	{
		int spriteUnlock = Mathf.Min(MaxSpriteUnlockCount, (argLastStars + 10) / 10 * 10);
		int seasonUnlock = Mathf.Min(MaxSeasonUnlockCount, (argLastStars - 5) / 20 * 20 + 25);
		_unlockSpritePart = false;
		_unlockSeason = false;
		if (argLastStars < spriteUnlock && (spriteUnlock < seasonUnlock || seasonUnlock < argLastStars))
		{
			// From here the parameter holds the new total.
			argLastStars = argNewStars;
			if (argLastStars >= spriteUnlock)
			{
				_unlockSpritePart = true;
			}
		}
		else if (argLastStars < seasonUnlock && (spriteUnlock > seasonUnlock || spriteUnlock <= argLastStars))
		{
			argLastStars = argNewStars;
			if (argLastStars >= seasonUnlock)
			{
				_unlockSeason = true;
			}
		}
	}

	/// <summary>
	/// Returns true at once if the game is already over. Once every flower is collected, the run
	/// earns 1 star, plus 1 if moves are within par, plus 1 if all berries were taken. For example,
	/// 12 moves against a par of 14 with 2 of 2 berries gives 3 stars. A level with no flowers
	/// completes on the first check.
	/// </summary>
	public bool GameOverStart()
	{
		if (_gameOver)
		{
			return true;
		}
		if (_flowers == _collectedFlowers)
		{
			bbAnalyticsUtility.Send("Completed Level", CurrentLevelDefinition, Runtime);
			bbAnalyticsUtility.Send("Level Moves", CurrentLevelDefinition, _moves.ToString());
			int stars = 1;
			if (_moves <= CurrentLevelData.par)
			{
				stars++;
			}
			if (BerriesLevelCount == BerriesCollectedCount)
			{
				stars++;
			}
			// The star total before saving; TestUnlock compares it with the total after saving.
			int totalStars = TotalStars;
			// A saved result is overwritten when it has fewer stars than this run, or no more stars
			// and no fewer moves, or when the level has no move count saved yet (-1).
			if (PlayerPrefs.GetInt(string.Format("level[{0}].stars", CurrentLevel), 0) <= stars)
			{
				int savedMoves = PlayerPrefs.GetInt(string.Format("level[{0}].moves", CurrentLevel), -1);
				if (savedMoves >= _moves || savedMoves < 0 || PlayerPrefs.GetInt(string.Format("level[{0}].stars", CurrentLevel), 0) < stars)
				{
					PlayerPrefs.SetInt(string.Format("level[{0}].stars", CurrentLevel), stars);
					PlayerPrefs.SetInt(string.Format("level[{0}].berry", CurrentLevel), _collectedBerries);
					PlayerPrefs.SetInt(string.Format("level[{0}].moves", CurrentLevel), _moves);
				}
			}
			int newStars = TotalStars;
			TestUnlock(totalStars, newStars);
			PlayerPrefs.SetInt("lastLevel", CurrentLevel + 1);
			// unlockedLevel only ever grows, so replaying an earlier level does not lower it.
			PlayerPrefs.SetInt("unlockedLevel", Mathf.Max(PlayerPrefs.GetInt("unlockedLevel", 0), CurrentLevel + 1));
			PlayerPrefs.Save();
			StartCoroutine("NextLevel");
			return true;
		}
		// When the level is not finished and the last moved tile is the girl, the player is
		// prompted to collect flowers.
		if (HexTile.lastMovedTile != null && HexTile.lastMovedTile.type == "Girl")
		{
			GameSession.instance.gameGui.ShowCollectFlowers();
		}
		return false;
	}

	/// <summary>
	/// Neighbours are tiles whose squared centre distance is approximately 3*argDistance; at
	/// distance 1 that means centres about the square root of 3 apart. The result stays null when
	/// no tile matches.
	/// </summary>
	private HexTile[] GetAdjacentTiles(HexTile argTile, int argDistance)
	{
		HexTile[] result = null;
		foreach (HexTile hexTile in _tiles)
		{
			if (hexTile != argTile && Mathf.Approximately((hexTile.transform.position - argTile.transform.position).sqrMagnitude, 3 * argDistance))
			{
				result = bbArrayUtility<HexTile>.Appended(result, hexTile);
			}
		}
		return result;
	}

	/// <summary>
	/// Pans to the cottage's end view if one exists, hides the GUI, fades to black over about 1.5
	/// seconds, waits until the target scene can be loaded, then loads it.
	/// </summary>
	private IEnumerator CompletedGame(string argTargetLevel)
	{
		if (HexTile.cottage != null)
		{
			Instance.CameraLook.CameraPan(HexTile.cottage.endCamera, HexTile.cottage.endCameraTarget);
		}
		fadeOpacity = 0f;
		GuiVisible = false;
		GameOver = true;
		while (true)
		{
			fadeOpacity = Mathf.MoveTowards(fadeOpacity, 1f, Time.deltaTime / 1.5f);
			yield return null;
			if (Mathf.Approximately(fadeOpacity, 1f))
			{
				break;
			}
		}
		while (!Application.CanStreamedLevelBeLoaded(argTargetLevel))
		{
			yield return null;
		}
		Application.LoadLevel(argTargetLevel);
	}

	private void LevelNext()
	{
		int nextLevel = CurrentLevel + 1;
		// The demo ends after 16 levels; going past the last level loads the demo end scene or the
		// credits.
		int levelCount = GameSession.Demo ? demoLevels : levels.Length;
		if (nextLevel >= levelCount)
		{
			StartCoroutine(CompletedGame(GameSession.Demo ? "demoEnd" : "endGameCredits"));
			return;
		}
		CurrentLevel = nextLevel;
		StartCreateLevel();
	}

	private void LevelPrevious()
	{
		// Steps back with wraparound, so level 0 goes to the last level.
		CurrentLevel = (CurrentLevel - 1 + levels.Length) % levels.Length;
		StartCreateLevel();
	}

	private void LevelReset()
	{
		StartCreateLevel();
	}

	/// <summary>
	/// A tile can move only if it is not the sprite, has no Fixed flag, has isMovable set, and has
	/// the sprite among its direct neighbours.
	/// </summary>
	private bool Movable(HexTile argTile)
	{
		if (argTile == HexTile.sprite || (argTile.flags & HexTile.Fixed) > 0)
		{
			return false;
		}
		if (argTile.isMovable)
		{
			HexTile[] adjacentTiles = GetAdjacentTiles(argTile, 1);
			if (adjacentTiles != null)
			{
				foreach (HexTile hexTile in adjacentTiles)
				{
					if (hexTile == HexTile.sprite)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Runs a trial move. It takes a snapshot, swaps the head tile with the sprite, rebuilds
	/// adjacency, resolves twice, and tests every tile. If the test passes, both positions are
	/// restored, JumpTo runs toward the sprite, and the sprite takes the tile's old place. Actions
	/// gathered while resolving then run once, and the queue locks. If the test fails, the snapshot
	/// restores everything, the queue empties, and conflicting tiles are nudged.
	/// </summary>
	private void MoveTile()
	{
		if (!queueEnabled)
		{
			return;
		}
		// An unmovable head tile, or the game having ended, drops the whole queue rather than just
		// that tile.
		if (!Movable(_queue[0]) || GameOver)
		{
			QueueClear();
			_queue = null;
			return;
		}
		UndoPush();
		HexTile.lastMovedTile = null;
		Vector3 tilePosition = _queue[0].transform.position;
		Vector3 spritePosition = HexTile.sprite.transform.position;
		_queue[0].transform.position = spritePosition;
		HexTile.sprite.transform.position = tilePosition;
		_moves++;
		RecomputeAdjacentTiles();
		ResolveAllTiles();
		ResolveAllTiles();
		HexTile.lastMovedTile = _queue[0];
		if (TestAllTiles())
		{
			_queue[0].transform.position = tilePosition;
			HexTile.sprite.transform.position = spritePosition;
			_queue[0].JumpTo(HexTile.sprite);
			HexTile.sprite.transform.position = tilePosition;
			RecomputeAdjacentTiles();
			ResolveAllTiles();
			HexTile.RotateTrims();
			_queue = bbArrayUtility<HexTile>.Deleted(_queue, 0);
			if (HexTile.actions != null)
			{
				foreach (HexTile.TileActionFunc tileActionFunc in HexTile.actions)
				{
					tileActionFunc();
				}
				HexTile.actions = null;
			}
			QueueLock();
		}
		else
		{
			UndoPop();
			QueueClear();
			RecomputeAdjacentTiles();
			ResolveAllTiles();
			if (HexTile.conflicts != null)
			{
				foreach (HexTile hexTile in HexTile.conflicts)
				{
					hexTile.Nudge();
				}
			}
			// Actions gathered during a rejected trial are thrown away without running.
			HexTile.actions = null;
		}
		// Runs on both paths; after a rollback, _moves holds the restored count.
		GameSession.instance.gameGui.SetMoves(_moves);
	}

	private void NextLevelCancel()
	{
		StopCoroutine("NextLevel");
	}

	/// <summary>
	/// Does nothing if the game is already over. Otherwise it blocks input, waits for GUI
	/// transitions, plays the door sound and waits 75% of its length, shows the completion message
	/// if one exists and waits for its bubble to close, then opens the debrief. When something else
	/// clears IsDebrief, it retries or advances.
	/// </summary>
	private IEnumerator NextLevel()
	{
		if (GameOver)
		{
			yield break;
		}
		retry = false;
		GameOver = true;
		yield return new WaitForSeconds(0.3f);
		while (GameSession.instance.gameGui.InTransition)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.75f);
		GuiVisible = false;
		AudioSource source = SoundRegistry.PlayOneShot("sfxDebriefDoor", 1f);
		yield return new WaitForSeconds(source.clip.length * 0.75f);
		if (Instance.CurrentLevelData.completeSound != string.Empty)
		{
			SoundRegistry.PlayOneShot(Instance.CurrentLevelData.completeSound, 1f);
		}
		if (Instance.CurrentLevelData.completeString != string.Empty)
		{
			HexTile.cottage.SendMessage("ShowMessage");
			GameSession.instance.gameGui.PressAnyKey = true;
			while (HexTile.cottage.BubbleShowing)
			{
				yield return null;
			}
			GameSession.instance.gameGui.PressAnyKey = false;
		}
		yield return new WaitForSeconds(0.05f);
		IsDebrief = true;
		SoundRegistry.PlayOneShot("sfxLevelEnd", 1f);
		GameSession.instance.DebriefShow();
		while (IsDebrief)
		{
			yield return null;
		}
		// If the session ended during the debrief, stops without hiding it or loading a level.
		if (!GameState.GameInSession)
		{
			yield break;
		}
		GameSession.instance.DebriefHide();
		if (retry)
		{
			LevelReset();
		}
		else
		{
			LevelNext();
		}
	}

	private void OnEnable()
	{
		// The first enabled instance becomes the static Instance.
		if (_instance == null)
		{
			_instance = this;
		}
	}

	private void OnGUI()
	{
		if (fadeOpacity > 0f)
		{
			// Black scaled by opacity, drawn over a rect larger than the screen on every side.
			GUI.color = Color.black * fadeOpacity;
			GUI.DrawTexture(new Rect(-10f, -10f, Screen.width + 50f, Screen.height + 50f), fadeTex);
		}
	}

	private void QueueAdd()
	{
		// The hovered tile is appended even if it is already queued; the sprite itself is never
		// queued.
		if (_overTile != null && HexTile.sprite != null && _overTile != HexTile.sprite)
		{
			_queue = bbArrayUtility<HexTile>.Appended(_queue, _overTile);
			_overTile.QueueAdd();
		}
	}

	private void QueueClear()
	{
		// Removes every tile's queue marker and resets the lock along with the queue.
		foreach (HexTile hexTile in _tiles)
		{
			hexTile.QueueRemove();
		}
		_queueLock = 0;
		_queue = null;
	}

	public void QueueLock()
	{
		_queueLock++;
	}

	public void QueueUnlock()
	{
		if (_queueLock != 0)
		{
			_queueLock--;
		}
	}

	private void RecomputeAdjacentTiles()
	{
		// Each call scans every tile, so this step takes time quadratic in the tile count.
		for (int i = 0; i < _tiles.Length; i++)
		{
			_tiles[i].adjacent = GetAdjacentTiles(_tiles[i], 1);
		}
	}

	/// <summary>
	/// Takes orbit distance and focus from the level data. In the editor outside play mode the
	/// camera is snapped straight to the orbit transform.
	/// </summary>
	public void ResetCamera()
	{
		CameraLookAt look = gameCamera.GetComponent<CameraLookAt>();
		OrbitCamera orbit = look.orbit;
		orbit.orbitDistance = levels[CurrentLevel].cameraDistance;
		orbit.orbitDistanceDefault = levels[CurrentLevel].cameraDistance;
		orbit.orbitPosition = levels[CurrentLevel].cameraFocus;
		orbit.Recenter();
		look.arenaTarget.position = levels[CurrentLevel].cameraFocus;
		if (Application.isEditor && !Application.isPlaying)
		{
			look.transform.position = orbit.transform.position;
			look.transform.rotation = orbit.transform.rotation;
		}
	}

	public void RecenterCamera(HexTile argTile)
	{
		CameraLookAt look = gameCamera.GetComponent<CameraLookAt>();
		OrbitCamera orbit = look.orbit;
		orbit.orbitPosition = argTile.transform.position;
		look.arenaTarget.position = argTile.transform.position;
	}

	/// <summary>
	/// Triggered by the R key. It is ignored outside a session or once the game is over; otherwise
	/// it sets GameOver to block input, waits briefly, then rebuilds the level.
	/// </summary>
	private IEnumerator ResetLevel()
	{
		if (!GameState.GameInSession || GameOver)
		{
			yield break;
		}
		HelpManager.HideAll();
		GameOver = true;
		bbAnalyticsUtility.Send("Reset", CurrentLevelDefinition, Runtime);
		yield return new WaitForSeconds(0.3f);
		StartCreateLevel();
	}

	private void ResolveAllTiles()
	{
		for (int i = 0; i < _tiles.Length; i++)
		{
			_tiles[i].ResolveTileAdjacencies();
		}
	}

	public void SetSeason(int argSeason)
	{
		// The season index selects textures in enum order (Spring = 0), then retextures any
		// existing tiles.
		mat.material.mainTexture = matTextures[argSeason];
		back.material.mainTexture = backTextures[argSeason];
		if (Tiles == null)
		{
			return;
		}
		foreach (HexTile hexTile in Tiles)
		{
			if (hexTile != null)
			{
				hexTile.SetBaseTexture();
			}
		}
	}

	/// <summary>
	/// Trims every neighbour of the sprite, Edit for the hovered one and Valid for the rest, and
	/// returns how many of them have isMovable set.
	/// </summary>
	private int ShowValidMoves()
	{
		int result = 0;
		if (HexTile.sprite != null)
		{
			HexTile[] adjacentTiles = GetAdjacentTiles(HexTile.sprite, 1);
			if (adjacentTiles != null)
			{
				foreach (HexTile hexTile in adjacentTiles)
				{
					if (hexTile == _overTile)
					{
						hexTile.trim = HexTile.Trim.Edit;
					}
					else
					{
						hexTile.trim = HexTile.Trim.Valid;
					}
					if (hexTile.isMovable)
					{
						result++;
					}
				}
			}
		}
		return result;
	}

	private void Start()
	{
		_seed = UnityEngine.Random.seed;
	}

	public void GameSessionRestart()
	{
		// Shows the help on the first run, then rebuilds the level.
		GameSession.instance.gameGui.HelpVisible = GameState.Instance.FirstTimeRun ? 1 : 0;
		StartCreateLevel();
	}

	private bool TestAllTiles()
	{
		HexTile.conflicts = null;
		bool valid = true;
		for (int i = 0; i < _tiles.Length; i++)
		{
			// Using &= lets every tile run its test even after one fails, so the full set of tiles
			// is checked.
			valid &= _tiles[i].TestTileAdjacencies();
		}
		return valid;
	}

	public void UndoClear()
	{
		_undo = null;
	}

	public void UndoMove()
	{
		if (UndoPop())
		{
			GameSession.instance.gameGui.ShowFlash();
			SoundRegistry.PlayOneShot("sfxUndo", 1f);
		}
	}

	/// <summary>
	/// Refuses when there is no snapshot or the game is over. It stops tweens on the arena and its
	/// children, then restores counters and each tile's position, graphic rotation and state by
	/// index. This relies on _tiles keeping the order it had when the snapshot was taken. The
	/// sprite's graphic is raised 0.5 and every other graphic is zeroed. Finally it pops the entry
	/// and re-resolves the tiles.
	/// </summary>
	private bool UndoPop()
	{
		if (_undo == null || _undo.Length == 0 || GameOver)
		{
			return false;
		}
		QueueClear();
		iTween.Stop(gameObject, true);
		HexTile.lastMovedTile = null;
		int last = _undo.Length - 1;
		UndoState undoState = _undo[last];
		_collectedBerries = undoState.collectedBerries;
		_collectedFlowers = undoState.collectedFlowers;
		_moves = undoState.moves;
		for (int i = 0; i < _tiles.Length; i++)
		{
			_tiles[i].transform.position = undoState.tiles[i].position;
			_tiles[i].graphic.transform.rotation = undoState.tiles[i].rotation;
			_tiles[i].state = undoState.tiles[i].state;
			_tiles[i].graphic.transform.localPosition = (_tiles[i] == HexTile.sprite) ? Vector3.up * 0.5f : Vector3.zero;
		}
		Collectable.Stop();
		GameSession.instance.gameGui.SetBerries(_collectedBerries > 0);
		GameSession.instance.gameGui.SetFlower(_collectedFlowers);
		GameSession.instance.gameGui.SetMoves(_moves);
		_undo = bbArrayUtility<UndoState>.Deleted(_undo, last);
		RecomputeAdjacentTiles();
		ResolveAllTiles();
		HexTile.RotateTrims();
		return true;
	}

	/// <summary>
	/// Snapshots the current board; the arrays are sized to _tiles.Length, replacing the
	/// constructor's 64 slots.
	/// </summary>
	private void UndoPush()
	{
		if (_undo == null || _undo.Length < undoSteps)
		{
			UndoState undoState = new UndoState();
			undoState.tiles = new UndoState.TileState[_tiles.Length];
			undoState.collectedBerries = _collectedBerries;
			undoState.collectedFlowers = _collectedFlowers;
			undoState.moves = _moves;
			for (int i = 0; i < _tiles.Length; i++)
			{
				undoState.tiles[i] = new UndoState.TileState();
				undoState.tiles[i].position = _tiles[i].transform.position;
				undoState.tiles[i].rotation = _tiles[i].graphic.transform.rotation;
				undoState.tiles[i].state = _tiles[i].state;
			}
			_undo = bbArrayUtility<UndoState>.Appended(_undo, undoState);
		}
	}

	public void UndoLastMove()
	{
		if (!GameState.GameInSession || !GameState.GameActive || GameSession.instance.inputLocked)
		{
			return;
		}
		// Update calls this every frame while U is held; waiting for the flash to end spaces out
		// repeated undos.
		if (!GameSession.instance.gameGui.flashing)
		{
			bbAnalyticsUtility.Send("Undo", CurrentLevelDefinition, Runtime);
			UndoMove();
		}
	}

	/// <summary>
	/// Each frame handles hotkeys first, then at most one queued move, then hover and clicks.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.R))
		{
			StartCoroutine("ResetLevel");
		}
		if (Input.GetKey(KeyCode.U))
		{
			UndoLastMove();
		}
		if (Input.GetButtonUp("Reset Camera"))
		{
			ResetCamera();
		}
		if (_queue != null && _queue.Length > 0 && !QueueIsLocked)
		{
			MoveTile();
		}
		if (!_gameOver && !GameSession.instance.inputLocked)
		{
			// Trims are cleared and redrawn every frame; the hovered tile keeps its trim because
			// DeselectTiles skips it.
			DeselectTiles();
			ShowValidMoves();
			Vector3 mousePoint;
			// Projects the mouse onto the y=0 plane; if that fails, the rest of this frame's hover
			// handling is skipped.
			if (!bbCameraUtility.MouseOnPlane(out mousePoint, Vector3.up, 0f))
			{
				return;
			}
			int closest = ClosestTile(mousePoint);
			HexTile hexTile = null;
			if (closest >= 0)
			{
				hexTile = _tiles[closest];
			}
			if (hexTile.tileType != "Null" && Input.GetButtonDown("Fire2"))
			{
				clickTile = hexTile;
				downPosition = Input.mousePosition;
			}
			if (Input.GetButtonUp("Fire2"))
			{
				// A release within 10 pixels (squared distance under 100) on the same tile counts
				// as a click and recentres the camera.
				if (Vector3.SqrMagnitude(downPosition - Input.mousePosition) < 100f && clickTile == hexTile)
				{
					RecenterCamera(clickTile);
				}
				clickTile = null;
			}
			// On a frame where the hovered tile changes, only its trim is set; Fire1 is read only
			// on frames where the hover stays the same.
			if (_overTile != hexTile)
			{
				_overTile = hexTile;
				if (_overTile != null && _overTile != HexTile.sprite)
				{
					if (Movable(_overTile))
					{
						_overTile.trim = HexTile.Trim.Edit;
					}
					else if (_overTile.isMovable)
					{
						_overTile.trim = HexTile.Trim.ValidOver;
					}
					else
					{
						_overTile.trim = HexTile.Trim.ConflictOver;
					}
				}
			}
			else if (Input.GetButtonDown("Fire1") && _overTile != null)
			{
				// Any isMovable tile can be queued even if it is not next to the sprite yet,
				// because MoveTile checks Movable when the tile reaches the head of the queue.
				// Other tiles, apart from the sprite, Null and Help, play the illegal-move sound.
				if (_overTile.isMovable)
				{
					QueueAdd();
				}
				else if (_overTile != HexTile.sprite && _overTile.tileType != "Null" && _overTile.tileType != "Help")
				{
					SoundRegistry.PlayOneShot("sfxMoveIllegal", 1f);
				}
			}
		}
	}
}
