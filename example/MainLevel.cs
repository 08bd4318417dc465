/*
 * Lays out the main scene in code. A main camera sees every layer except the GUI layer, and a GUI
 * camera sees only that layer. It also builds the arena, the wisp, the game session with its HUD,
 * debriefing and confirmation, and the menu panels, which all start inactive. Buttons reach their
 * handlers through receivers, messages or state-machine events. Build ends by giving the shared
 * GameState prefab a fresh state machine whose states activate panels and send messages, and
 * GameStateInit posts MAIN MENU to start it. Build reads Assets, so Assets.Build must already have
 * run.
 */
using UnityEngine;

namespace GamePlayer
{
	// The main scene, laid out in code: game state, camera rig, arena, wisp, session, HUD,
	// debriefing, confirmation and the menus, with the state machine that moves between them.
	static class MainLevel
	{
		/// <summary>
		/// The menus are laid out around this point, 50 units above the arena at the origin; the
		/// main camera starts 10 units in front of it and the GameState version texts sit just
		/// below it.
		/// </summary>
		static readonly Vector3 menu = new Vector3(0f, 50f, 0f);

		public static void Build()
		{
			GameInitializer init = Make.Obj("GameInitializer", null).AddComponent<GameInitializer>();
			// The initializer is handed the same registries Assets built, so it sees every prefab
			// and sound register.
			init.objectRegistry = Assets.objects;
			init.soundRegistry = Assets.sounds;
			Make.Obj("AudioManager", null).AddComponent<AudioManager>();

			// Camera rig: the main camera follows the orbit in game and the menu target in the menus.
			Camera main = Make.Camera("Main Camera", menu + Vector3.back * 10f, Quaternion.identity, ~(1 << Make.GuiLayer), 0f);
			main.gameObject.tag = "MainCamera";
			main.gameObject.AddComponent<GameLogic>();
			CameraFog fog = main.gameObject.AddComponent<CameraFog>();
			fog.fog = true;
			fog.fogColour = new Color(0.6f, 0.7f, 0.6f);
			fog.fogMode = FogMode.Linear;
			// Linear fog from 20 to 60 units from the camera.
			fog.fogStartDistance = 20f;
			fog.fogEndDistance = 60f;
			main.gameObject.AddComponent<SepiaToneEffect>();
			CameraLookAt look = main.gameObject.AddComponent<CameraLookAt>();
			// The look target and menu target both start on the menu point; the arena target
			// starts at the origin.
			look.lookAtTarget = Make.Obj("look target", null, menu).transform;
			look.arenaTarget = Make.Obj("arena target", null).transform;
			look.menuTarget = Make.Obj("menu target", null, menu).transform;
			look.orbit = Make.Obj("Orbit Camera", null).AddComponent<OrbitCamera>();

			Arena arena = Make.Obj("Arena", null).AddComponent<Arena>();
			arena.levels = Assets.levels;
			arena.gameCamera = main;
			arena.matTextures = Assets.matTextures;
			arena.backTextures = Assets.backTextures;
			// The mat lies just below the tiles, and the backdrop sits 20 units to the side.
			arena.mat = Make.Shape("mat", arena.transform, Vector3.down * 0.1f).GetComponent<MeshRenderer>();
			arena.back = Make.Shape("back", arena.transform, new Vector3(-20f, 0f, 0f)).GetComponent<MeshRenderer>();
			arena.skin = Assets.skin;
			arena.fadeTex = Make.Blank;

			Wisp wisp = Make.Obj("Wisp", null, menu + new Vector3(5f, 1f, -1f)).AddComponent<Wisp>();
			wisp.menuTarget = Make.Obj("wisp spot", null, menu + new Vector3(5f, 1f, -1f)).transform;
			// Six colours; the customize screen's colour picker also has six columns.
			wisp.colors = new[] { Color.white, Color.yellow, Color.green, Color.cyan, Color.magenta, new Color(1f, 0.5f, 0f) };

			GameSession session = Make.Obj("GameSession", null).AddComponent<GameSession>();
			// Gui also hands the session its GameGui, debriefing and confirmation.
			GameObject gui = Gui(session);

			GameObject menus = Make.Obj("Menus", null, menu);
			GameObject mainMenu = MainMenuPanel(menus, session);
			GameObject levelSelect = LevelSelect(menus.transform);
			GameObject options = Options(menus.transform);
			GameObject customize = Customize(menus.transform);
			// OptionsMenu holds the options panel, which the options state shows with an
			// OptionsShow message rather than by activating it.
			menus.AddComponent<OptionsMenu>().options = options;

			GameStateInit stateInit = Make.Obj("GameStateInit", null).AddComponent<GameStateInit>();
			stateInit.gameStatePrefab = Assets.gameState;
			// MAIN MENU is the event the graph below sends to mainMenu.
			stateInit.postEvent = "MAIN MENU";
			// The prefab is shared, so every build overwrites its update URL and replaces its
			// state machine with one starting in "start".
			Assets.gameState.GetComponent<GameState>().updateCheckUrl = Assets.updateUrl;
			Graph(Assets.gameState.GetComponent<PlayMakerFSM>().Fsm = new Fsm { startState = "start" },
				menus, mainMenu, levelSelect, customize, main.gameObject, arena.gameObject, session.gameObject);
		}

