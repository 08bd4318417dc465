/*
 * Camera-bound component holding two view angles; its Start and Update do nothing.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/GameLogic")]
[RequireComponent(typeof(Camera))]
public class GameLogic :  MonoBehaviour {

	public float bearingAngle = 270;
	public float declinationAngle = 60;

	void Start () {
	}
	
	void Update () {
	}
}
