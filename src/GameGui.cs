/*
 * Drives the in-game HUD. It shows the moves, par and level texts, the berry and flower
 * collectables, a timed flash overlay, a temporary speech bubble and a paged help screen.
 * HelpVisible holds the 1-based help page, where zero means hidden, and locks session input while
 * help is open. GuiShow reads that value to choose between the help screen and the HUD. Update
 * advances help pages from key presses and dismisses the bubble on any key.
 */
using UnityEngine;
using System.Collections;

public class GameGui : MonoBehaviour {
	public GameObject hud;
	public TextMesh textMoves;
	public TextMesh textLevel;
	public TextMesh textLevelShadow;
    public TextMesh textPressAnyKey;
	public TextMesh parShadow;
	public TextMesh textParMoves;
	public TextMesh textParMovesShadow;
	public Renderer renderFlowers;
	public Renderer renderFlash;
	public Collectable berry;
	public Collectable[] flowers;
	public GameObject reset;
	public GameObject menu;
	public Widget help;
	public TextMesh helpInstruction;
		
	public Texture2D[] helpPages;
	
	private SpeechBubble bubble;
	private bool collectShown;
	/// <summary>
	/// The flash is active exactly while its renderer is enabled; StartShowFlash enables the
	/// renderer and disables it again at the end.
	/// </summary>
	public bool flashing {
		get { return renderFlash.enabled; }
	}

	private int helpVisible = 0;
	private bool helpShowing = false;
	private float helpDelay;

    /// <summary>
    /// Shows or hides the press-any-key prompt by activating or deactivating its object tree.
    /// </summary>
    public bool PressAnyKey
    {
        get { return textPressAnyKey.gameObject.active; }
        set { textPressAnyKey.gameObject.SetActiveRecursively(value); }
    }

	void Awake() {
		collectShown = false;
		helpShowing = false;
		parShadow.renderer.material.color = Color.black;
		PressAnyKey = false;
	}

	/// <summary>
	/// Only the first four flowers are checked, so flowers must hold at least four entries.
	/// </summary>
	public bool InTransition {
		get {
			if (berry.InTransition) {
				return true;
			} else {
				for (int n = 0; n < 4; ++n) {
					if (flowers [n].InTransition) {
						return true;
					}
				}
				return false;
			}
		}
	}
	
	public int HelpVisible {
		get { return helpVisible; }
		// Setting the same value returns early, so input is not locked or unlocked twice. A value
		// above the page count becomes 0. For example, with 3 pages, going from 3 to 4 closes help
		// and unlocks input. Input is locked only on the change from hidden to visible and
		// unlocked only on the change back, so the calls stay paired.
		set {
			if (helpVisible == value)
				return;
	
			bool wasVisible = helpVisible > 0;

			// On a first run, the help widget is held back 0.2 seconds by StartHelpShow.
			helpDelay = GameState.Instance.FirstTimeRun ? 0.2f : 0f;

			helpVisible = value <= helpPages.Length ? value : 0;

			if (!wasVisible && helpVisible > 0) {
				GameSession.instance.InputLock();	
			} else if (wasVisible && helpVisible == 0) {
				GameSession.instance.InputUnlock();
			}
		}
	}

	/// <summary>
	/// Pass true to destroy the bubble at once, or false to shrink it over 0.25 seconds before
	/// DestroyBubble removes it. The bubble field is cleared straight away in both cases, so a new
	/// bubble can spawn while the old one is still shrinking.
	/// </summary>
	void FlowersBubbleRemove(bool instant) {
		if (bubble != null) {
			iTween.Stop (bubble.gameObject);
			if (!instant) {
				iTween.ScaleTo (bubble.gameObject, iTween.Hash (
					"scale", Vector3.zero,
					"easeType", iTween.EaseType.easeInQuad,
					"time", 0.25f,
					"oncompletetarget", gameObject,
					"oncompleteparams", bubble.gameObject,
					"oncomplete", "DestroyBubble"
				));
			} else {
				Destroy (bubble.gameObject);
			}
			bubble = null;
		}
	}