		// The state machine: main menu, level select, options, customize, game, pause and back.
		static void Graph(Fsm fsm, GameObject menus, GameObject mainMenu, GameObject levelSelect, GameObject customize,
			GameObject camera, GameObject arena, GameObject session)
		{
			// MAIN MENU and GAME START are declared with no source state; every other transition
			// leaves a named state. PAUSE and MENU are listed for both game and resumed.
			fsm.Transition(null, "MAIN MENU", "mainMenu")
				.Transition("mainMenu", "PLAY", "levelSelect")
				.Transition("mainMenu", "OPTIONS", "options")
				.Transition("mainMenu", "CUSTOMIZE", "customize")
				.Transition("levelSelect", "BACK", "mainMenu")
				.Transition("options", "BACK", "mainMenu")
				.Transition("customize", "BACK", "mainMenu")
				.Transition(null, "GAME START", "game")
				.Transition("game", "PAUSE", "paused")
				.Transition("resumed", "PAUSE", "paused")
				.Transition("paused", "RESUME", "resumed")
				.Transition("paused", "END GAME", "mainMenu")
				.Transition("game", "MENU", "mainMenu")
				.Transition("resumed", "MENU", "mainMenu");

			// Entering the main menu ends any session: the static flag is cleared, the arena
			// emptied, the debriefing and HUD hidden, and level select and customize closed before
			// the main panel is shown and the camera turns to the menu.
			fsm.SetStatic("mainMenu", "GameState", "GameInSession", false)
				.SendMessage("mainMenu", "GameState", "ExitGameSession")
				.SendMessage("mainMenu", arena, "ClearArena")
				.SendMessage("mainMenu", session, "DebriefHide")
				.SendMessage("mainMenu", session, "GuiHide")
				.Activate("mainMenu", levelSelect, false)
				.Activate("mainMenu", customize, false)
				.SendMessage("mainMenu", menus, "Setup")
				.Activate("mainMenu", mainMenu, true)
				.SendMessage("mainMenu", camera, "MenuActive", true);

			// Level select and customize open by activation; options opens by message.
			fsm.SendMessage("levelSelect", menus, "MainMenuHide").Activate("levelSelect", levelSelect, true);
			fsm.SendMessage("options", menus, "MainMenuHide").SendMessage("options", menus, "OptionsShow");
			fsm.SendMessage("customize", menus, "MainMenuHide").Activate("customize", customize, true);

			// Starting a game hides the level select and menu, sets the session flag, restarts the
			// arena and shows the HUD.
			fsm.Activate("game", levelSelect, false)
				.SendMessage("game", menus, "MainMenuHide")
				.SetStatic("game", "GameState", "GameInSession", true)
				.SendMessage("game", "GameState", "EnterGameSession")
				.SendMessage("game", camera, "MenuActive", false)
				.SendMessage("game", arena, "GameSessionRestart")
				.SendMessage("game", session, "GuiShow");

			// Paused keeps GameInSession true, since only mainMenu clears it, so the reactivated
			// main panel offers its in-session buttons, Resume and End Game.
			fsm.SendMessage("paused", "GameState", "ExitGameSession")
				.SendMessage("paused", session, "GuiHide")
				.Activate("paused", mainMenu, true)
				.SendMessage("paused", camera, "MenuActive", true);

			// Resuming has its own state without game's GameSessionRestart, so the level carries
			// on where it paused.
			fsm.SendMessage("resumed", menus, "MainMenuHide")
				.SendMessage("resumed", "GameState", "EnterGameSession")
				.SendMessage("resumed", session, "GuiShow")
				.SendMessage("resumed", camera, "MenuActive", false);
		}

