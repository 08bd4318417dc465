// Stand-in for the PlayMaker visual state-machine package: only what this project calls, headless.
// The graph is scene data that the host lays out with the stand-in-only calls on Fsm.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour {
	public Fsm Fsm = new Fsm();
}

[Serializable]
public class FsmTransition {
	public string from;		// null or empty: any state
	public string eventName;
	public string to;
}

public enum FsmActionKind { SendMessage, Activate, SetMember }

[Serializable]
public class FsmAction {
	public string state;
	public FsmActionKind kind;
	public string objectName;	// found with GameObject.Find when target is not set
	public GameObject target;
	public string typeName;		// the type of a static member
	public string member;		// member or message name
	public object value;
}

[Serializable]
public class Fsm {
	public string startState;
	public string currentState;
	public FsmTransition[] transitions = new FsmTransition[0];
	public FsmAction[] actions = new FsmAction[0];

	[NonSerialized] private Queue<string> _pending;
	[NonSerialized] private bool _running;

	// ------------------------------------------------------------
	// Host API: laying out the graph
	// ------------------------------------------------------------
	public Fsm Transition(string from, string eventName, string to) {
		FsmTransition t = new FsmTransition();
		t.from = from;
		t.eventName = eventName;
		t.to = to;
		Array.Resize(ref transitions, transitions.Length + 1);
		transitions[transitions.Length - 1] = t;
		return this;
	}

	public Fsm SendMessage(string state, string objectName, string message, object value = null) {
		return Add(state, FsmActionKind.SendMessage, objectName, null, null, message, value);
	}

	public Fsm SendMessage(string state, GameObject target, string message, object value = null) {
		return Add(state, FsmActionKind.SendMessage, target != null ? target.name : null, target, null, message, value);
	}

	public Fsm Activate(string state, GameObject target, bool active) {
		return Add(state, FsmActionKind.Activate, target != null ? target.name : null, target, null, null, active);
	}

	public Fsm SetStatic(string state, string typeName, string member, object value) {
		return Add(state, FsmActionKind.SetMember, string.Empty, null, typeName, member, value);
	}

	Fsm Add(string state, FsmActionKind kind, string objectName, GameObject target, string typeName, string member, object value) {
		FsmAction a = new FsmAction();
		a.state = state;
		a.kind = kind;
		a.objectName = objectName;
		a.target = target;
		a.typeName = typeName;
		a.member = member;
		a.value = value;
		Array.Resize(ref actions, actions.Length + 1);
		actions[actions.Length - 1] = a;
		return this;
	}

	// ------------------------------------------------------------
	// Running
	// ------------------------------------------------------------
	// Events raised by an entry action wait until the current entry actions are done.
	public void Event(string name) {
		if (_pending == null) _pending = new Queue<string>();
		_pending.Enqueue(name);
		if (_running) return;
		_running = true;
		try {
			while (_pending.Count > 0) Fire(_pending.Dequeue());
		} finally {
			_running = false;
			_pending.Clear();
		}
	}

	void Fire(string name) {
		// The start state only becomes current here, and its actions never run; in PlayMaker an
		// FSM enters its start state when it starts and runs that state's actions.
		if (string.IsNullOrEmpty(currentState)) currentState = startState;
		FsmTransition found = null;
		foreach (FsmTransition t in transitions) {
			if (t == null || t.eventName != name) continue;
			if (t.from == currentState) { found = t; break; }
			if (found == null && string.IsNullOrEmpty(t.from)) found = t;
		}
		if (found == null) return;
		currentState = found.to;
		foreach (FsmAction a in actions) {
			if (a == null || a.state != found.to) continue;
			// All actions of the entered state run at once, in list order, and none runs again on
			// later frames; in PlayMaker actions stay active while their state is, and can update
			// every frame.
			try {
				Run(a);
			} catch (Exception e) {
				Debug.LogError("Fsm: " + a.kind + " " + a.member + " in state " + a.state + " failed: " + e);
			}
		}
	}

	void Run(FsmAction a) {
		if (a.kind == FsmActionKind.SetMember) {
			SetMemberValue(a);
			return;
		}
		GameObject go = a.target;
		if (go == null && !string.IsNullOrEmpty(a.objectName)) go = GameObject.Find(a.objectName);
		if (go == null) {
			Debug.LogWarning("Fsm: no object " + a.objectName + " for state " + a.state);
			return;
		}
		if (a.kind == FsmActionKind.Activate) {
			go.SetActiveRecursively(Convert.ToBoolean(a.value));
		} else if (a.value != null) {
			go.SendMessage(a.member, a.value, SendMessageOptions.DontRequireReceiver);
		} else {
			go.SendMessage(a.member, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Sets a static field or property of the named type.
	void SetMemberValue(FsmAction a) {
		Type type = FindType(a.typeName);
		if (type == null) {
			Debug.LogWarning("Fsm: no type " + a.typeName + " for state " + a.state);
			return;
		}
		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
		for (Type t = type; t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(a.member, flags | BindingFlags.DeclaredOnly);
			if (f != null) {
				f.SetValue(null, Fit(a.value, f.FieldType));
				return;
			}
			PropertyInfo p = t.GetProperty(a.member, flags | BindingFlags.DeclaredOnly);
			if (p != null && p.CanWrite) {
				p.SetValue(null, Fit(a.value, p.PropertyType));
				return;
			}
		}
		Debug.LogWarning("Fsm: no member " + a.member + " on " + type.Name + " for state " + a.state);
	}

	static object Fit(object value, Type type) {
		if (value == null || type.IsInstanceOfType(value)) return value;
		if (type.IsEnum) return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value);
		return Convert.ChangeType(value, type);
	}

	static Type FindType(string name) {
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
			Type t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
			if (t != null) return t;
		}
		return null;
	}
}
