using UnityEngine;

/// <summary>
/// Speech bubble: a text over a Widget, with an optional tail placed along the bottom or top
/// edge.
/// </summary>
public class SpeechBubble : MonoBehaviour {

	public TextMesh Text;
	public Widget Bubble;
	public GameObject tail;
	public Camera guiCamera;

	private bool showTail = true;
	private bool topTail = false;
	private float justifyTail = 0.0f;
	private float tailFactor = 1.0f;
	private float borderFactor = 1.0f;

	public string Message {
		get { return Text.text; }
		set { Text.text = value; }
	}

	public bool ShowTail {
		get { return showTail; }
		set { showTail = value; PlaceTail(); }
	}

	public bool TopTail {
		get { return topTail; }
		set { topTail = value; PlaceTail(); }
	}

	/// <summary>
	/// -1 puts the tail at the left end of its edge, 0 in the middle, 1 at the right end.
	/// </summary>
	public float JustifyTail {
		get { return justifyTail; }
		set { justifyTail = value; PlaceTail(); }
	}

	/// <summary>
	/// Scales how far the tail moves from the middle; 0 keeps it centred.
	/// </summary>
	public float TailFactor {
		get { return tailFactor; }
		set { tailFactor = value; PlaceTail(); }
	}

	/// <summary>
	/// Scales the bubble's border that the tail keeps clear of at the corners.
	/// </summary>
	public float BorderFactor {
		get { return borderFactor; }
		set { borderFactor = value; PlaceTail(); }
	}

	public Color BubbleColor {
		get { return Bubble.Colour; }
		set { Bubble.Colour = value; }
	}

	/// <summary>
	/// True when the ray hits the collider of the bubble or of any of its children.
	/// </summary>
	public bool HitTest(Ray argRay) {
		RaycastHit hit;
		foreach (Collider c in GetComponentsInChildren<Collider>()) {
			if (c.Raycast(argRay, out hit, Mathf.Infinity)) {
				return true;
			}
		}
		return false;
	}

	void PlaceTail() {
		if (tail == null) {
			return;
		}
		tail.active = showTail;
		// The tail sits on the bubble's top or bottom edge, flipped to point up from the top.
		Vector2 half = Bubble.Size * 0.5f;
		float reach = Mathf.Max(0.0f, half.x - Bubble.border.x * borderFactor);
		tail.transform.localPosition = new Vector3(Mathf.Clamp(justifyTail, -1.0f, 1.0f) * tailFactor * reach, topTail ? half.y : -half.y, 0.0f);
		tail.transform.localRotation = topTail ? Quaternion.Euler(0.0f, 0.0f, 180.0f) : Quaternion.identity;
	}
}