		/// <summary>
		/// A HUD button bound to the camera that draws it.
		/// </summary>
		static GuiItem Hud(string name, Transform parent, Vector3 position, string label, Camera camera)
		{
			GuiItem item = Make.Button(name, parent, position, label);
			item.gameCamera = camera;
			return item;
		}

		/// <summary>
		/// An empty slot shows "( )"; its icon is a child 0.1 units toward −z, in front of the slot
		/// for a camera with identity rotation facing +z.
		/// </summary>
		static Collectable Slot(string name, Transform parent, Vector3 position, string icon)
		{
			GameObject holder = Make.Obj(name + " slot", parent, position);
			holder.AddComponent<MeshRenderer>();
			holder.AddComponent<TextMesh>().text = "( )";
			Collectable c = holder.AddComponent<Collectable>();
			c.graphic = Make.Text(name, holder.transform, Vector3.back * 0.1f, icon).gameObject;
			return c;
		}

		// The HUD, help pages, debriefing and confirmation, drawn by their own camera.
		static GameObject Gui(GameSession session)
		{
			// The GUI camera sits 100 units below the arena and sees only the GUI layer.
			Camera cam = Make.Camera("GUI Camera", new Vector3(0f, -100f, 0f), Quaternion.identity, 1 << Make.GuiLayer, 1f);
			GameObject g = cam.gameObject;
			g.layer = Make.GuiLayer;
			GameGui gui = g.AddComponent<GameGui>();
			session.gameGui = gui;

			// The HUD is 10 units ahead of the GUI camera; the debrief at 8 and the confirmation
			// at 6 sit nearer to it.
			gui.hud = Make.Obj("HUD", g.transform, Vector3.forward * 10f);
			Transform hud = gui.hud.transform;
			gui.textLevel = Make.Text("level", hud, new Vector3(-6f, 5f, 0f), string.Empty);
			// Each shadow sits 0.05 further along z, behind its text.
			gui.textLevelShadow = Make.Text("level shadow", hud, new Vector3(-6f, 5f, 0.05f), string.Empty);
			Make.Text("moves label", hud, new Vector3(-6f, 4.2f, 0f), "Moves");
			gui.textMoves = Make.Text("moves", hud, new Vector3(-4.8f, 4.2f, 0f), "0");
			Make.Text("par label", hud, new Vector3(-3.8f, 4.2f, 0f), "Par");
			gui.parShadow = Make.Text("par label shadow", hud, new Vector3(-3.8f, 4.2f, 0.05f), "Par");
			gui.textParMoves = Make.Text("par", hud, new Vector3(-3f, 4.2f, 0f), string.Empty);
			gui.textParMovesShadow = Make.Text("par shadow", hud, new Vector3(-3f, 4.2f, 0.05f), string.Empty);
			gui.renderFlowers = Make.Shape("flower bar", hud, new Vector3(4f, 4.5f, 0f)).GetComponent<Renderer>();
			gui.berry = Slot("berry", hud, new Vector3(6.5f, 4.5f, 0f), "berry");
			gui.berry.graphicLost = Make.Text("lost berry", gui.berry.transform, Vector3.back * 0.1f, "lost").gameObject;
			gui.flowers = new Collectable[4];
			for (int i = 0; i < 4; i++)
			{
				// Flower slots start at x 2.5, one unit apart, so flower 3 is at 4.5; each slot's
				// only variant is its own icon.
				gui.flowers[i] = Slot("flower " + (i + 1), hud, new Vector3(2.5f + i, 4.5f, 0f), "flower");
				gui.flowers[i].variants = new[] { gui.flowers[i].graphic.GetComponent<Renderer>() };
			}
			Hud("Undo", hud, new Vector3(-6f, -4.5f, 0f), "Undo", cam).toolTip = "Undo the last move (U)";
			gui.reset = Hud("Reset", hud, new Vector3(-2.5f, -4.5f, 0f), "Reset", cam).gameObject;
			gui.reset.GetComponent<GuiItem>().toolTip = "Start the level again (R)";
			Hud("Camera", hud, new Vector3(1f, -4.5f, 0f), "Camera", cam).toolTip = "Recentre the camera (C)";
			gui.menu = Hud("Menu", hud, new Vector3(6f, -4.5f, 0f), "Menu", cam).gameObject;
			// Runs after all four HUD buttons exist, so each of them sends to the GUI camera
			// object; a button added afterwards would need its own receiver.
			foreach (GuiItem item in gui.hud.GetComponentsInChildren<GuiItem>()) item.receiver = g;
			gui.hud.transform.Find("Undo").GetComponent<GuiItem>().receiverMessage = "UndoMove";
			gui.reset.GetComponent<GuiItem>().receiverMessage = "ResetGame";
			gui.hud.transform.Find("Camera").GetComponent<GuiItem>().receiverMessage = "ResetCamera";
			// Menu raises PAUSE instead of sending a message, moving game or resumed to paused.
			gui.menu.GetComponent<GuiItem>().stateTransition = "PAUSE";
			gui.menu.GetComponent<GuiItem>().toolTip = "Pause";

			gui.textPressAnyKey = Make.Text("press any key", g.transform, new Vector3(0f, -3f, 10f), "Press any key");
			gui.renderFlash = Make.Shape("flash", g.transform, Vector3.forward).GetComponent<Renderer>();
			// The flash starts off, and the help page with its instruction starts inactive.
			gui.renderFlash.enabled = false;
			gui.help = Make.Shape("help", g.transform, Vector3.forward * 9f).AddComponent<Widget>();
			gui.helpInstruction = Make.Text("help instruction", gui.help.transform, Vector3.down * 4f, "Press any key to turn the page");
			gui.help.gameObject.SetActiveRecursively(false);
			gui.helpPages = Assets.helpPages;

			Debrief(g, session);
			Confirmation(g, session);
			return g;
		}

