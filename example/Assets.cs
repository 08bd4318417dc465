/*
 * Builds the shared assets once: level data from the level file, a sound registry whose names the
 * tiles, buttons and level endings refer to, and an object registry of prefabs made from blank
 * shapes, texts and emitters. Assets.Build must run before anything reads these statics. The order
 * inside it matters. Registers scans the loaded levels, the tiles read the atlas, and the registry
 * array is copied from the entries list only after Tiles and Parts fill it. The GameState prefab
 * then takes the finished sound registry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePlayer
{
	// The assets every scene shares, built once: the sound and object registries with their
	// prefabs, the level data and the GameState prefab. Art and audio are silent placeholders.
	static class Assets
	{
		/// <summary>
		/// Copied into the GameState prefab's update-check address each time the main level is
		/// built; the driver sets it, and it is empty when no address is given.
		/// </summary>
		public static string updateUrl = string.Empty;
		public static SoundRegistry sounds;
		public static ObjectRegistry objects;
		public static LevelData[] levels;
		public static GameObject gameState;
		public static GUISkin skin;
		public static GuiItem nagBuy;
		public static Texture2D[] helpPages, matTextures, backTextures;
		/// <summary>
		/// The mat textures, back textures and music tracks all follow this order, so index n is
		/// the same season in each.
		/// </summary>
		public static readonly string[] seasons = { "spring", "summer", "autumn", "winter" };
		/// <summary>
		/// One atlas shared by every tile prefab; Build fills it before Tiles runs, so each tile
		/// receives a complete atlas.
		/// </summary>
		static AtlasData atlas;
		/// <summary>
		/// Filled in registration order by Entry; Prefab searches it, so a prefab can be looked up
		/// only after its entry has been added.
		/// </summary>
		static readonly List<ObjectRegistry.ObjectEntry> entries = new List<ObjectRegistry.ObjectEntry>();

		public static void Build()
		{
			// Levels load first because Registers reads each level's completeSound to decide which
			// extra registers to add.
			levels = LevelFile.Load();
			sounds = ScriptableObject.CreateInstance<SoundRegistry>();
			sounds.registers = Registers();
			objects = ScriptableObject.CreateInstance<ObjectRegistry>();
			skin = ScriptableObject.CreateInstance<GUISkin>();
			helpPages = Textures("help page 1", "help page 2", "help page 3");
			matTextures = Textures(Array.ConvertAll(seasons, s => s + " mat"));
			backTextures = Textures(Array.ConvertAll(seasons, s => s + " back"));
			atlas = ScriptableObject.CreateInstance<AtlasData>();
			atlas.atlas = Make.Blank;
			// Region i takes column i % 6 and row i / 6 (integer division), each a sixth wide and
			// a quarter high; for i = 13 that is column 1, row 2, a rect starting at (0.167, 0.5).
			atlas.regions = new Rect[24];
			// Six ground variants a season, one row a season.
			for (int i = 0; i < 24; i++) atlas.regions[i] = new Rect(i % 6 / 6f, i / 6 / 4f, 1f / 6f, 0.25f);
			Tiles();
			Parts();
			// The registry gets a snapshot of the entries as they stand here; an Entry added after
			// this line would not reach objects.objects.
			objects.objects = entries.ToArray();
			// Built after the sound registry exists, because the GameState component is given it.
			gameState = GameStatePrefab();
			// AudioManager plays "prefab:clip" names from these resources.
			GameObject source = Player.Prefab("Chime");
			source.AddComponent<AudioSource>();
			Player.AddResource("prefabs/audioSources/Chime", source);
			Player.AddResource("audio/chime", new AudioClip("chime", 0.5f));
		}

		static Texture2D[] Textures(params string[] names)
		{
			// Each texture is a 1 by 1 placeholder; only its name matters, for example as it
			// appears in Driver.Show's images line.
			return Array.ConvertAll(names, n => new Texture2D(1, 1) { name = n });
		}

		// ---- sounds ----

		static SoundRegistry.SoundRegister Register(string name, int clips, float length)
		{
			// Makes one register of silent clips of equal length; with more than one clip each
			// gets a 1-based suffix, so three genericTileLand clips are named genericTileLand1 to
			// genericTileLand3, while a single clip keeps the bare name.
			SoundRegistry.SoundRegister r = new SoundRegistry.SoundRegister { name = name };
			r.clips = new AudioClip[clips];
			for (int i = 0; i < clips; i++) r.clips[i] = new AudioClip(clips > 1 ? name + (i + 1) : name, length);
			return r;
		}

		/// <summary>
		/// Collects the named registers: 33 one-clip effects of 0.4 s, the one-second debrief door,
		/// the landing and hover registers, then one per distinct completion sound named by the
		/// levels.
		/// </summary>
		static SoundRegistry.SoundRegister[] Registers()
		{
			List<SoundRegistry.SoundRegister> list = new List<SoundRegistry.SoundRegister>();
			foreach (string name in new[] { "sfxBerriesLost", "sfxCollectGUI", "sfxGirlAtHouse", "sfxGirlAtHouseNoFlowers",
				"sfxHelpScreenPopdown", "sfxHelpScreenPopup", "sfxHelpTipPopup", "sfxLevelEnd", "sfxLevelStart", "sfxMoveIllegal",
				"sfxSignDown", "sfxSignOver", "sfxUndo", "sfxWolfGrowl", "sfxBearGrowl", "sfxSpiderHiss", "sfxCollectFlower",
				"sfxCollectBerry", "sfxBushRemove", "sfxStumpRemove", "sfxScaryTreeRemove", "sfxBerryBushRemove", "sfxRabbitEaten",
				"sfxHiveRemove", "sfxTileIllegal", "sfxGirlJump", "sfxWolfJump", "sfxBearJump", "sfxRabbitJump", "sfxWoodCutterJump",
				"sfxHiveJump", "genericTileJump", "sfxButtonDown" })
				list.Add(Register(name, 1, 0.4f));
			list.Add(Register("sfxDebriefDoor", 1, 1f));
			// Landings cycle through three clips and overlap at most four at a time; hovering picks
			// one of two at random, never more than two at once.
			SoundRegistry.SoundRegister land = Register("genericTileLand", 3, 0.3f);
			land.useCycle = true;
			land.maxConcurrent = 4;
			list.Add(land);
			SoundRegistry.SoundRegister over = Register("sfxButtonOver", 2, 0.2f);
			over.maxConcurrent = 2;
			// Each hover plays at a random pitch between 0.95 and 1.05.
			over.pitchMin = 0.95f;
			over.pitchMax = 1.05f;
			list.Add(over);
			// An empty completeSound adds nothing, and a name already in the list, from another
			// level or the fixed set, adds no second register; new ones get a one-second clip.
			foreach (LevelData level in levels)
				if (level.completeSound != string.Empty && !list.Exists(r => r.name == level.completeSound))
					list.Add(Register(level.completeSound, 1, 1f));
			return list.ToArray();
		}

		// ---- prefabs ----

		public static GameObject Prefab(string name)
		{
			// Returns the first variant of the first entry with this name; a name with no entry
			// throws instead of returning null, so it works only after that entry is registered.
			return entries.Find(e => e.name == name).variants[0];
		}

		static void Entry(string name, params GameObject[] variants)
		{
			// Duplicate names are not rejected; Prefab would only ever find the first.
			entries.Add(new ObjectRegistry.ObjectEntry { name = name, variants = variants });
		}

		static Material[] Materials(string name)
		{
			// A one-element array with a material named after the type, textured with the blank
			// placeholder.
			return new[] { new Material { name = name, mainTexture = Make.Blank } };
		}

		static GameObject Emitter(string name)
		{
			GameObject g = Player.Prefab(name);
			g.AddComponent<ParticleEmitter>();
			return g;
		}

		// A tile prefab: the HexTile class on the root, its "graphic" child textured from the atlas.
		static T Tile<T>(string type, string jumpSound) where T : HexTile
		{
			// Each call registers the new root under its type name, so each type is built once and
			// its name is the key Prefab and the level legend use.
			GameObject root = Player.Prefab(type);
			// Only the Sprite type lifts its graphic, by half a unit.
			GameObject graphic = Make.Shape("graphic", root.transform, type == "Sprite" ? Vector3.up * 0.5f : Vector3.zero);
			T tile = root.AddComponent<T>();
			tile.tileType = type;
			tile.graphic = graphic;
			tile.atlasData = atlas;
			// Null tiles show dirt; every other type starts on the first grass variant.
			tile.groundVariant = type == "Null" ? HexTile.GroundVariant.Dirt1 : HexTile.GroundVariant.Grass1;
			tile.jumpSound = jumpSound;
			// Every tile lands with the cycling three-clip register set up in Registers, at most
			// four landings overlapping.
			tile.landSound = "genericTileLand";
			tile.illegalSound = "sfxTileIllegal";
			Entry(type, root);
			return tile;
		}

		/// <summary>
		/// Adds a beast model under the tile's graphic, named by the lower-cased type (Wolf gives
		/// "wolf"). The jump sound is built from the type, so Wolf jumps with sfxWolfJump and Bear
		/// with sfxBearJump, both found in the register list.
		/// </summary>
		static HexBeast Beast(string type, string distractor, bool permanent, string attackSound, GameObject exclamation)
		{
			HexBeast beast = Tile<HexBeast>(type, "sfx" + type + "Jump");
			beast.beast = Make.Shape(type.ToLowerInvariant(), beast.graphic.transform, Vector3.zero);
			beast.distractorType = distractor;
			beast.permanentDistract = permanent;
			beast.attackSound = attackSound;
			beast.exclamationPrefab = exclamation;
			beast.materials = Materials(type);
			// idle loops over two seconds; attack, nudge, sniff and stretch play once, and sniff
			// and stretch are listed again as idleAnimations.
			beast.animationObject = Make.Animation(beast.beast, Make.Clip("idle", 2f, WrapMode.Loop), Make.Clip("attack", 1f, WrapMode.Once),
				Make.Clip("nudge", 0.5f, WrapMode.Once), Make.Clip("sniff", 1.5f, WrapMode.Once), Make.Clip("stretch", 1.5f, WrapMode.Once));
			beast.idleAnimation = "idle";
			beast.attackAnimation = "attack";
			beast.nudgeAnimation = "nudge";
			beast.idleAnimations = new[] { "sniff", "stretch" };
			return beast;
		}

		static HexObstacle Obstacle(string type, string removeSound)
		{
			// Obstacles share the generic jump sound; material is the single entry of materials,
			// and the winter material is a separate blank-textured one named with a winter suffix.
			HexObstacle o = Tile<HexObstacle>(type, "genericTileJump");
			o.obstacle = Make.Shape(type.ToLowerInvariant(), o.graphic.transform, Vector3.zero);
			o.materials = Materials(type);
			o.material = o.materials[0];
			o.winterMaterial = new Material { name = type + " winter", mainTexture = Make.Blank };
			o.removeSound = removeSound;
			return o;
		}

		static HexDistraction Distraction(string type, string removeSound)
		{
			// As with beasts, the jump sound comes from the type: Rabbit gives sfxRabbitJump and
			// Hive gives sfxHiveJump.
			HexDistraction d = Tile<HexDistraction>(type, "sfx" + type + "Jump");
			d.distraction = Make.Shape(type.ToLowerInvariant(), d.graphic.transform, Vector3.zero);
			d.materials = Materials(type);
			d.removeSound = removeSound;
			return d;
		}

		static void Tiles()
		{
			// One exclamation emitter is shared by all three beasts; it is not added as a registry
			// entry of its own.
			GameObject exclamation = Emitter("exclamation");
			// These four types need no parts beyond the graphic and share HexSimple.
			foreach (string type in new[] { "Null", "Ground", "Boulder", "CampFire" }) Tile<HexSimple>(type, "genericTileJump");
			Tile<HexEmpty>("Sprite", "genericTileJump");
			Tile<HexGirl>("Girl", "sfxGirlJump");
			Tile<HexWoodCutter>("WoodCutter", "sfxWoodCutterJump");
			// Wolf is distracted by Rabbit with permanentDistract set, Bear by Hive without it,
			// and Spider gets an empty distractor type.
			Beast("Wolf", "Rabbit", true, "sfxWolfGrowl", exclamation);
			Beast("Bear", "Hive", false, "sfxBearGrowl", exclamation);
			Beast("Spider", string.Empty, false, "sfxSpiderHiss", exclamation);
			Obstacle("Bush", "sfxBushRemove");
			Obstacle("TreeStump", "sfxStumpRemove");
			// ScaryTree starts as an ordinary obstacle, then gains eyes as decor and a leaves
			// emitter, both under its obstacle model.
			HexObstacle tree = Obstacle("ScaryTree", "sfxScaryTreeRemove");
			tree.decor = Make.Shape("eyes", tree.obstacle.transform, Vector3.up);
			Make.Obj("leaves", tree.obstacle.transform).AddComponent<ParticleEmitter>();
			Distraction("Rabbit", "sfxRabbitEaten");
			Distraction("Hive", "sfxHiveRemove");

			HexCollectableObstacle berries = Tile<HexCollectableObstacle>("BerryBush", "genericTileJump");
			berries.obstacle = Make.Shape("berry bush", berries.graphic.transform, Vector3.zero);
			// The berries hang from the bush model rather than the graphic, so they follow the
			// bush.
			berries.collectable = Make.Shape("berries", berries.obstacle.transform, Vector3.up * 0.5f);
			berries.materials = Materials("BerryBush");
			berries.collectSound = "sfxCollectBerry";
			berries.removeSound = "sfxBerryBushRemove";

			HexCollectable flowers = Tile<HexCollectable>("Flowers", "genericTileJump");
			flowers.collectable = Make.Obj("flowers", flowers.graphic.transform);
			FlowerAnimator sway = flowers.collectable.AddComponent<FlowerAnimator>();
			sway.stem = Make.Shape("stem", flowers.collectable.transform, Vector3.zero).transform;
			// The flower is a child of the stem, 0.4 up, so moving the stem carries the flower;
			// effects and loot particles are parented to the flower.
			sway.flower = Make.Shape("flower", sway.stem, Vector3.up * 0.4f).transform;
			sway.effectParent = sway.flower;
			sway.lootParticles = Emitter("loot sparkles");
			flowers.collectSound = "sfxCollectFlower";

			HexCottage cottage = Tile<HexCottage>("Cottage", "genericTileJump");
			Make.Shape("cottage", cottage.graphic.transform, Vector3.zero);
			// Both camera points are children of the cottage root, so they move with the tile: the
			// camera 4 across and 3 up, its target 1.5 up.
			cottage.endCamera = Make.Obj("end camera", cottage.transform, new Vector3(4f, 3f, 0f)).transform;
			cottage.endCameraTarget = Make.Obj("end camera target", cottage.transform, new Vector3(0f, 1.5f, 0f)).transform;

			HexHelp help = Tile<HexHelp>("Help", "genericTileJump");
			// The box collider on the root matters to the driver: Find prefers a same-named object
			// with a collider, and Locate aims at the box centre.
			Make.Box(help.gameObject, new Vector3(1.6f, 1f, 1.6f));
			help.sign = Make.Shape("sign", help.graphic.transform, Vector3.zero);
			help.text = Make.Text("sign text", help.sign.transform, Vector3.up * 1.5f, string.Empty);
			// The sign's only text renderer is that of its own text mesh.
			help.textRenderers = new Renderer[] { help.text.renderer };
			help.emitter = Make.Obj("sparkles", help.sign.transform).AddComponent<ParticleEmitter>();
			help.target = Make.Obj("sign target", help.transform, Vector3.up * 1.5f).transform;
			help.cameraPosition = Make.Obj("sign camera", help.transform, new Vector3(4f, 3f, 0f)).transform;
			help.mouseOver = "sfxSignOver";
			help.mouseDown = "sfxSignDown";
		}

		/// <summary>
		/// A wisp part root named by kind, with a label text half a unit below; all three variants
		/// of a kind share the root name and differ by label.
		/// </summary>
		static GameObject Part(string name, string label)
		{
			GameObject root = Player.Prefab(name);
			Make.Text(name + " label", root.transform, Vector3.down * 0.5f, label);
			return root;
		}

		static void Parts()
		{
			// Trim and Queue carry only renderers; Driver.Board reports a tile as queued when it
			// has an active child named Queue(Clone).
			GameObject trim = Player.Prefab("Trim");
			trim.AddComponent<MeshFilter>();
			trim.AddComponent<MeshRenderer>();
			Entry("Trim", trim);
			GameObject queue = Player.Prefab("Queue");
			queue.AddComponent<MeshRenderer>();
			Entry("Queue", queue);

			GameObject bubble = Player.Prefab("speechBubble");
			SpeechBubble speech = bubble.AddComponent<SpeechBubble>();
			GameObject back = Make.Shape("bubble", bubble.transform, Vector3.zero);
			// The bubble backdrop is scaled 4 by 1.5, with a box collider thin in z.
			back.transform.localScale = new Vector3(4f, 1.5f, 1f);
			Make.Box(back, new Vector3(1f, 1f, 0.1f));
			speech.Bubble = back.AddComponent<Widget>();
			speech.Text = Make.Text("bubble text", bubble.transform, Vector3.back * 0.1f, string.Empty);
			speech.tail = Make.Shape("tail", bubble.transform, Vector3.down * 0.75f);
			Entry("speechBubble", bubble);

			Entry("collectableTrailEffect", Emitter("collectableTrailEffect"));
			GameObject land = Player.Prefab("collectableLandEffect");
			Make.Obj("sparks", land.transform).AddComponent<ParticleEmitter>();
			Entry("collectableLandEffect", land);

			GameObject nag = Player.Prefab("NagScreen");
			nag.AddComponent<NagScreen>().backgroundTex = Make.Blank;
			Make.Text("nag title", nag.transform, new Vector3(0f, 2f, 0f), "Thanks for playing the demo!");
			Make.Text("nag text", nag.transform, new Vector3(0f, 1f, 0f), "The full game has more levels, every season\nand all the sprite parts.");
			// The buy button is also kept in the static nagBuy, outside the registry.
			nagBuy = Make.Button("Buy", nag.transform, new Vector3(-2f, -1f, 0f), "Buy now");
			nagBuy.receiverMessage = "GoToBuyNow";
			GuiItem close = Make.Button("Close", nag.transform, new Vector3(2f, -1f, 0f), "Close");
			close.receiverMessage = "Close";
			// SendMessageUpwards delivers Close to the button and its ancestors, so a handler on
			// the NagScreen root receives it.
			close.receiverDelivery = bbMessageDelivery.SendMessageUpwards;
			Entry("NagScreen", nag);

			string[] wings = { "leaf wings", "butterfly wings", "dragonfly wings" };
			string[] trails = { "sparkle trail", "petal trail", "star trail" };
			string[] flares = { "warm flare", "cool flare", "bright flare" };
			GameObject[] wingParts = new GameObject[3], trailParts = new GameObject[3], flareParts = new GameObject[3];
			// Each pass builds one variant of each kind; flare i grows with i: size 0.5, 0.75 and
			// 1.0, pulse speed 0.5, 1.5 and 2.5, and maximum size 0.75, 1.0 and 1.25.
			for (int i = 0; i < 3; i++)
			{
				wingParts[i] = Part("WispWing", wings[i]);
				Make.Shape("wings", wingParts[i].transform, Vector3.zero);
				trailParts[i] = Part("WispTrail", trails[i]);
				Make.Obj("trail", trailParts[i].transform).AddComponent<ParticleEmitter>();
				flareParts[i] = Part("WispFlare", flares[i]);
				GameObject flare = Make.Shape("flare", flareParts[i].transform, Vector3.zero);
				FlareRenderer fr = flare.AddComponent<FlareRenderer>();
				fr.color = Color.white;
				fr.size = 0.5f + 0.25f * i;
				FlarePulse pulse = flare.AddComponent<FlarePulse>();
				pulse.flare = fr;
				pulse.speed = 0.5f + i;
				pulse.minSize = 0.25f;
				pulse.maxSize = 0.75f + 0.25f * i;
				pulse.maxColor = Color.white;
				flare.AddComponent<FlareAngle>();
				flare.AddComponent<FlareOffset>().offset = 0.2f;
				flare.AddComponent<FlareFaceCamera>();
			}
			// Each kind becomes one entry of three variants, in the order of the name arrays.
			Entry("WispWing", wingParts);
			Entry("WispTrail", trailParts);
			Entry("WispFlare", flareParts);
		}

		// GameState with its state machine (laid out by the main level), music and listener.
		static GameObject GameStatePrefab()
		{
			GameObject root = Player.Prefab("GameState");
			MusicManager music = root.AddComponent<MusicManager>();
			// Tracks are 90-second placeholders, one per season in seasons order.
			music.tracks = Array.ConvertAll(seasons, s => new AudioClip("music " + s, 90f));
			GameState state = root.AddComponent<GameState>();
			root.AddComponent<PlayMakerFSM>();
			root.AddComponent<AudioListener>();
			// This is why the GameState prefab is built after Registers has filled the sound
			// registry.
			state.soundRegistry = sounds;
			state.versionString = "1.2.0";
			// The version texts sit at y 46, just below the menu point at y 50 in the main level;
			// each shadow lies 0.05 further along z.
			state.version = Make.Text("version", root.transform, new Vector3(-6f, 46f, 0f), string.Empty);
			state.versionShadow = Make.Text("version shadow", root.transform, new Vector3(-6f, 46f, 0.05f), string.Empty);
			state.updateText = Make.Text("update notice", root.transform, new Vector3(-6f, 45.5f, 0f), "A new version is available!");
			return root;
		}
	}
}
