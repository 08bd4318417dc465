using System;
using System.Reflection;
using UnityEngine;

public static class bbMessageUtility {

	/// <summary>
	/// Calls the named method, of any access and without arguments, on every script of the
	/// object. Unlike SendMessage it reaches an inactive object too: a panel that asks for a
	/// confirmation switches itself off until the answer arrives.
	/// </summary>
	public static void Send(GameObject argObject, string argMessage) {
		foreach (MonoBehaviour script in argObject.GetComponentsInChildren<MonoBehaviour>()) {
			if (script.gameObject != argObject) {
				continue;
			}
			MethodInfo method = script.GetType().GetMethod(argMessage,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null) {
				method.Invoke(script, null);
			}
		}
	}
}
