using UnityEngine;

namespace GamePlayer
{
	// Small helpers that lay out scenes and assets in code; art is a blank placeholder.
	static class Make
	{
		public const int GuiLayer = 8;
		public static readonly Texture2D Blank = new Texture2D(1, 1) { name = "blank" };

		public static GameObject Obj(string name, Transform parent, Vector3 position)
		{
			GameObject g = new GameObject(name);
			if (parent != null)
			{
				g.transform.parent = parent;
				g.layer = parent.gameObject.layer;
			}
			g.transform.localPosition = position;
			g.transform.localRotation = Quaternion.identity;
			g.transform.localScale = Vector3.one;
			return g;
		}

		public static GameObject Obj(string name, Transform parent) { return Obj(name, parent, Vector3.zero); }

		// A visible flat shape: a mesh and a renderer.
		public static GameObject Shape(string name, Transform parent, Vector3 position)
		{
			GameObject g = Obj(name, parent, position);
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			return g;
		}

		// A text, or an icon shown as a word, visible while its renderer is on.
		public static TextMesh Text(string name, Transform parent, Vector3 position, string text)
		{
			GameObject g = Obj(name, parent, position);
			g.AddComponent<MeshRenderer>();
			TextMesh t = g.AddComponent<TextMesh>();
			t.text = text;
			return t;
		}

		public static BoxCollider Box(GameObject g, Vector3 size)
		{
			BoxCollider b = g.AddComponent<BoxCollider>();
			b.size = size;
			return b;
		}

		// A 3D menu button: collider and highlight on the button, its label on a face that moves
		// when pressed (GuiItem returns it to the local origin).
		public static GuiItem Button(string name, Transform parent, Vector3 position, string label)
		{
			GameObject b = Shape(name, parent, position);
			Box(b, new Vector3(3f, 0.8f, 0.2f));
			GameObject face = Obj("face", b.transform);
			Text(name + " label", face.transform, Vector3.zero, label);
			GuiItem item = b.AddComponent<GuiItem>();
			item.baseObject = face;
			return item;
		}

		public static GuiItem Button(string name, Transform parent, Vector3 position, string label, string transition)
		{
			GuiItem item = Button(name, parent, position, label);
			item.stateTransition = transition;
			return item;
		}

		public static GuiItem Button(string name, Transform parent, Vector3 position, string label, GameObject receiver, string message)
		{
			GuiItem item = Button(name, parent, position, label);
			item.receiver = receiver;
			item.receiverMessage = message;
			return item;
		}

		// Down and up links for keyboard navigation, in order.
		public static void Column(params GuiItem[] items)
		{
			for (int i = 0; i < items.Length; i++)
			{
				items[i].itemDown = items[(i + 1) % items.Length];
				items[i].itemUp = items[(i + items.Length - 1) % items.Length];
			}
		}

		// An arrow for the switch and cycle controls: a collider and a renderer.
		public static Collider Arrow(string name, Transform parent, Vector3 position)
		{
			GameObject g = Obj(name, parent, position);
			g.AddComponent<MeshRenderer>();
			g.AddComponent<TextMesh>().text = position.x < 0f ? "<" : ">";
			return Box(g, new Vector3(0.8f, 0.8f, 0.2f));
		}

		public static Camera Camera(string name, Vector3 position, Quaternion rotation, int layerMask, float depth)
		{
			GameObject g = Obj(name, null, position);
			g.transform.rotation = rotation;
			Camera c = g.AddComponent<Camera>();
			c.cullingMask = layerMask;
			c.depth = depth;
			return c;
		}

		public static AnimationClip Clip(string name, float length, WrapMode wrap, params object[] events)
		{
			AnimationClip clip = new AnimationClip(name, length) { wrapMode = wrap };
			for (int i = 0; i + 1 < events.Length; i += 2)
				clip.AddEvent(new AnimationEvent { time = (float)events[i], functionName = (string)events[i + 1] });
			return clip;
		}

		public static Animation Animation(GameObject g, params AnimationClip[] clips)
		{
			Animation a = g.AddComponent<Animation>();
			foreach (AnimationClip c in clips) a.AddClip(c, c.name);
			return a;
		}

		public static Material Material(Color color)
		{
			return new Material { name = "placeholder", color = color, mainTexture = Blank };
		}
	}
}
