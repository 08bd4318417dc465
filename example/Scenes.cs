/*
 * Builds every level in code and registers each under the name used to load it. Each builder here
 * adds a main camera, then creates objects and components and fills their fields with text meshes,
 * the blank texture and shared Assets entries. Scenes are chained by name or by message: the
 * splash scene points at "intro", the intro clip calls EndIntro at its end, and the credits hand
 * control to the GameEnd object in the same scene.
 */
using UnityEngine;

namespace GamePlayer
{
	// The scenes the host registers, laid out in code (no scene files).
	static class Scenes
	{
		public static void Register()
		{
			Input.buttons["Reset Camera"] = KeyCode.C;
			// These names are the ones that the command line's --scene option and the levelName
			// fields refer to, and "splash" is the program's default.
			Player.AddLevel("splash", Splash);
			Player.AddLevel("intro", Intro);
			Player.AddLevel("mainLevel", MainLevel.Build);
			Player.AddLevel("demoEnd", DemoEnd);
			Player.AddLevel("endGameCredits", Credits);
			Player.AddLevel("viewer", Viewer);
		}

		static Camera MainCamera(Vector3 position)
		{
			// A mask of -1 has every bit set, so the camera draws all layers. Depth 0 keeps it
			// below the ending cameras in Credits, which have depths 1 and 2.
			Camera c = Make.Camera("Main Camera", position, Quaternion.identity, -1, 0f);
			c.gameObject.tag = "MainCamera";
			c.gameObject.AddComponent<AudioListener>();
			return c;
		}

		static void Splash()
		{
			MainCamera(new Vector3(0f, 0f, -10f));
			GameObject g = Make.Obj("Splash", null);
			Make.Text("splash title", g.transform, Vector3.up, "A walk in the woods");
			Make.Text("splash hint", g.transform, Vector3.down * 2f, "Press any key");
			g.AddComponent<FadeIn>().fadeTex = Make.Blank;
			ClickToLevel click = g.AddComponent<ClickToLevel>();
			click.fadeTex = Make.Blank;
			click.autoTransition = true;
			// The splash scene hands off to the intro level by its registered name.
			click.levelName = "intro";
		}

		static void Intro()
		{
			MainCamera(new Vector3(0f, 0f, -10f));
			GameObject g = Make.Obj("Intro", null);
			// The intro's last frame calls EndIntro, which loads the main level.
			Make.Animation(g, Make.Clip("spriteIntro", 12f, WrapMode.Once, 12f, "EndIntro"));
			Intro intro = g.AddComponent<Intro>();
			Make.Text("story", g.transform, Vector3.up, "Granny is waiting at her cottage.\nThe wisp will light the way.");
			intro.loading = Make.Text("loading", g.transform, Vector3.down * 2f, "Loading");
			intro.ellipsis = Make.Text("ellipsis", g.transform, new Vector3(1.5f, -2f, 0f), string.Empty);
			// The music sits on its own object, with a 12-second clip that matches the length of
			// the intro clip.
			intro.animationObject = Make.Animation(Make.Obj("introMusic", null), Make.Clip("introMusic", 12f, WrapMode.Once));
		}

		static void DemoEnd()
		{
			MainCamera(new Vector3(0f, 1f, -12f));
			GameObject g = Make.Obj("DemoEnd", null);
			DemoEnd end = g.AddComponent<DemoEnd>();
			end.objectRegistry = Assets.objects;
			end.soundRegistry = Assets.sounds;
			// The three start points all share x = -8 and differ only in height and depth.
			end.origins = new[] { new Vector3(-8f, -3f, 0f), new Vector3(-8f, -2f, 1f), new Vector3(-8f, -3.5f, -1f) };
			end.fadeTex = Make.Blank;
			// The nag screen's buy button answers to this scene's demo end.
			Assets.nagBuy.receiver = g;
		}

