// Stand-in for the game engine's API: only what this project calls, headless.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool asset;
		readonly Transform ownTransform;

		public int layer;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.go = this;
			components.Add(ownTransform);
			Player.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return ownTransform; } }

		// Engine 3.x: an object's own flag; a parent's flag does not switch its children.
		public bool active
		{
			get { return activeSelf; }
			set { Player.SetActive(this, value); }
		}

		// Every flag in the hierarchy is set first, then the scripts hear of it, children first.
		public void SetActiveRecursively(bool state)
		{
			List<GameObject> changed = new List<GameObject>();
			Changed(this, state, changed);
			foreach (GameObject g in changed) g.activeSelf = state;
			foreach (GameObject g in changed) Player.Activated(g);
		}

		static void Changed(GameObject g, bool state, List<GameObject> changed)
		{
			foreach (Transform child in g.ownTransform.children) Changed(child.gameObject, state, changed);
			if (g.activeSelf != state) changed.Add(g);
		}

		public static GameObject Find(string name)
		{
			// Names are compared whole, so a path such as "Parent/Child", which Unity resolves,
			// finds nothing here.
			foreach (GameObject g in Player.Objects())
				if (g.name == name && Player.IsLive(g)) return g;
			return null;
		}

		public Component AddComponent(Type type) { return Player.AddComponent(this, type); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>() where T : Component
		{
			// The first match may sit on an inactive child, which Unity's default search would
			// pass over.
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		// Inactive children are included.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			// Unity's form without arguments leaves out components on inactive objects, so results
			// here can hold more.
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject g, List<T> found) where T : Component
		{
			foreach (Component c in g.components)
				if (!c.destroyed && c is T) found.Add((T)c);
			foreach (Transform child in g.ownTransform.children) Collect(child.gameObject, found);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public void SendMessage(string methodName) { Player.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Player.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Player.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Player.Send(this, methodName, value, true, options); }

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			foreach (Transform t in GetComponentsInChildren<Transform>()) targets.Add(t.gameObject);
			Player.Send(targets, methodName, value, value != null, options);
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			for (Transform t = ownTransform; t != null; t = t.parent) targets.Add(t.gameObject);
			Player.Send(targets, methodName, value, value != null, options);
		}
	}
}