		static void Debrief(GameObject g, GameSession session)
		{
			GuiDebriefing d = g.AddComponent<GuiDebriefing>();
			session.debriefing = d;
			d.debrief = Make.Obj("Debrief", g.transform, Vector3.forward * 8f);
			Transform t = d.debrief.transform;
			Make.Text("debrief title", t, new Vector3(0f, 3.5f, 0f), "Level complete");
			d.levelNumber = Make.Text("level number", t, new Vector3(-3f, 2.5f, 0f), string.Empty);
			d.levelNumberShadow = Make.Text("level number shadow", t, new Vector3(-3f, 2.5f, 0.05f), string.Empty);
			d.levelName = Make.Text("level name", t, new Vector3(0f, 2.5f, 0f), string.Empty);
			d.message = Make.Text("message", t, new Vector3(0f, 1.5f, 0f), string.Empty);
			d.messageShadow = Make.Text("message shadow", t, new Vector3(0f, 1.5f, 0.05f), string.Empty);
			Make.Text("moves label", t, new Vector3(-3f, 0.5f, 0f), "Moves");
			d.textMoves = Make.Text("debrief moves", t, new Vector3(-1.5f, 0.5f, 0f), string.Empty);
			Make.Text("par label", t, new Vector3(0.5f, 0.5f, 0f), "Par");
			d.textPar = Make.Text("debrief par", t, new Vector3(2f, 0.5f, 0f), string.Empty);
			d.berryShadow = Make.Text("debrief berry slot", t, new Vector3(3.5f, 0.5f, 0f), "( )").gameObject;
			d.berry = Make.Text("debrief berry", t, new Vector3(3.5f, 0.5f, -0.05f), "berry").gameObject;
			d.stars = new GameObject[3];
			for (int i = 0; i < 3; i++) d.stars[i] = Make.Text("star " + (i + 1), t, new Vector3(-1f + i, -0.5f, 0f), "*").gameObject;
			Make.Text("stars label", t, new Vector3(-3f, -1.5f, 0f), "Stars");
			d.starNumber = Make.Text("star count", t, new Vector3(-1.5f, -1.5f, 0f), string.Empty);
			d.starNumberShadow = Make.Text("star count shadow", t, new Vector3(-1.5f, -1.5f, 0.05f), string.Empty);
			d.textUnlocked = Make.Text("unlocked", t, new Vector3(2f, -1.5f, 0f), string.Empty);
			d.textUnlockedShadow = Make.Text("unlocked shadow", t, new Vector3(2f, -1.5f, 0.05f), string.Empty);
			// Menu carries the MENU event name, matching the game and resumed transitions to
			// mainMenu; Retry and Next send messages to the GUI camera object.
			d.menu = Make.Button("Main Menu", t, new Vector3(-4f, -3f, 0f), "Menu", "MENU");
			d.retry = Make.Button("Retry", t, new Vector3(0f, -3f, 0f), "Retry", g, "RetryLevel");
			d.next = Make.Button("Next", t, new Vector3(4f, -3f, 0f), "Next", g, "NextLevel");
			// Next starts highlighted; the left and right links chain Menu, Retry and Next in
			// screen order.
			d.next.startHighlighted = true;
			Make.Column(d.next, d.retry, d.menu);
			d.next.itemLeft = d.retry;
			d.retry.itemLeft = d.menu;
			d.menu.itemRight = d.retry;
			d.retry.itemRight = d.next;
			// The whole debrief stays inactive until the session shows it.
			d.debrief.SetActiveRecursively(false);
		}

