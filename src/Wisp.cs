using UnityEngine;

/// <summary>
/// The sprite over the empty tile: follows its target in game, hovers at its menu spot otherwise,
/// and wears the wing, trail and flare chosen in the customize menu.
/// </summary>
public class Wisp : MonoBehaviour {

	public static Wisp instance;

	public Transform target;
	public Transform menuTarget;
	public Color[] colors;
	public float followSpeed = 8.0f;

	private string _state = "menu";
	private GameObject _wing;
	private GameObject _trail;
	private GameObject _flare;

	void Awake() {
		instance = this;
	}

	void Start() {
		UpdateWing();
		UpdateTrail();
		UpdateFlare();
		UpdateColor();
	}

	public void SetState(string argState) {
		_state = argState;
	}

	void Update() {
		Transform goal = (_state == "game" && target != null) ? target : menuTarget;
		if (goal != null) {
			// Eases towards the goal, so it trails a jumping tile.
			transform.position = Vector3.Lerp(transform.position, goal.position, Mathf.Clamp01(followSpeed * Time.deltaTime));
		}
	}

	public void UpdateWing() {
		_wing = UpdatePart(_wing, "WispWing", "DitW_WispWing");
	}

	public void UpdateTrail() {
		_trail = UpdatePart(_trail, "WispTrail", "DitW_WispTrail");
	}

	public void UpdateFlare() {
		_flare = UpdatePart(_flare, "WispFlare", "DitW_WispFlare");
	}

	public void UpdateColor() {
		Tint(_wing);
		Tint(_trail);
		Tint(_flare);
	}

	/// <summary>
	/// Replaces a part with the variant saved under the key.
	/// </summary>
	GameObject UpdatePart(GameObject argPart, string argName, string argKey) {
		if (argPart != null) {
			Destroy(argPart);
		}
		GameObject part = ObjectRegistry.Spawn(argName, PlayerPrefs.GetInt(argKey, 0));
		if (part != null) {
			part.transform.parent = transform;
			part.transform.localPosition = Vector3.zero;
			part.transform.localRotation = Quaternion.identity;
			Tint(part);
		}
		return part;
	}

	void Tint(GameObject argPart) {
		if (argPart == null || colors == null || colors.Length == 0) {
			return;
		}
		Color color = colors[Mathf.Clamp(PlayerPrefs.GetInt("DitW_WispColor", 0), 0, colors.Length - 1)];
		foreach (Renderer r in argPart.GetComponentsInChildren<Renderer>()) {
			r.material.color = color;
		}
	}
}
