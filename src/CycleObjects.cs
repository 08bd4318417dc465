/*
 * Shows one object from the array at a time and steps to the next, wrapping around, each time
 * Space is released.
 */
using UnityEngine;

public class CycleObjects : MonoBehaviour {

	public GameObject[] objects;
	
	private void Start()
	{
		foreach(GameObject g in objects) {
			Rigidbody[] bodies = g.GetComponentsInChildren<Rigidbody>();
			foreach(Rigidbody b in bodies) {
				// Bodies are made kinematic so physics does not move the objects.
				b.isKinematic = true;
			}
			g.SendMessage("StartTile", SendMessageOptions.DontRequireReceiver);
			g.SetActiveRecursively(false);
		}
		
		// Needs at least one entry; the first object is shown at start.
		objects[0].SetActiveRecursively(true);
	}
	
	private void Update()
	{
		if(Input.GetKeyUp(KeyCode.Space)) {
			int iIndex = 0;
			for(int i=0;i<objects.Length;i++) {
				// Takes the last active index; if none is active the index stays 0, so the next
				// shown object is index 1.
				if(objects[i].active) {
					iIndex=i;
				}
				objects[i].SetActiveRecursively(false);
			}
			// next index
			iIndex=(iIndex+1)%objects.Length;
			// activate object
			objects[iIndex].SetActiveRecursively(true);
			// Any IdleAnimations receiver on the shown object is started; objects without one are
			// skipped.
			objects[iIndex].SendMessage("IdleAnimations", SendMessageOptions.DontRequireReceiver);
		}
	}
}