		static void Confirmation(GameObject g, GameSession session)
		{
			// The confirmation is the nearest layer to the GUI camera, at z 6.
			GuiConfirmation c = Make.Obj("Confirmation", g.transform, Vector3.forward * 6f).AddComponent<GuiConfirmation>();
			session.confirmation = c;
			c.confirmation = Make.Obj("confirmation panel", c.transform);
			// The backing panel's widget starts disabled.
			Make.Shape("panel", c.confirmation.transform, Vector3.forward * 0.2f).AddComponent<Widget>().enabled = false;
			c.message = Make.Text("question", c.confirmation.transform, Vector3.up, string.Empty);
			// Yes and No report to the confirmation object and link to each other left and right.
			GuiItem yes = Hud("Yes", c.confirmation.transform, new Vector3(-2f, -1f, 0f), "Yes", g.camera);
			yes.receiver = c.gameObject;
			yes.receiverMessage = "ConfirmationYes";
			GuiItem no = Hud("No", c.confirmation.transform, new Vector3(2f, -1f, 0f), "No", g.camera);
			no.receiver = c.gameObject;
			no.receiverMessage = "ConfirmationNo";
			yes.itemRight = no;
			no.itemLeft = yes;
			c.confirmation.SetActiveRecursively(false);
		}

		static GameObject MainMenuPanel(GameObject menus, GameSession session)
		{
			GameObject panel = Make.Obj("MainMenuPanel", menus.transform);
			Transform t = panel.transform;
			// Play and Resume share a spot, as do Options and End Game; their contexts split them
			// by whether a game is in session, and both buttons of the first pair start
			// highlighted.
			GuiItem play = Make.Button("Play", t, new Vector3(0f, 2.5f, 0f), "Play", "PLAY");
			play.context = GuiItem.Context.NoGameInSession;
			play.startHighlighted = true;
			play.toolTip = "Pick a level and play";
			GuiItem resume = Make.Button("Resume", t, new Vector3(0f, 2.5f, 0f), "Resume", "RESUME");
			resume.context = GuiItem.Context.GameInSession;
			resume.startHighlighted = true;
			resume.toolTip = "Back to the woods";
			GuiItem end = Make.Button("End Game", t, new Vector3(0f, 1.5f, 0f), "End game", "END GAME");
			end.context = GuiItem.Context.GameInSession;
			end.toolTip = "Leave this level";
			GuiItem options = Make.Button("Options", t, new Vector3(0f, 1.5f, 0f), "Options", "OPTIONS");
			options.context = GuiItem.Context.NoGameInSession;
			options.toolTip = "Sound and display";
			GuiItem customize = Make.Button("Customize", t, new Vector3(0f, 0.5f, 0f), "Customize", "CUSTOMIZE");
			customize.context = GuiItem.Context.NoGameInSession;
			customize.toolTip = "Dress up your wisp";
			Make.Column(play, resume, end, options, customize);

			MainMenu m = menus.AddComponent<MainMenu>();
			m.mainMenu = panel;
			m.session = session;
			// A corner demo tag with a tooltip; dropHighlight is set on it.
			GuiItem demo = Make.Button("Demo", t, new Vector3(5f, 4f, 0f), "DEMO");
			demo.toolTip = "This is the demo: the full game has every level";
			demo.dropHighlight = true;
			m.demoTag = demo.gameObject;
			m.registered = Make.Text("registered", t, new Vector3(0f, -4f, 0f), string.Empty);
			Make.Text("registered shadow", m.registered.transform, Vector3.forward * 0.05f, string.Empty);
			// The registered text and its shadow child start with their renderers off.
			foreach (TextMesh text in m.registered.GetComponentsInChildren<TextMesh>()) text.renderer.enabled = false;
			// Inactive until the mainMenu or paused state activates it.
			panel.SetActiveRecursively(false);
			return panel;
		}

