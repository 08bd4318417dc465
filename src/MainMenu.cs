/*
 * Controls the main menu's demo tag and "registered to" caption from GameSession.Demo and
 * GameSession.EmailAddress. Start is a coroutine that checks Demo once a second for as long as it
 * stays true. If the session started in demo mode and later leaves it, the tag shrinks over one
 * second before the refresh. If it was never in demo mode, the refresh happens at once. Setup
 * hides the whole menu.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour {
	public GameObject mainMenu;
	public GameSession session;
	public GameObject demoTag;
	public TextMesh registered;

	public void UpdateDemoState() {
        bool demo = GameSession.Demo;

		// This restores full scale after the shrink in Start. From here on, only the renderers,
		// GuiItem and collider decide whether the tag shows.
		this.demoTag.transform.localScale = Vector3.one;

		foreach(Renderer r in this.demoTag.GetComponentsInChildren<Renderer>())
				r.enabled = demo;

		GuiItem item = this.demoTag.GetComponent<GuiItem>();
		item.enabled = demo;

		this.demoTag.collider.enabled = demo;

        foreach (TextMesh textMesh in this.registered.GetComponentsInChildren<TextMesh>())
		{
            // The caption shows only outside demo mode with a non-empty email, but its text is set
            // either way.
            textMesh.renderer.enabled = !demo && GameSession.EmailAddress != string.Empty;
            textMesh.text = "registered to " + GameSession.EmailAddress;
		}
		
	}
	
	void MainMenuHide() {
		mainMenu.SetActiveRecursively(false);
	}

    IEnumerator Start() {
        bool demo = GameSession.Demo;

        while (GameSession.Demo)
        {
            yield return new WaitForSeconds(1);
        }

        // The loop exits only once Demo is false, so this branch depends only on the value
        // recorded at start.
        if(demo && !GameSession.Demo)
        {
            iTween.ScaleTo(demoTag, Vector3.zero, 1);

			// The wait matches the one-second tween, so the tag is hidden only after it has
			// shrunk.
			yield return new WaitForSeconds(1);
            UpdateDemoState();
        }
        else if(!demo)
        {
            UpdateDemoState();
        }
	}
	
	void Setup () {
        MainMenuHide();
	}
}
