// Stand-in for the game engine's runtime, driven by the host program: scenes, assets, the frame
// loop, callbacks, messages, coroutines, cloning and destruction. Headless; only what this
// project needs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Player
	{
		// What the host reads back: IMGUI labels, buttons and textures drawn this frame.
		public sealed class Drawn
		{
			public string kind, text;
			public Rect rect;
			public Color color;
		}

		public static float frameTime = 1f / 60f;
		public static TextWriter output = Console.Out;
		public static bool quit;
		public static readonly List<Drawn> drawn = new List<Drawn>();

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		static string pendingLevel;
		static bool building;
		internal static string loadedLevel = string.Empty;
		internal static int frameCount;

		public static void Print(string line) { output.WriteLine(line); }

		// ---- host registration ----

		public static void AddLevel(string name, Action build) { levels[name] = build; }

		internal static bool HasLevel(string name) { return name != null && levels.ContainsKey(name); }

		internal static void RequestLoad(string name)
		{
			if (!HasLevel(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			pendingLevel = name;
		}

		// An asset: never live, never awakened, survives loading a level.
		public static GameObject Prefab(string name)
		{
			GameObject g = new GameObject(name);
			g.asset = true;
			return g;
		}

		public static void AddResource(string path, Object asset) { resources[path] = asset; }

		internal static Object LoadResource(string path, Type type)
		{
			Object o;
			return resources.TryGetValue(path, out o) && (type == null || type.IsInstanceOfType(o)) ? o : null;
		}

		// ---- objects ----

		internal static void Register(GameObject g) { objects.Add(g); }

		internal static List<GameObject> Objects() { return objects; }

		public static bool IsLive(GameObject g)
		{
			if (ReferenceEquals(g, null) || g.destroyed || !g.activeSelf) return false;
			Transform t = g.transform;
			while (t.parent != null) t = t.parent;
			return !t.gameObject.asset;
		}

		internal static Component AddComponent(GameObject g, Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (g.GetComponent(rc.m_Type0) == null) AddComponent(g, rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.components.Add(c);
			if (c is MonoBehaviour)
			{
				// As a scene file would give them: serialized strings and arrays are never null.
				for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (Serialized(f) && f.GetValue(c) == null && (f.FieldType == typeof(string) || f.FieldType.IsArray))
							f.SetValue(c, f.FieldType == typeof(string) ? (object)string.Empty : Array.CreateInstance(f.FieldType.GetElementType(), 0));
				behaviours.Add((Behaviour)c);
				Refresh((Behaviour)c);
			}
			return c;
		}

		internal static Object[] FindAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in objects)
			{
				if (!IsLive(g)) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (Component c in g.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		// Keeps Awake/OnEnable/OnDisable in step with whether the script is live and enabled.
		internal static void Refresh(Behaviour b)
		{
			if (!(b is MonoBehaviour) || building || b.destroyed) return;
			if (!b.awoken && IsLive(b.go))
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			bool on = b.isEnabled && !b.destroyed && IsLive(b.go);
			if (on && !b.enableCalled)
			{
				b.enableCalled = true;
				Call(b, "OnEnable");
			}
			else if (!on && b.enableCalled)
			{
				b.enableCalled = false;
				Call(b, "OnDisable");
			}
		}

		internal static void SetActive(GameObject g, bool value)
		{
			if (g.activeSelf == value) return;
			g.activeSelf = value;
			Activated(g);
		}

		internal static void Activated(GameObject g)
		{
			if (!g.activeSelf) StopCoroutines(g);
			foreach (Component c in g.components.ToArray())
				if (c is Behaviour) Refresh((Behaviour)c);
		}

		// ---- cloning ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null)
			{
				Object copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component[]> pairs = new List<Component[]>();
			bool wasBuilding = building;
			building = true;
			GameObject root = CloneTree(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (Component[] p in pairs) CopyFields(p[0], p[1], map);
			foreach (Component[] p in pairs) p[1].OnCloned();
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			building = wasBuilding;
			foreach (Component[] p in pairs)
				if (p[1] is Behaviour) Refresh((Behaviour)p[1]);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component[]> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst.activeSelf = src.activeSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null) dst.transform.SetParentRaw(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = dst;
				dst.components.Add(n);
				if (c is Behaviour) ((Behaviour)n).isEnabled = ((Behaviour)c).isEnabled;
				if (n is MonoBehaviour) behaviours.Add((Behaviour)n);
				map[c] = n;
				pairs.Add(new[] { c, n });
			}
			foreach (Transform child in src.transform.children)
				if (!child.destroyed) CloneTree(child.gameObject, dst.transform, map, pairs);
			return dst;
		}

		// Scripts copy their serialized fields; engine components copy their whole state.
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool script = src is MonoBehaviour;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				CopyDeclared(t, src, dst, script, map);
		}

		static void CopyDeclared(Type t, object src, object dst, bool script, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (script && !Serialized(f)) continue;
				object value;
				if (TryCopy(f.GetValue(src), script, map, out value)) f.SetValue(dst, value);
			}
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		static bool TryCopy(object value, bool script, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null) return true;
			object mapped;
			if (value is Object) { if (map.TryGetValue(value, out mapped)) result = mapped; return true; }
			Type t = value.GetType();
			if (t.IsValueType || value is string) return true;
			if (value is Delegate) return !script;
			if (value is Array)
			{
				Array a = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryCopy(a.GetValue(i), script, map, out e)) copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (value is IList && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					object e;
					if (TryCopy(item, script, map, out e)) copy.Add(e);
				}
				result = copy;
				return true;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType) CopyDeclared(b, value, copy, true, map);
				result = copy;
				return true;
			}
			return !script;
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object o, float delay) { destroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject) DestroyTree((GameObject)o);
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component)
			{
				Component c = (Component)o;
				Behaviour b = c as Behaviour;
				if (b != null && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
				if (b != null && b.awoken) Call(b, "OnDestroy");
				c.destroyed = true;
				c.go.components.Remove(c);
				StopCoroutines(c as MonoBehaviour, null);
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject g)
		{
			List<GameObject> tree = new List<GameObject>();
			foreach (Transform t in g.GetComponentsInChildren<Transform>()) tree.Add(t.gameObject);
			foreach (GameObject x in tree)
				foreach (Component c in x.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b != null && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
				}
			foreach (GameObject x in tree)
				foreach (Component c in x.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b is MonoBehaviour && b.awoken && !b.destroyed) Call(b, "OnDestroy");
				}
			foreach (GameObject x in tree)
			{
				x.destroyed = true;
				foreach (Component c in x.components) c.destroyed = true;
				StopCoroutines(x);
			}
			if (g.transform.parent != null) g.transform.SetParentRaw(null);
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> d in destroys.ToArray())
				if (d.Value <= Time.time)
				{
					destroys.Remove(d);
					if (!d.Key.destroyed) DestroyNow(d.Key);
				}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// ---- messages and callbacks ----

		static MethodInfo[] MethodsNamed(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo[] found;
			if (methods.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
			return methods[key] = list.ToArray();
		}

		static bool Accepts(Type type, object value)
		{
			if (value == null) return !type.IsValueType;
			return type.IsInstanceOfType(value) || (type.IsPrimitive && value is IConvertible && value.GetType().IsPrimitive);
		}

		static MethodInfo FindMethod(Type type, string name, bool hasValue, object value)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in MethodsNamed(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; }
				else if (one == null && (!hasValue || Accepts(ps[0].ParameterType, value))) one = m;
			}
			return hasValue ? (one ?? none) : (none ?? one);
		}

		static object Invoke(object target, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (value == null) value = pt.IsValueType ? Activator.CreateInstance(pt) : null;
				else if (!pt.IsInstanceOfType(value)) value = Convert.ChangeType(value, pt);
				args = new[] { value };
			}
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			return null;
		}

		internal static void LogException(Exception e)
		{
			string where = string.Empty;
			if (e.StackTrace != null)
				foreach (string line in e.StackTrace.Split('\n'))
					if (line.Trim().StartsWith("at ") && !line.Contains("System.Reflection")) { where = " (" + line.Trim() + ")"; break; }
			Print("exception: " + e.GetType().Name + ": " + e.Message + where);
		}

		// Calls a parameterless engine callback by name, any access; returns what it returned.
		internal static object Call(object target, string name)
		{
			foreach (MethodInfo m in MethodsNamed(target.GetType(), name))
				if (m.GetParameters().Length == 0) return Invoke(target, m, null);
			return null;
		}

		internal static void Send(GameObject g, string name, object value, bool hasValue, SendMessageOptions options)
		{
			Send(new List<GameObject> { g }, name, value, hasValue, options);
		}

		internal static void Send(List<GameObject> targets, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject g in targets)
			{
				if (!IsLive(g)) continue;
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || b.destroyed) continue;
					MethodInfo m = FindMethod(b.GetType(), name, hasValue, value);
					if (m == null) continue;
					received = true;
					IEnumerator routine = Invoke(b, m, value) as IEnumerator;
					if (routine != null) StartCoroutine(b, routine, name);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!IsLive(owner.go))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string name, object value, bool hasValue)
		{
			MethodInfo m = FindMethod(owner.GetType(), name, hasValue, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogWarning("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			return StartCoroutine(owner, Invoke(owner, m, value) as IEnumerator, name);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner && (name == null || c.methodName == name)) c.done = true;
		}

		static void StopCoroutines(GameObject g)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner.go == g) c.done = true;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more || c.done) { c.done = true; return; }
			object y = c.routine.Current;
			c.frame = frameCount;
			c.until = 0f;
			c.endOfFrame = y is WaitForEndOfFrame;
			c.www = y as WWW;
			c.inner = y as Coroutine;
			if (y is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)y).seconds;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.owner.destroyed || !IsLive(c.owner.go)) { c.done = true; continue; }
				if (c.endOfFrame != endOfFrame) continue;
				if (!endOfFrame)
				{
					if (c.www != null) c.www.Wait();
					if (c.frame >= frameCount || Time.time < c.until || (c.inner != null && !c.inner.done)) continue;
				}
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- the frame ----

		static bool Running(Behaviour b) { return b is MonoBehaviour && b.enableCalled && !b.destroyed; }

		static void Each(string callback)
		{
			foreach (Behaviour b in behaviours.ToArray())
				if (b.started && Running(b)) Call(b, callback);
		}

		static void RunStarts()
		{
			for (bool any = true; any; )
			{
				any = false;
				foreach (Behaviour b in behaviours.ToArray())
					if (!b.started && Running(b))
					{
						any = true;
						b.started = true;
						IEnumerator routine = Call(b, "Start") as IEnumerator;
						if (routine != null) StartCoroutine((MonoBehaviour)b, routine, "Start");
					}
			}
		}

		public static void Frame()
		{
			frameCount++;
			Input.BeginFrame();
			Time.Advance(frameTime);
			drawn.Clear();
			RunStarts();
			// FixedUpdate runs exactly once per frame here, whatever the frame time, while Unity
			// runs it zero or more times per frame on its own fixed timestep.
			Each("FixedUpdate");
			Each("Update");
			RunCoroutines(false);
			foreach (Animation a in FindAll(typeof(Animation))) if (a.enabled) a.Advance(Time.deltaTime);
			Each("LateUpdate");
			// Nothing is drawn for a camera and only OnPreRender and OnPostRender reach its
			// scripts, while Unity renders the view between them and also sends other camera
			// callbacks such as OnPreCull and OnRenderImage.
			foreach (Camera cam in ((Camera[])FindAll(typeof(Camera))).Where(c => c.enabled).OrderBy(c => c.depth))
			{
				foreach (Component c in cam.gameObject.components.ToArray()) if (Running(c as Behaviour)) Call(c, "OnPreRender");
				foreach (Component c in cam.gameObject.components.ToArray()) if (Running(c as Behaviour)) Call(c, "OnPostRender");
			}
			// OnGUI is called once per frame here, while Unity calls it once for each GUI event,
			// so several times in a frame such as a layout pass and a repaint.
			Each("OnGUI");
			RunCoroutines(true);
			// Queued destroys take effect only at this point, so doomed objects still get
			// LateUpdate, the camera callbacks, OnGUI and end-of-frame coroutines; Unity finishes
			// delayed destruction after the Update loop and before rendering.
			ProcessDestroys();
			if (Screen.pending != null) { Screen.pending(); Screen.pending = null; }
			if (pendingLevel != null) Load();
		}

		static void Load()
		{
			string name = pendingLevel;
			pendingLevel = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.asset) DestroyTree(g);
			ProcessDestroys();
			destroys.RemoveAll(d => d.Key.destroyed || (d.Key is Component && ((Component)d.Key).go.destroyed));
			coroutines.RemoveAll(c => c.done);
			loadedLevel = name;
			Print("level: " + name);
			building = true;
			try { levels[name](); }
			finally { building = false; }
			foreach (Behaviour b in behaviours.ToArray()) Refresh(b);
		}
	}
}
