using System;
using UnityEngine;

/// <summary>
/// Named prefabs, each with one or more variants. Only the first registry to be enabled becomes
/// the instance the static calls use.
/// </summary>
public class ObjectRegistry : ScriptableObject {

	private static ObjectRegistry _instance;

	public ObjectEntry[] objects;

	[Serializable]
	public class ObjectEntry {
		public string name;
		public GameObject[] variants;
	}

	public static GameObject Spawn(string argName) {
		GameObject prefab = FindPrefab(argName, 0);
		if (prefab == null) {
			return null;
		}
		return (GameObject)Instantiate(prefab);
	}

	public static GameObject Spawn(string argName, Vector3 argPosition) {
		GameObject prefab = FindPrefab(argName, 0);
		if (prefab == null) {
			return null;
		}
		return (GameObject)Instantiate(prefab, argPosition, prefab.transform.rotation);
	}

	/// <summary>
	/// Out-of-range variants spawn the nearest prefab, but SetVariant gets the value as asked.
	/// </summary>
	public static GameObject Spawn(string argName, int argVariant) {
		GameObject prefab = FindPrefab(argName, argVariant);
		if (prefab == null) {
			return null;
		}
		GameObject spawned = (GameObject)Instantiate(prefab);
		spawned.SendMessage("SetVariant", argVariant, SendMessageOptions.DontRequireReceiver);
		return spawned;
	}

	public static int GetVariantCount(string argName) {
		ObjectEntry entry = FindEntry(argName);
		return (entry != null && entry.variants != null) ? entry.variants.Length : 0;
	}

	private static ObjectEntry FindEntry(string argName) {
		if (_instance != null && _instance.objects != null) {
			foreach (ObjectEntry entry in _instance.objects) {
				if (entry.name == argName) {
					return entry;
				}
			}
		}
		return null;
	}

	private static GameObject FindPrefab(string argName, int argVariant) {
		int count = GetVariantCount(argName);
		if (count == 0) {
			Debug.Log("Object not found: '" + argName + "'");
			return null;
		}
		return FindEntry(argName).variants[Mathf.Clamp(argVariant, 0, count - 1)];
	}

	void OnEnable() {
		if (_instance == null) {
			_instance = this;
		}
	}
}
