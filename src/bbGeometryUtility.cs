using UnityEngine;

public static class bbGeometryUtility {

	/// <summary>
	/// Squared distance on the ground plane; height is ignored.
	/// </summary>
	public static float SqrDistanceXZ(Vector3 argA, Vector3 argB) {
		float x = argA.x - argB.x;
		float z = argA.z - argB.z;
		return x * x + z * z;
	}
}
