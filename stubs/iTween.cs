// Stand-in for the iTween tweening package: only what this project calls, headless.
// One component per tween on the tweened object, driven by scaled time; it removes itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	public enum EaseType {
		linear,
		easeInQuad, easeOutQuad,
		easeOutCubic,
		easeOutCirc,
		easeInBounce,
		easeOutElastic,
		punch
	}

	enum Kind { Position, PositionBy, Path, RotateTo, RotateBy, Scale, Color, PunchPosition, PunchRotation, PunchScale }

	class Tween {
		public Kind kind;
		public Vector3 from, to;
		public bool fromSet;
		public Vector3[] path;
		public Quaternion rotFrom, rotTo;
		public Color colorFrom, colorTo;
		public float time = 1f, delay;
		/// <summary>
		/// Defaults to easeOutQuad, unlike iTween, whose default ease type is easeOutExpo, a type
		/// this stub's enum does not have.
		/// </summary>
		public EaseType ease = EaseType.easeOutQuad;
		public bool local, started;
		public string oncomplete;
		public GameObject target;
		public object param;
	}

	Tween tw;
	float clock;
	bool ended;

	// ------------------------------------------------------------
	// Public API
	// ------------------------------------------------------------
	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable();
		if (args.Length % 2 != 0) {
			Debug.LogError("iTween.Hash: an odd number of arguments");
			return h;
		}
		for (int i = 0; i < args.Length; i += 2) {
			h[args[i]] = args[i + 1];
		}
		return h;
	}

	public static void MoveTo(GameObject go, Hashtable args) {
		Tween t = Parse(go, args, Kind.Position);
		if (t == null) return;
		if (Has(args, "path")) {
			t.kind = Kind.Path;
			t.path = (Vector3[])Get(args, "path");
		} else {
			t.to = (Vector3)Get(args, "position");
		}
		Launch(go, t);
	}

	public static void MoveFrom(GameObject go, Hashtable args) {
		Tween t = Parse(go, args, Kind.Position);
		if (t == null) return;
		Vector3 here = Pos(go, t.local);
		if (Has(args, "path")) {
			// Starts at the path's first point and follows it to where the object is now.
			Vector3[] given = (Vector3[])Get(args, "path");
			Vector3[] pts = new Vector3[Mathf.Max(given.Length, 2)];
			for (int i = 0; i < given.Length; i++) pts[i] = given[i];
			if (given.Length == 0) pts[0] = here;
			pts[pts.Length - 1] = here;
			t.kind = Kind.Path;
			t.path = pts;
			SetPos(go, t.local, pts[0]);
		} else {
			t.to = here;
			t.from = (Vector3)Get(args, "position");
			t.fromSet = true;
			SetPos(go, t.local, t.from);
		}
		Launch(go, t);
	}

	public static void MoveBy(GameObject go, Vector3 amount, float time) {
		Tween t = Parse(go, Hash("time", time), Kind.PositionBy);
		if (t == null) return;
		t.to = amount;
		Launch(go, t);
	}

	public static void RotateTo(GameObject go, Vector3 eulers, float time) {
		Tween t = Parse(go, Hash("time", time), Kind.RotateTo);
		if (t == null) return;
		t.rotTo = Quaternion.Euler(eulers);
		Launch(go, t);
	}

	public static void RotateBy(GameObject go, Hashtable args) {
		Tween t = Parse(go, args, Kind.RotateBy);
		if (t == null) return;
		t.to = (Vector3)Get(args, "amount") * 360f;
		Launch(go, t);
	}

	public static void ScaleTo(GameObject go, Hashtable args) {
		Tween t = Parse(go, args, Kind.Scale);
		if (t == null) return;
		t.to = (Vector3)Get(args, "scale");
		Launch(go, t);
	}

	public static void ScaleTo(GameObject go, Vector3 scale, float time) {
		ScaleTo(go, Hash("scale", scale, "time", time));
	}

	public static void ScaleFrom(GameObject go, Hashtable args) {
		Tween t = Parse(go, args, Kind.Scale);
		if (t == null) return;
		t.to = go.transform.localScale;
		t.from = (Vector3)Get(args, "scale");
		t.fromSet = true;
		go.transform.localScale = t.from;
		Launch(go, t);
	}

	public static void ColorTo(GameObject go, Color color, float time) {
		Tween t = Parse(go, Hash("time", time), Kind.Color);
		if (t == null) return;
		t.colorTo = color;
		Launch(go, t);
	}

	public static void PunchPosition(GameObject go, Vector3 amount, float time) {
		Punch(go, amount, time, Kind.PunchPosition);
	}

	public static void PunchRotation(GameObject go, Vector3 amount, float time) {
		Punch(go, amount, time, Kind.PunchRotation);
	}

	public static void PunchScale(GameObject go, Vector3 amount, float time) {
		Punch(go, amount, time, Kind.PunchScale);
	}

	public static void Stop(GameObject go) {
		Stop(go, false);
	}

	public static void Stop(GameObject go, bool includeChildren) {
		if (go == null) return;
		foreach (iTween it in go.GetComponentsInChildren<iTween>()) {
			if (includeChildren || it.gameObject == go) it.Kill();
		}
	}

	// ------------------------------------------------------------
	// Setup
	// ------------------------------------------------------------
	static bool Has(Hashtable args, string key) {
		return Get(args, key) != null;
	}

	// Keys are matched without regard to case ("easeType" and "easetype").
	static object Get(Hashtable args, string key) {
		foreach (DictionaryEntry e in args) {
			if (string.Equals(e.Key as string, key, StringComparison.OrdinalIgnoreCase)) return e.Value;
		}
		return null;
	}

	static Tween Parse(GameObject go, Hashtable args, Kind kind) {
		if (go == null) {
			Debug.LogError("iTween: no object to tween");
			return null;
		}
		Tween t = new Tween();
		t.kind = kind;
		t.target = go;
		object v;
		if ((v = Get(args, "time")) != null) t.time = Convert.ToSingle(v);
		if ((v = Get(args, "delay")) != null) t.delay = Convert.ToSingle(v);
		if ((v = Get(args, "islocal")) != null) t.local = Convert.ToBoolean(v);
		if ((v = Get(args, "oncomplete")) != null) t.oncomplete = v.ToString();
		if ((v = Get(args, "oncompleteparams")) != null) t.param = v;
		if ((v = Get(args, "oncompletetarget")) != null) {
			t.target = v is Component ? ((Component)v).gameObject : v as GameObject;
		}
		if ((v = Get(args, "easetype")) != null) {
			EaseType e;
			if (v is EaseType) t.ease = (EaseType)v;
			else if (Enum.TryParse(v.ToString(), true, out e)) t.ease = e;
			else Debug.LogWarning("iTween: unknown ease type " + v);
		}
		return t;
	}

	static void Punch(GameObject go, Vector3 amount, float time, Kind kind) {
		Tween t = Parse(go, Hash("time", time), kind);
		if (t == null) return;
		t.to = amount;
		t.ease = EaseType.punch;
		Launch(go, t);
	}

	static int Group(Kind k) {
		switch (k) {
			case Kind.Position: case Kind.PositionBy: case Kind.Path: return 0;
			case Kind.RotateTo: case Kind.RotateBy: return 1;
			default: return (int)k;
		}
	}

	// A new tween replaces the running one of the same kind on the object, without its oncomplete.
	static void Launch(GameObject go, Tween t) {
		foreach (iTween it in go.GetComponentsInChildren<iTween>()) {
			if (it.gameObject == go && !it.ended && it.tw != null && Group(it.tw.kind) == Group(t.kind)) it.Kill();
		}
		go.AddComponent<iTween>().tw = t;
	}

	void Kill() {
		if (ended) return;
		ended = true;
		Destroy(this);
	}

	static Vector3 Pos(GameObject go, bool local) {
		return local ? go.transform.localPosition : go.transform.position;
	}

	static void SetPos(GameObject go, bool local, Vector3 p) {
		if (local) go.transform.localPosition = p;
		else go.transform.position = p;
	}

	// ------------------------------------------------------------
	// Running
	// ------------------------------------------------------------
	void Update() {
		if (ended || tw == null) return;
		clock += Time.deltaTime;
		if (clock < tw.delay) return;
		if (!tw.started) Begin();
		float p = tw.time > 0f ? (clock - tw.delay) / tw.time : 1f;
		if (p < 1f) {
			Apply(Ease(tw.ease, p));
			return;
		}
		Apply(tw.ease == EaseType.punch ? 0f : 1f);
		Kill();
		if (!string.IsNullOrEmpty(tw.oncomplete) && tw.target != null) {
			if (tw.param != null) tw.target.SendMessage(tw.oncomplete, tw.param, SendMessageOptions.DontRequireReceiver);
			else tw.target.SendMessage(tw.oncomplete, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Start values are taken when the delay is over.
	void Begin() {
		tw.started = true;
		Transform tr = transform;
		switch (tw.kind) {
			case Kind.Position:
				if (!tw.fromSet) tw.from = Pos(gameObject, tw.local);
				break;
			case Kind.PositionBy:
				tw.from = tr.localPosition;
				tw.to = tw.from + tr.localRotation * tw.to;
				break;
			case Kind.RotateTo:
				tw.rotFrom = tr.rotation;
				break;
			case Kind.RotateBy:
			case Kind.PunchRotation:
				tw.rotFrom = tr.localRotation;
				break;
			case Kind.Scale:
				if (!tw.fromSet) tw.from = tr.localScale;
				break;
			case Kind.Color:
				if (gameObject.renderer != null) tw.colorFrom = gameObject.renderer.material.color;
				break;
			case Kind.PunchPosition:
				tw.from = tr.localPosition;
				break;
			case Kind.PunchScale:
				tw.from = tr.localScale;
				break;
		}
	}

	void Apply(float e) {
		Transform tr = transform;
		switch (tw.kind) {
			case Kind.Position:
				SetPos(gameObject, tw.local, tw.from + (tw.to - tw.from) * e);
				break;
			case Kind.PositionBy:
				tr.localPosition = tw.from + (tw.to - tw.from) * e;
				break;
			case Kind.Path:
				if (tw.path != null && tw.path.Length > 0) SetPos(gameObject, tw.local, PathPoint(tw.path, e));
				break;
			case Kind.RotateTo:
				tr.rotation = Quaternion.Slerp(tw.rotFrom, tw.rotTo, e);
				break;
			case Kind.RotateBy:
				tr.localRotation = tw.rotFrom * Quaternion.Euler(tw.to * e);
				break;
			case Kind.Scale:
				tr.localScale = tw.from + (tw.to - tw.from) * e;
				break;
			case Kind.Color:
				if (gameObject.renderer != null) {
					Color a = tw.colorFrom, b = tw.colorTo;
					gameObject.renderer.material.color = new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
				}
				break;
			case Kind.PunchPosition:
				tr.localPosition = tw.from + tw.to * e;
				break;
			case Kind.PunchRotation:
				tr.localRotation = tw.rotFrom * Quaternion.Euler(tw.to * e);
				break;
			case Kind.PunchScale:
				tr.localScale = tw.from + tw.to * e;
				break;
		}
	}

	// A Catmull-Rom curve through every point: starts at the first, ends at the last.
	static Vector3 PathPoint(Vector3[] pts, float t) {
		int n = pts.Length;
		if (n == 1) return pts[0];
		t = Mathf.Clamp01(t);
		float u = t * (n - 1);
		int i = Mathf.Min((int)u, n - 2);
		float s = u - i;
		Vector3 p0 = pts[Mathf.Max(i - 1, 0)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Mathf.Min(i + 2, n - 1)];
		return (p1 * 2f + (p2 - p0) * s + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (s * s) + (p1 * 3f - p0 - p2 * 3f + p3) * (s * s * s)) * 0.5f;
	}

	static float Ease(EaseType ease, float t) {
		switch (ease) {
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeInBounce: return 1f - Bounce(1f - t);
			case EaseType.easeOutElastic:
				if (t <= 0f) return 0f;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
			// A damped shake that starts and ends at rest, peaking early at about the full amount.
			case EaseType.punch:
				return Mathf.Sin(t * Mathf.PI * 4f) * (1f - t) * (1f - t) * 1.4f;
			default: return t;
		}
	}

	static float Bounce(float t) {
		const float k = 7.5625f;
		if (t < 1f / 2.75f) return k * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return k * t * t + 0.984375f;
	}
}
