// Stand-in for the game engine's API: only what this project calls, headless. Nothing is drawn;
// rendering state is kept so the code and the host can read it back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Does nothing here, while Unity prewarms every shader.
		/// </summary>
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset = Vector2.zero;
		public Vector2 mainTextureScale = Vector2.one;

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		/// <summary>
		/// Fills normals with zero vectors, one per vertex, while Unity computes them from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
		/// <summary>
		/// Empty here, while Unity recomputes the bounds from the vertices.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself, unlike Unity, whose getter first gives the filter its
		/// own copy.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] materials = new Material[1];
		bool instanced;

		// The first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!instanced)
				{
					materials[0] = materials[0] != null ? new Material(materials[0]) : new Material();
					materials[0].name += " (Instance)";
					instanced = true;
				}
				return materials[0];
			}
		}

		public Material sharedMaterial
		{
			get { return materials[0]; }
			set { materials[0] = value; instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])materials.Clone(); }
			set { materials = value.Length > 0 ? (Material[])value.Clone() : new Material[1]; instanced = false; }
		}

		internal override void OnCloned() { instanced = false; }
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public int fontSize;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float simulated;

		/// <summary>
		/// Only adds to a time counter: no particles are simulated.
		/// </summary>
		public void Simulate(float deltaTime) { simulated += deltaTime; }
	}

	public enum FogMode { Linear = 1, ExponentialSquared = 3 }

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = Color.gray;
		public static float fogDensity = 0.01f;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
	}
}
