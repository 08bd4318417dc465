/*
 * Shows or hides the options object and its children; Setup hides it.
 */
using UnityEngine;

public class OptionsMenu : MonoBehaviour {
	public GameObject options;
	
	void OptionsHide() {
		options.SetActiveRecursively(false);
	}
	
	void OptionsShow() {
		options.SetActiveRecursively(true);
	}
	
	void Setup () {
        OptionsHide();
	}
}