		static GameObject LevelSelect(Transform menus)
		{
			GameObject root = Make.Obj("LevelSelect", menus);
			Transform t = root.transform;
			Make.Text("level select title", t, new Vector3(0f, 4f, 0f), "Choose a level");
			GuiLevelSelect select = root.AddComponent<GuiLevelSelect>();
			// Four by two level labels, spaced 3 across and 2.5 down.
			select.labelCountX = 4;
			select.labelCountY = 2;
			select.offsetX = 3f;
			select.offsetY = 2.5f;

			// One level button serves as the label: number, hover trim, border, lock and three
			// stars.
			GameObject label = Make.Shape("level", t, new Vector3(-4.5f, 2f, 0f));
			Make.Box(label, new Vector3(2.4f, 2.2f, 0.2f));
			LevelButton button = label.AddComponent<LevelButton>();
			button.level = Make.Text("number", label.transform, Vector3.zero, "1");
			button.trim = Make.Shape("hover", label.transform, Vector3.forward * 0.1f).AddComponent<Widget>();
			button.border = Make.Shape("border", label.transform, Vector3.forward * 0.1f).AddComponent<Widget>();
			button.lockIcon = Make.Text("lock", label.transform, Vector3.zero, "locked").gameObject.AddComponent<Widget>();
			GameObject stars = Make.Obj("stars", label.transform, Vector3.down * 0.7f);
			button.stars = new GameObject[3];
			// Stars at x -0.5, 0 and 0.5 below the number.
			for (int i = 0; i < 3; i++) button.stars[i] = Make.Text("star", stars.transform, new Vector3(-0.5f + 0.5f * i, 0f, 0f), "*").gameObject;
			select.label = button;

			GameObject up = Make.Obj("scroll up", t, new Vector3(7f, 2f, 0f));
			Make.Box(up, new Vector3(1f, 1f, 0.2f));
			select.upButton = Make.Text("up arrow", up.transform, Vector3.zero, "^").transform;
			GameObject down = Make.Obj("scroll down", t, new Vector3(7f, -0.5f, 0f));
			Make.Box(down, new Vector3(1f, 1f, 0.2f));
			select.downButton = Make.Text("down arrow", down.transform, Vector3.zero, "v").transform;
			select.pageIndicator = Make.Shape("page", Make.Obj("pages", t, new Vector3(0f, -2f, 0f)).transform, Vector3.zero);
			select.nameLocation = Make.Obj("name spot", t, new Vector3(-3f, -3f, -0.5f)).transform;
			select.parLocation = Make.Obj("par spot", t, new Vector3(3f, -3f, -0.5f)).transform;
			select.berryShadow = Make.Text("berry slot", t, new Vector3(5f, -3f, -0.6f), "( )").gameObject;
			select.berry = Make.Text("berry", t, new Vector3(5f, -3f, -0.7f), "berry").gameObject;
			// The berry and its slot start at zero scale, which Driver.Visible treats as hidden.
			select.berry.transform.localScale = select.berryShadow.transform.localScale = Vector3.zero;

			Make.Button("Back", t, new Vector3(-5f, -4.5f, 0f), "Back", "BACK");
			// Clear Profile and Unlock All send their messages to the level select root.
			Make.Button("Clear Profile", t, new Vector3(0f, -4.5f, 0f), "Clear profile", root, "ProfileClear").toolTip = "Forget every result";
			Make.Button("Unlock All", t, new Vector3(5f, -4.5f, 0f), "Unlock all", root, "UnlockAll");
			root.SetActiveRecursively(false);
			return root;
		}

