using UnityEngine;

/// <summary>
/// A flat GUI sprite: its renderer shows while the component is enabled.
/// </summary>
public class Widget : MonoBehaviour {

	/// <summary>
	/// Edge size of the sprite's frame, in the sprite's local units.
	/// </summary>
	public Vector2 border;

	public Texture Texture {
		get { return renderer.material.mainTexture; }
		set { renderer.material.mainTexture = value; }
	}

	/// <summary>
	/// Width and height are the object's local x and y scale.
	/// </summary>
	public Vector2 Size {
		get { return new Vector2(transform.localScale.x, transform.localScale.y); }
		set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
	}

	public Color Colour {
		get { return renderer.material.color; }
		set { renderer.material.color = value; }
	}

	void OnEnable() {
		renderer.enabled = true;
	}

	void OnDisable() {
		renderer.enabled = false;
	}
}
