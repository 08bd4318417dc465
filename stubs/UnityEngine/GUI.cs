// Stand-in for the game engine's API: only what this project calls, headless. Immediate-mode GUI
// calls are recorded for the host; a button is pressed by a mouse release inside its line.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public string name = string.Empty;
		public float fixedHeight;
	}

	public class GUISkin : ScriptableObject
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (!styles.TryGetValue(styleName, out s)) styles[styleName] = s = new GUIStyle { name = styleName };
			return s;
		}
	}

	public static class GUI
	{
		public static Color color = Color.white;

		public static void DrawTexture(Rect position, Texture image)
		{
			Player.drawn.Add(new Player.Drawn { kind = "texture", text = image != null ? image.name : string.Empty, rect = position, color = color });
		}
	}

	public static class GUILayout
	{
		const float lineHeight = 22f;
		static Rect area;
		static float cursor;

		public static void BeginArea(Rect screenRect, GUIStyle style) { area = screenRect; cursor = screenRect.y; }
		public static void EndArea() { }

		static Rect Line(GUIStyle style)
		{
			float h = style != null && style.fixedHeight > 0f ? style.fixedHeight : lineHeight;
			Rect r = new Rect(area.x, cursor, area.width, h);
			cursor += h;
			return r;
		}

		public static void Label(string text) { Label(text, null); }
		public static void Label(string text, GUIStyle style)
		{
			Player.drawn.Add(new Player.Drawn { kind = "label", text = text, rect = Line(style), color = GUI.color });
		}

		public static bool Button(string text, GUIStyle style)
		{
			Rect r = Line(style);
			Player.drawn.Add(new Player.Drawn { kind = "button", text = text, rect = r, color = GUI.color });
			// IMGUI measures from the top-left corner; the mouse from the bottom-left.
			Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			return Input.GetMouseButtonUp(0) && r.Contains(mouse);
		}
	}

	// Editor drawing aids: never drawn here.
	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