		static GameObject Row(string label, Transform parent, float y)
		{
			Make.Text(label.ToLowerInvariant() + " label", parent, new Vector3(-4f, y, 0f), label);
			return Make.Obj(label, parent, new Vector3(1f, y, 0f));
		}

		static GuiCheckbox Checkbox(string label, Transform parent, float y)
		{
			GameObject g = Row(label, parent, y);
			g.AddComponent<MeshRenderer>();
			// A box collider on the row's control, with an "x" marker carrying its own widget.
			Make.Box(g, new Vector3(0.8f, 0.8f, 0.2f));
			GuiCheckbox box = g.AddComponent<GuiCheckbox>();
			box.marker = Make.Text(label.ToLowerInvariant() + " mark", g.transform, Vector3.back * 0.1f, "x").gameObject;
			box.marker.AddComponent<Widget>();
			return box;
		}

		static GuiSlider Slider(string label, Transform parent, float y)
		{
			GameObject g = Row(label, parent, y);
			GuiSlider slider = g.AddComponent<GuiSlider>();
			GameObject handle = Make.Shape(label.ToLowerInvariant() + " handle", g.transform, Vector3.zero);
			// The handle travels from x -2 to 2, for values up to 1.
			slider.handle = Make.Box(handle, new Vector3(0.5f, 0.8f, 0.2f));
			slider.minPos = -2f;
			slider.maxPos = 2f;
			slider.maxValue = 1f;
			return slider;
		}

		static GameObject Options(Transform menus)
		{
			GameObject root = Make.Obj("OptionsPanel", menus);
			Transform t = root.transform;
			Make.Text("options title", t, new Vector3(0f, 4f, 0f), "Options");
			GuiOptions o = root.AddComponent<GuiOptions>();
			// Rows run from y 3 down to -2, one unit apart.
			GameObject res = Row("Resolution", t, 3f);
			o.resolution = res.AddComponent<GuiSwitchResolution>();
			o.resolution.resolutionLabel = Make.Text("resolution value", res.transform, Vector3.zero, string.Empty);
			o.resolution.left = Make.Arrow("resolution left", res.transform, new Vector3(-1.5f, 0f, 0f));
			o.resolution.right = Make.Arrow("resolution right", res.transform, new Vector3(1.5f, 0f, 0f));
			GameObject quality = Row("Quality", t, 2f);
			o.quality = quality.AddComponent<GuiSwitchQuality>();
			o.quality.resolutionLabel = Make.Text("quality value", quality.transform, Vector3.zero, string.Empty);
			o.quality.left = Make.Arrow("quality left", quality.transform, new Vector3(-1.5f, 0f, 0f));
			o.quality.right = Make.Arrow("quality right", quality.transform, new Vector3(1.5f, 0f, 0f));
			o.fullscreen = Checkbox("Fullscreen", t, 1f);
			o.widescreen = Checkbox("Widescreen", t, 0f);
			o.slideMusic = Slider("Music", t, -1f);
			o.slideSfx = Slider("Effects", t, -2f);
			// Apply and Clear Profile send their messages to the options root; Back raises BACK.
			Make.Button("Apply", t, new Vector3(-4.5f, -4f, 0f), "Apply", root, "ApplySettings").toolTip = "Use these settings";
			Make.Button("Clear Profile", t, new Vector3(0f, -4f, 0f), "Clear profile", root, "ProfileClear");
			Make.Button("Back", t, new Vector3(4.5f, -4f, 0f), "Back", "BACK");
			root.SetActiveRecursively(false);
			return root;
		}