	/// <summary>
	/// Returns false without doing anything if a bubble already exists.
	/// </summary>
	bool FlowersBubbleSpawn() {
		if (bubble != null) return false;
		GameObject bubbleObject = ObjectRegistry.Spawn ("speechBubble", renderFlowers.transform.position);
		bubble = bubbleObject.GetComponent<SpeechBubble> ();
		bubble.Message = "You must collect all the flowers\nbefore going to granny's.";
		bubble.JustifyTail = 0;
		bubble.TopTail = false; 
		bubble.ShowTail = false;
		bubble.guiCamera = camera;
		
		// Every child is moved to the flowers renderer's layer so the bubble renders alongside the
		// flower icons.
		Transform[] children = bubbleObject.GetComponentsInChildren<Transform>();
		
		foreach(Transform t in children) {
			t.gameObject.layer = renderFlowers.gameObject.layer;
		}
		
		bubbleObject.layer = renderFlowers.gameObject.layer;
			
		bubbleObject.transform.parent = transform;
		bubbleObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo (bubbleObject, iTween.Hash(
			"scale", Vector3.one,
			"easeType", iTween.EaseType.easeOutElastic,
			"time", 0.5f
		));

		return true;
	}
	
	/// <summary>
	/// Called by iTween when the shrink finishes; the bubble object arrives through
	/// oncompleteparams.
	/// </summary>
	void DestroyBubble(GameObject destroyObject) {
		Destroy (destroyObject);
	}

	void ResetCamera() {
		Arena.Instance.ResetCamera ();
	}

	public void CollectBerry(Vector3 argPosition) {
        if (!berry.collected) {
            berry.CollectFrom (argPosition);
        }
	}
	/// <summary>
	/// Fills the first uncollected slot in array order. If every slot is already collected, it only
	/// prints a message.
	/// </summary>
	public void CollectFlower(Vector3 argPosition, int argVariant) {
		foreach(Collectable c in flowers) {
			if (!c.collected) {
				c.CollectVariantFrom(argPosition, argVariant);
				return;
			}
		}
		print("collecting too many flowers");
	}
	
	public void LostBerry() {
        if (!berry.collected) {
            berry.Lost();
        }
	}

	public void ResetGui() {
		// Stops any running flash or bubble coroutine before hiding their renderers.
		StopAllCoroutines ();
		renderFlowers.enabled = false;
		renderFlash.enabled = false;
		// Clearing this flag lets ShowCollectFlowers show its bubble again.
		collectShown = false;
	}
	
	public void SetMoves(int argMoves) {
		textMoves.text = argMoves.ToString();
	}

	public void SetPar(int argPar) {
		textParMovesShadow.text = textParMoves.text = argPar.ToString();
		textParMovesShadow.renderer.material.color = Color.black;
	}
	
	public void SetLevel(string argLevelName) {
		textLevelShadow.renderer.material.color = Color.black * 0.75f;
		textLevelShadow.text = textLevel.text = argLevelName;
	}

	public void SetBerries(bool argCollected) {
        if (argCollected) {
            berry.Collect ();
        } else {
            berry.Uncollect ();
        }
    }

	/// <summary>
	/// Marks the first argCount flowers as collected. For example, with 4 flowers and argCount 2,
	/// slots 0 and 1 are collected and slots 2 and 3 are uncollected.
	/// </summary>
	public void SetFlower(int argCount) {
		for (int n = 0; n < flowers.Length; ++n) {
			if (n < argCount) {
				flowers[n].Collect();
			} else {
				flowers[n].Uncollect();
			}
		}
	}
		
	public void ShowBerries(bool argShow) {
		berry.Show (argShow);
		berry.guiCamera = camera;
	}

	public void ShowCollectFlowers() {
		// The bubble and sound play only once until ResetGui clears collectShown.
		if (!collectShown) {
			StartCoroutine(StartShowCollectFlowers());
		}
		collectShown = true;
	}

