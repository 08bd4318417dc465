using UnityEngine;

/// <summary>
/// The demo's "buy the full game" panel over a darkened screen. Its close button sends Close.
/// </summary>
public class NagScreen : MonoBehaviour {

	public static bool Visible = false;

	public Texture2D backgroundTex;
	public float backgroundOpacity = 0.0f;
	public float backgroundTarget = 0.75f;

	void OnEnable() {
		Visible = true;
	}

	/// <summary>
	/// Also runs when the panel is destroyed, so Visible clears once it is gone.
	/// </summary>
	void OnDisable() {
		Visible = false;
	}

	void Update() {
		// The backdrop's opacity moves towards backgroundTarget by up to 1 a second.
		backgroundOpacity = Mathf.MoveTowards(backgroundOpacity, backgroundTarget, Time.deltaTime);
	}

	void OnGUI() {
		GUI.color = Color.black * backgroundOpacity;
		GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), backgroundTex);
	}

	void Close() {
		Destroy(gameObject);
	}
}