		static GuiCycleControl Cycle(string label, Transform parent, float y)
		{
			// A value label between left and right arrows 1.5 units away.
			GameObject g = Row(label, parent, y);
			GuiCycleControl c = g.AddComponent<GuiCycleControl>();
			c.valueLabel = Make.Text(label.ToLowerInvariant() + " value", g.transform, Vector3.zero, string.Empty);
			c.left = Make.Arrow(label.ToLowerInvariant() + " left", g.transform, new Vector3(-1.5f, 0f, 0f));
			c.right = Make.Arrow(label.ToLowerInvariant() + " right", g.transform, new Vector3(1.5f, 0f, 0f));
			return c;
		}

		static GameObject Customize(Transform menus)
		{
			GameObject root = Make.Obj("Customize", menus);
			Transform t = root.transform;
			Make.Text("customize title", t, new Vector3(0f, 4f, 0f), "Customize your wisp");
			GuiCustomizeSprite c = root.AddComponent<GuiCustomizeSprite>();
			// The wings, trail and flare rows step down one unit at a time from y 3.
			c.cycleWings = Cycle("Wings", t, 3f);
			c.cycleTrail = Cycle("Trail", t, 2f);
			c.cycleFlare = Cycle("Flare", t, 1f);
			GameObject colour = Row("Colour", t, 0f);
			c.pickerColor = colour.AddComponent<GuiColorPicker>();
			GameObject swatch = Make.Shape("colour", colour.transform, new Vector3(-1f, 0f, 0f));
			swatch.AddComponent<Widget>();
			Make.Box(swatch, new Vector3(1f, 1f, 0.2f));
			c.pickerColor.button = swatch;
			// Six swatch columns, as many as the wisp's colour list.
			c.pickerColor.columns = 6;
			c.pickerColor.offset = new Vector2(0.6f, 0.6f);
			GameObject season = Row("Season", t, -1f);
			c.cycleSeasons = season.AddComponent<GuiSwitchSeason>();
			c.cycleSeasons.seasonLabel = Make.Text("season value", season.transform, Vector3.zero, string.Empty);
			c.cycleSeasons.left = Make.Arrow("season left", season.transform, new Vector3(-1.5f, 0f, 0f));
			c.cycleSeasons.right = Make.Arrow("season right", season.transform, new Vector3(1.5f, 0f, 0f));
			c.demoWarning = Make.Text("demo warning", t, new Vector3(0f, -2.2f, 0f), "The full game lets you change these").gameObject;
			c.spriteTarget = Make.Obj("sprite target", t, new Vector3(5f, 2f, -1f)).transform;
			c.nextUnlockLabelShadow = Make.Text("next unlock label shadow", t, new Vector3(-2f, -3f, 0.05f), "Next unlock at");
			Make.Text("next unlock label", t, new Vector3(-2f, -3f, 0f), "Next unlock at");
			c.nextUnlock = Make.Text("next unlock", t, new Vector3(1f, -3f, 0f), string.Empty);
			// This shadow is a child of its text, so it moves with it.
			c.nextUnlockShadow = Make.Text("next unlock shadow", c.nextUnlock.transform, Vector3.forward * 0.05f, string.Empty);
			Make.Button("Back", t, new Vector3(4.5f, -4.5f, 0f), "Back", "BACK");
			// Inactive until the customize state activates it.
			root.SetActiveRecursively(false);
			return root;
		}
	}
}