	public void ShowFlower(int argCount) {
		for (int n = 0; n < flowers.Length; ++n) {
			flowers[n].Show (n < argCount);
			flowers[n].guiCamera = camera;
		}
	}
	
	public void ShowFlash() {
		StartCoroutine(StartShowFlash());
	}

	IEnumerator StartShowCollectFlowers() {
		// If a bubble is already up, no sound plays and no timed removal starts.
		if (FlowersBubbleSpawn()) {
			SoundRegistry.PlayOneShot("sfxGirlAtHouseNoFlowers", 1f);
			yield return new WaitForSeconds(1.5f);
			FlowersBubbleRemove (false);
		}
	}

	IEnumerator StartShowFlash() {
		Color col = Color.black;
		renderFlash.enabled = true;
		renderFlash.material.color = col;
		yield return new WaitForSeconds(0.04f);
		// Alpha drops by 0.14 per frame: 1, 0.86, 0.72 and so on, until the eighth step clamps it
		// to 0 and ends the loop.
		while (col.a > 0) {
			renderFlash.material.color = col;
			col.a = Mathf.Clamp01(col.a - 0.14f);
			yield return new WaitForEndOfFrame();
		}
		renderFlash.enabled = false;
	}

	public void HelpHide() {
		helpShowing = false;
		if (help.gameObject.active) {
			help.gameObject.SetActiveRecursively(false);
			SoundRegistry.PlayOneShot("sfxHelpScreenPopdown", 1f);
		}
	}
	
	public void HelpPageSet(int page) {
		// Page indices are 0-based; an index outside the array leaves the texture unchanged and
		// plays no sound.
		if (page >= 0 && page < helpPages.Length) {
			help.Texture = helpPages[page];
			SoundRegistry.PlayOneShot("sfxHelpScreenPopup", 1f);
		}
	}

	public IEnumerator StartHelpShow() {
		helpShowing = true;
		// The widget and its instruction stay hidden for helpDelay seconds after activation, then
		// appear together.
		if (!help.gameObject.active)
		{
			help.gameObject.SetActiveRecursively(true);
			help.enabled = false;
			helpInstruction.renderer.enabled = false;
			yield return new WaitForSeconds(helpDelay);
			helpInstruction.renderer.enabled = true;
			help.enabled = true;
		}
	}

	public void GuiShow() {
		// Only page 1 starts the help coroutine; later pages just swap the texture.
		if (HelpVisible > 0) {
			if (HelpVisible == 1) {
				StartCoroutine(StartHelpShow());
			}
			// HelpVisible is 1-based, so subtracting 1 gives the array index.
			HelpPageSet(HelpVisible - 1);
			hud.SetActiveRecursively(false);
			FlowersBubbleRemove(true);
		} else {
			HelpHide(); 
			hud.SetActiveRecursively(true);
			ShowBerries(Arena.Instance.BerriesLevelCount > 0);
			ShowFlower(Arena.Instance.Flowers);
		    FlowersBubbleRemove(true);
		}
	}

	public void GuiHide() {
		hud.SetActiveRecursively(false);
		help.gameObject.SetActiveRecursively(false);
		FlowersBubbleRemove(true);
	}

	void ResetGame() {
		Arena.Instance.gameObject.SendMessage("ResetLevel");
	}
	
	void Update() {
		if (Input.anyKeyDown) {
			FlowersBubbleRemove(false);
		}
		
		if (GameState.GameInSession) {
			// F1 is caught on key release, and other keys on key press with F1 excluded. Pressing
			// F1 therefore advances the page only once. Advancing past the last page wraps
			// HelpVisible to 0, and GuiShow then returns to the HUD.
			if (Input.GetKeyUp(KeyCode.F1) || (helpShowing && HelpVisible > 0 &&
            Input.anyKeyDown && !Input.GetKeyDown(KeyCode.F1))) {
				HelpVisible = HelpVisible + 1;
				GuiShow();
			}
		}
	}
	
	void UndoMove() {
		Arena.Instance.UndoLastMove();
	}
}
