using System;
using UnityEngine;

/// <summary>
/// Array edits that return a new array and leave the old one as it was. A null array reads as
/// empty; new slots hold the default value.
/// </summary>
public static class bbArrayUtility<T> {

	public static T[] Resized(T[] argArray, int argLength) {
		T[] result = new T[argLength];
		if (argArray != null) {
			Array.Copy(argArray, result, Mathf.Min(argArray.Length, argLength));
		}
		return result;
	}

	/// <summary>
	/// A positive count inserts that many slots at the index; a negative count removes that many
	/// slots ending at the index, e.g. index 7 and count -2 remove slots 6 and 7.
	/// </summary>
	public static T[] ResizedAt(T[] argArray, int argIndex, int argCount) {
		if (argCount < 0) {
			return Deleted(argArray, argIndex + argCount + 1, -argCount);
		}
		int length = (argArray != null) ? argArray.Length : 0;
		int index = Mathf.Clamp(argIndex, 0, length);
		T[] result = new T[length + argCount];
		if (argArray != null) {
			Array.Copy(argArray, 0, result, 0, index);
			Array.Copy(argArray, index, result, index + argCount, length - index);
		}
		return result;
	}

	public static T[] Inserted(T[] argArray, int argIndex, T argValue) {
		T[] result = ResizedAt(argArray, argIndex, 1);
		result[Mathf.Clamp(argIndex, 0, result.Length - 1)] = argValue;
		return result;
	}

	public static T[] Deleted(T[] argArray, int argIndex) {
		return Deleted(argArray, argIndex, 1);
	}

	/// <summary>
	/// Only the slots that exist are removed, so a range past either end removes less.
	/// </summary>
	public static T[] Deleted(T[] argArray, int argIndex, int argCount) {
		int length = (argArray != null) ? argArray.Length : 0;
		int from = Mathf.Clamp(argIndex, 0, length);
		int to = Mathf.Clamp(argIndex + argCount, from, length);
		T[] result = new T[length - (to - from)];
		if (argArray != null) {
			Array.Copy(argArray, 0, result, 0, from);
			Array.Copy(argArray, to, result, from, length - to);
		}
		return result;
	}

	public static T[] Appended(T[] argArray, T argValue) {
		int length = (argArray != null) ? argArray.Length : 0;
		T[] result = Resized(argArray, length + 1);
		result[length] = argValue;
		return result;
	}

	/// <summary>
	/// Appends only when the value is not already there.
	/// </summary>
	public static T[] AppendedUniqueReference(T[] argArray, T argValue) {
		if (argArray != null) {
			foreach (T item in argArray) {
				if (SameReference(item, argValue)) {
					return argArray;
				}
			}
		}
		return Appended(argArray, argValue);
	}

	public static T[] RemovedReferences(T[] argArray, T argValue) {
		T[] result = new T[0];
		if (argArray != null) {
			foreach (T item in argArray) {
				if (!SameReference(item, argValue)) {
					result = Appended(result, item);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Delegates match by target and method, so a method added twice counts once.
	/// </summary>
	static bool SameReference(T argA, T argB) {
		return ReferenceEquals(argA, argB) || (argA is Delegate && argA.Equals(argB));
	}
}