		static void Credits()
		{
			MainCamera(new Vector3(0f, 0f, -10f));
			GameObject credits = Make.Obj("Credits", null);
			GameObject roll = Make.Obj("credit roll", credits.transform, Vector3.down * 2f);
			GameObject end = Make.Obj("GameEnd", null);
			// The clip fires Bark at 2.5 seconds, half a second before its 3-second end.
			Make.Animation(end, Make.Clip("ending", 3f, WrapMode.Once, 2.5f, "Bark"));
			GameEnd gameEnd = end.AddComponent<GameEnd>();
			gameEnd.granny = Make.Text("granny", end.transform, Vector3.up, "Granny: There you are, dear! Come in, quick...\nwho is that behind you?");
			gameEnd.registry = Assets.sounds;
			gameEnd.fadeTex = Make.Blank;
			// A higher depth renders later, so while all three cameras are on, the sky camera at
			// depth 2 draws over the ending camera at 1, and both draw over the main camera at 0.
			gameEnd.cam1 = Make.Camera("ending camera", new Vector3(0f, 1f, -8f), Quaternion.identity, -1, 1f);
			gameEnd.cam2 = Make.Camera("ending sky camera", new Vector3(0f, 10f, -8f), Quaternion.identity, -1, 2f);

			Credits c = credits.AddComponent<Credits>();
			c.creditRoll = roll;
			c.creditText = Make.Text("credit", roll.transform, Vector3.down * 3f, string.Empty);
			c.offset = 0.6f;
			// Sorted by surname, as the editor's Sort Names leaves them.
			string[,] names = { { "Ada", "Alder" }, { "Tom", "Birch" }, { "Mia", "Cedar" }, { "Leo", "Elm" }, { "Ivy", "Hazel" },
				{ "Sam", "Linden" }, { "Eva", "Maple" }, { "Nils", "Rowan" }, { "Ola", "Willow" } };
			// The array's length comes from the first dimension of the table, so adding a row adds
			// a credit. Column 0 holds the given name and column 1 the surname.
			c.credits = new Credits.Credit[names.GetLength(0)];
			for (int i = 0; i < c.credits.Length; i++) c.credits[i] = new Credits.Credit { name = names[i, 0], surname = names[i, 1] };
			c.thanks = Make.Text("thanks", credits.transform, Vector3.zero, string.Empty);
			c.thanksMessage = "Thank you for playing!";
			GameObject frame = Make.Obj("congratulations frame", credits.transform, Vector3.up);
			c.congrats = Make.Text("congratulations", frame.transform, Vector3.zero, string.Empty);
			c.congratsMessage = "Congratulations!\nThe girl reached granny's cottage every time.";
			// No level name is set here. Instead, the GameEnd object built above is the receiver,
			// with StartEndSequence as the message.
			c.transitionLevel = string.Empty;
			c.transitionReceiver = end;
			c.transitionMessage = "StartEndSequence";
			c.fadeTex = Make.Blank;
		}

		static void Viewer()
		{
			Camera cam = MainCamera(new Vector3(0f, 3f, -8f));
			// Rotating 20 degrees about x pitches the camera down towards the tiles.
			cam.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
			GameObject g = Make.Obj("Viewer", null);
			TextMesh title = Make.Text("viewer title", g.transform, new Vector3(0f, 4f, 0f), "Tile viewer");
			// The shadow is a child of the title and sits 0.05 units along its forward axis, which
			// points away from this camera, so it lies just behind the title.
			Make.Text("viewer title shadow", title.transform, Vector3.forward * 0.05f, "Tile viewer").gameObject.AddComponent<TextShadow>();

			CycleObjects cycle = g.AddComponent<CycleObjects>();
			string[] types = { "Girl", "Wolf", "Bear", "Flowers", "Cottage" };
			cycle.objects = new GameObject[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				// Each clone gets a label 2 units above it that shows its type name.
				GameObject tile = (GameObject)Object.Instantiate(Assets.Prefab(types[i]));
				Make.Text("shown", tile.transform, Vector3.up * 2f, types[i]);
				cycle.objects[i] = tile;
			}

			GameObject mirror = Make.Obj("mirror", null, new Vector3(0f, -1f, 0f));
			TransformDriver driver = mirror.AddComponent<TransformDriver>();
			driver.driver = cam.transform;
			CursorLock cursor = g.AddComponent<CursorLock>();
			cursor.broadcastMessage = string.Empty;

			ToggleBehaviour toggle = g.AddComponent<ToggleBehaviour>();
			toggle.skin = Assets.skin;
			toggle.size = new Vector2(320f, 140f);
			toggle.preInstruction = "Space shows the next tile";
			toggle.postInstruction = "Esc quits";
			// Index 3 is the Flowers tile. Its FlowerAnimator is looked up among its children, and
			// the lookup gives null if there is none.
			toggle.behaviours = new[]
			{
				new ToggleBehaviour.BehaviourToggle { keyboardToggle = KeyCode.F2, behaviour = cycle.objects[3].GetComponentInChildren<FlowerAnimator>(), instruction = "flowers sway" },
				new ToggleBehaviour.BehaviourToggle { keyboardToggle = KeyCode.F3, behaviour = driver, instruction = "mirror follows the camera" },
				new ToggleBehaviour.BehaviourToggle { keyboardToggle = KeyCode.F4, behaviour = cursor, instruction = "cursor lock" }
			};
		}
	}
}
