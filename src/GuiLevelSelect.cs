/*
 * Builds a grid of level buttons by cloning a template button, then pages through the arena's
 * level list with up and down arrows and a row of page indicators. Each frame it raycasts the
 * mouse against the visible buttons and the arrow colliders. Hovering a level shows two reusable
 * speech bubbles (the level name, and best moves with either the par or the star requirement) plus
 * berry icons read from PlayerPrefs. Clicking a level whose star requirement is met makes it the
 * current level and starts it. position holds the absolute index of the first visible level.
 * SetScroll clamps it and updates the page indicators, and Refresh restyles the visible buttons
 * from saved progress.
 */
using UnityEngine;

[AddComponentMenu("GUI/Level Select")]
public class GuiLevelSelect : MonoBehaviour
{
	public float offsetX = 3.5f;
	public float offsetY = 3.5f;
	public LevelButton label;
	public Transform upButton;
	public Transform downButton;
	public int labelCountX;
	public int labelCountY;
	public Color colDefault = Color.white;
	public Color colHighlight = Color.grey;
	public Transform nameLocation;
	public Transform parLocation;
	public GameObject berry;
	public GameObject berryShadow;
	public GameObject pageIndicator;
	
	/// <summary>
	/// Countdown for hold-to-scroll: the first repeat waits 0.3 s, and later repeats come every 0.1
	/// s. Up and down share this one timer.
	/// </summary>
	private float scrollPhase;
	private int count;
	private LevelButton[] labels;
	private bool overUp = false;
	/// <summary>
	/// Absolute level index under the mouse (position plus slot), or -1 when the mouse is over no
	/// button.
	/// </summary>
	private int overItem = -1;
	private bool overDown = false;
	private int position = 0;
	private int pages = 0;
	/// <summary>
	/// -1 means no page indicator has been highlighted yet, so SetScroll skips dimming a previous
	/// one.
	/// </summary>
	private int page = -1;
	private int scrollMax = 0;
	private int viewable;
	private SpeechBubble bubbleName;
	private SpeechBubble bubblePar;
	private GameObject [] pageIndicators;
	
	LevelData [] levels {
		get {
			return Arena.Instance.levels;
		}
	}

	void BubbleNameRemove ()
	{
		if (bubbleName != null) {
			iTween.Stop(bubbleName.gameObject);
			iTween.ScaleTo(bubbleName.gameObject, iTween.Hash("scale", Vector3.zero, "easeType", iTween.EaseType.easeInQuad, "time", 0.025f, "oncompletetarget", gameObject, "oncompleteparams", bubbleName.gameObject, "oncomplete", "DestroyBubble"));
		}
	}
	
	void BubbleNameSpawn ()
	{
		// The existing bubble is reused if there is one. Its scale is saved, set to one during
		// setup, and then restored, so the elastic tween continues from wherever the bubble was.
		if (overItem < 0) {
			return;
		}
		
		GameObject objectBubble;
		
		if (bubbleName == null) {

			objectBubble = ObjectRegistry.Spawn ("speechBubble", nameLocation.position);
			objectBubble.transform.localScale = Vector3.zero;
			bubbleName = objectBubble.GetComponent<SpeechBubble>();
		} else {
			
			objectBubble = bubbleName.gameObject;
		}
			

		Vector3 localScale = objectBubble.transform.localScale;			
		objectBubble.SetActiveRecursively(true);
		objectBubble.transform.localScale = Vector3.one;
		
		bubbleName.Bubble.border = Vector2.one * 0.1f;
		bubbleName.Text.fontSize = 20;
		bubbleName.Message = Arena.Instance.levels[overItem].levelName;
		bubbleName.JustifyTail = 1.0f;
		bubbleName.TopTail = false;
		bubbleName.ShowTail = false;
		bubbleName.TailFactor = 0.0f;
		bubbleName.guiCamera = Camera.main;
				
		Transform[] children = objectBubble.GetComponentsInChildren<Transform>();
		
		foreach (Transform child in children) {
			child.gameObject.layer = gameObject.layer;
		}
		
		objectBubble.layer = gameObject.layer;
		objectBubble.transform.parent = transform;
		objectBubble.transform.localScale = localScale;
		
		iTween.ScaleTo(objectBubble, iTween.Hash(
			"scale", Vector3.one,
			"easeType", iTween.EaseType.easeOutElastic,
			"time", 0.5f
		));
	}
	
	void BubbleParRemove ()
	{
		if (bubblePar != null) {
			iTween.Stop(bubblePar.gameObject);
			iTween.ScaleTo(bubblePar.gameObject, iTween.Hash("scale", Vector3.zero, "easeType", iTween.EaseType.easeInQuad, "time", 0.025f, "oncompletetarget", gameObject, "oncompleteparams", bubblePar.gameObject, "oncomplete", "DestroyBubble"));
		}
		iTween.ScaleTo(berryShadow, Vector3.zero, 0.5f);
		iTween.ScaleTo(berry, Vector3.zero, 0.5f);
	}
	
	void BubbleParSpawn (LevelButton button)
	{
		if (overItem < 0) {
			return;
		}
		
		GameObject objectBubble;
		
		if (bubblePar == null) {

			objectBubble = ObjectRegistry.Spawn ("speechBubble", parLocation.position);
			objectBubble.transform.localScale = Vector3.zero;
			bubblePar = objectBubble.GetComponent<SpeechBubble>();
			
			// The berry icons are zeroed only on the first spawn, and the tweens at the end of
			// this method grow them.
			berry.transform.localScale = berryShadow.transform.localScale = Vector3.zero;
		} else {
			
			objectBubble = bubblePar.gameObject;
		}
		
		Vector3 localScale = objectBubble.transform.localScale;			
		objectBubble.SetActiveRecursively(true);
		objectBubble.transform.localScale = Vector3.one;
		
		
		bubblePar.Bubble.border = Vector2.one * 0.1f;
		bubblePar.Text.fontSize = 20;
		string message = string.Empty;
		// Best moves are read from a key like "level[3].moves" when overItem is 3, with -1 meaning
		// no recorded result. A recorded result also halves the border factor.
		int best = PlayerPrefs.GetInt(string.Format("level[{0}].moves", overItem), -1);
		
		if (best >= 0) {
			message = string.Format("Best: {0}\n", best);
			bubblePar.BorderFactor = 0.5f;
		} else {
			bubblePar.BorderFactor = 1.0f;
		}

		// Locked levels show their star requirement and unlocked ones show par, so the text reads,
		// for example, "Best: 12\nPar: 10".
		if (button.IsLocked) {
			message += "Stars: " + Arena.Instance.levels[overItem].requiredStars;
		} else {
			message += "Par: " + Arena.Instance.levels[overItem].par.ToString();
		}
		
		bubblePar.Message = message;
		bubblePar.JustifyTail = -1.0f;
		bubblePar.TopTail = false;
		bubblePar.ShowTail = false;
		bubblePar.TailFactor = 0.0f;
		bubblePar.guiCamera = Camera.main;
				
		Transform[] children = objectBubble.GetComponentsInChildren<Transform>();
		
		foreach (Transform child in children) {
			child.gameObject.layer = gameObject.layer;
		}
		
		objectBubble.layer = gameObject.layer;
		objectBubble.transform.parent = transform;
		objectBubble.transform.localScale = localScale;
		
			
		
		iTween.ScaleTo(objectBubble, iTween.Hash(
			"scale", Vector3.one,
			"easeType", iTween.EaseType.easeOutElastic,
			"time", 0.5f
		));
		
		// The shadow appears for any level with berries. The berry itself appears only if the
		// saved berry flag is above zero.
		if (Arena.Instance.levels[overItem].berries > 0) {
			iTween.ScaleTo(berryShadow, iTween.Hash ("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
			if (PlayerPrefs.GetInt(string.Format ("level[{0}].berry", overItem), 0) > 0) {
				iTween.ScaleTo(berry, iTween.Hash ("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
			} else {
				iTween.ScaleTo(berry, Vector3.zero, 0.5f);	
			}
		} else {
			iTween.ScaleTo(berryShadow, Vector3.zero, 0.5f);
			iTween.ScaleTo(berry, Vector3.zero, 0.5f);
		}
	}
		
	/// <summary>
	/// The bubble is only hidden and zeroed, not destroyed, because bubbleName and bubblePar keep
	/// their references and the spawn methods reactivate it.
	/// </summary>
	void DestroyBubble (GameObject destroyObject)
	{
		destroyObject.transform.localScale = Vector3.zero;
		destroyObject.SetActiveRecursively(false);
	}
	
	void OnDisable () {
		gameObject.SetActiveRecursively(false);
	}
	
	void OnEnable () {
		gameObject.SetActiveRecursively(true);
		
		Refresh();
		
		// Clears input state, so buttons held when the screen opens do not register in
		// UpdateButtons.
		Input.ResetInputAxes();
	}
	
	/// <summary>
	/// Draws the same grid that Start lays out, so the editor shows where the cloned buttons will
	/// go.
	/// </summary>
	void OnDrawGizmos () {
		
		if (label == null) {
			return;
		}
		
		Vector3 size = ((BoxCollider)label.collider).size;
		for (int y = 0; y < labelCountY; y++) {
			for (int x = 0; x < labelCountX; x++) {
				Gizmos.DrawWireCube(label.transform.position - Vector3.up * y * offsetY + Vector3.right * x * offsetX, size);
			}
		}
	}
	
	void ProfileClear ()
	{
		// The confirmation is given this object and the two method names to call back. The
		// component stays disabled until either callback re-enables it.
		GameSession.instance.Confirmation (
			"Are you sure you want to\nclear your profile?\n( This cannot be undone! )",
			gameObject, "ProfileClearConfirm", "ProfileClearCancel"
		);
		enabled = false;
	}
	
	void ProfileClearCancel ()
	{
		gameObject.active = true;
		enabled = true;
	}
	
	void ProfileClearConfirm ()
	{
		GameSession.instance.ProfileClear ();
		gameObject.active = true;
		enabled = true;
		// Progress has been wiped, so the view returns to the first page before restyling.
		SetScroll (0);
		Refresh ();
	}

	void UnlockAll ()
	{
		// Writes progress straight to PlayerPrefs and saves it before Refresh reads it back.
		PlayerPrefs.SetInt ("unlockedLevel", Arena.Instance.levels.Length);
		PlayerPrefs.SetInt ("firstTimeRun", 0);
		PlayerPrefs.SetInt (string.Format ("level[{0}].stars", 0), 180);
		PlayerPrefs.Save ();
		Refresh ();
	}
	
	void Refresh ()
	{
		// The up arrow is shown only when position is above 0, and the down arrow only when it is
		// below scrollMax.
		upButton.transform.parent.gameObject.SetActiveRecursively(position > 0);
		downButton.transform.parent.gameObject.SetActiveRecursively(position < scrollMax);
		
		int i;
		
		for (int t = 0; t < viewable; t++) {
			i = position + t;
			if (i == Arena.Instance.CurrentLevel) {
				labels[t].Current();
			} else {
				labels[t].Default();
			}
			labels[t].SetStars(PlayerPrefs.GetInt(string.Format("level[{0}].stars", i), 0));
			labels[t].SetLevelNumber(i + 1);
			
			// A level unlocks when the total stars meet its requirement. In demo mode it must also
			// be below Arena.demoLevels.
			if (Arena.TotalStars >= Arena.Instance.levels[position + t].requiredStars &&
			    (position + t < Arena.demoLevels || !GameSession.Demo) ) {
				labels[t].Unlocked();
			} else {
				labels[t].Locked();
			}
		}
	}
	
	void ScrollDown() {
		// Scrolls by one full page; SetScroll clamps the result.
		SetScroll (position + labelCountX * labelCountY);
	}
	
	void ScrollUp ()
	{
		SetScroll (position - labelCountX * labelCountY);
	}
	
	void SetScroll (int scrollPosition)
	{
		// With 30 levels and 12 viewable, position is clamped to 0..18. ScrollDown from 12 asks
		// for 24, which clamps to 18.
		position = Mathf.Clamp (scrollPosition, 0, count - viewable);
		
		// The page comes from the unclamped request: 24 / 12 gives 2, which is clamped below to
		// pages - 1. Refresh runs only when this differs from the current page.
		int newPage = scrollPosition / viewable;
		
		if (newPage == page) {
			return;
		}
		
		if (page >= 0) {
			iTween.ColorTo(pageIndicators[page], Color.grey, 0.15f);
			iTween.ScaleTo(pageIndicators[page], Vector3.one * 0.5f, 0.5f);
		}
		
		page = Mathf.Clamp (newPage, 0, pages-1);
		iTween.ColorTo(pageIndicators[page], Color.white, 0.15f);
		iTween.ScaleTo(pageIndicators[page], Vector3.one, 0.5f);
		
		Refresh ();
	}
	
	void Start () {
		labels = new LevelButton[labelCountX * labelCountY];
		
		int i = 0;
		
		page = -1;
		
		for (int y = 0; y < labelCountY; y++) {
			for (int x = 0; x < labelCountX; x++) {
				// Each clone is offset y * offsetY down and x * offsetX right of the template,
				// filled row by row. The template is destroyed afterwards.
				labels[i] = Instantiate(label, label.transform.position - Vector3.up * y * offsetY + Vector3.right * x * offsetX, label.transform.rotation) as LevelButton;
				labels[i].transform.parent = label.transform.parent;
				labels[i].Exit (); // make sure we don't start off 'over'
				i++;
			}
		}
		label.gameObject.SetActiveRecursively(false);
		Destroy (label.gameObject);
		
		count = levels.Length;
		viewable = labels.Length;
		// Integer division: 30 levels over 12 slots gives 2 pages.
		pages = count / viewable;
		
		pageIndicators = new GameObject[pages];
		
		for (i = 0; i < pages; i++) {
			pageIndicators[i] = (GameObject)Instantiate(pageIndicator);
			pageIndicators[i].transform.parent = pageIndicator.transform.parent;
			// The indicators are spaced 0.5 apart and centred on the template; with 3 pages they
			// sit at -0.5, 0 and 0.5.
			pageIndicators[i].transform.localPosition = Vector3.right * 0.5f * (i - (pages-1)/2.0f);
			pageIndicators[i].transform.localScale = Vector3.one * 0.5f;
			pageIndicators[i].renderer.material.color = Color.grey;
		}
		pageIndicator.renderer.enabled = false;
		
		scrollMax = count - viewable;
		
		Arena.Instance.CurrentLevel = PlayerPrefs.GetInt ("lastLevel", 0);
		
		// Rounds the last played level down to its page start; lastLevel 14 with 12 viewable gives
		// 12, capped at scrollMax.
		int currentPosition = Mathf.Clamp (Arena.Instance.CurrentLevel / viewable * viewable, 0, scrollMax);
		
		SetScroll(currentPosition);
	}
	
	void Update () {
		UpdateButtons ();
	}
	
	void UpdateButtons ()
	{
		RaycastHit hit;
		
		// Comparing against last frame's item lets Enter and the bubbles fire only on a change,
		// and Exit only for the slot that was previously hovered.
		int oldLevel = overItem;
		overItem = -1;
		
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		for (int t = 0; t < viewable; t++) {

			if (labels[t].collider.Raycast(ray,out hit, Mathf.Infinity)) {
				
				overItem = position + t;
				
				if (overItem != oldLevel) { // first entry
					labels[t].Enter ();
					BubbleNameSpawn();
					BubbleParSpawn(labels[t]);
				}
				
			} else if (oldLevel == position + t){
				labels[t].Exit ();
			}
		}
		

		// The bubbles are removed only on the frame the mouse leaves every button, not on each
		// frame with no hover.
		if (overItem < 0 && oldLevel != overItem) {
			BubbleNameRemove();
			BubbleParRemove();
		}
		
		// The up and down buttons.
		overUp = upButton.transform.parent.collider.enabled && (upButton.transform.parent.collider.Raycast(ray, out hit, Mathf.Infinity));
		overDown = downButton.transform.parent.collider.enabled && (downButton.transform.parent.collider.Raycast(ray, out hit, Mathf.Infinity));
			
		upButton.renderer.material.color = overUp ? colHighlight : colDefault;
		downButton.renderer.material.color = overDown ? colHighlight : colDefault;
		
		if (Input.GetMouseButtonUp(0))
		{
			// Check our level selection for clicks.
			if (overItem >= 0  && Arena.TotalStars >= Arena.Instance.levels[overItem].requiredStars) {
				Arena.Instance.CurrentLevel = overItem;
				
				if (Arena.Instance.CurrentLevel == overItem) {
					Arena.Instance.StopCoroutine("NextLevel");
					// GAME START fires only when LevelStartFirstTime returns false.
					if (!GameSession.instance.LevelStartFirstTime ()) {
						GameState.Event("GAME START");
					}
				}
			}
			
			// If we were clicking scroll items, stop the action
			if (overUp || overDown) {
				// Releasing over an arrow resets the repeat timer, so the next hold starts fresh.
				scrollPhase = 0.0f;
			}
			
			// Made sure our buttons are back to normal.
			iTween.Stop(upButton.gameObject);
			iTween.MoveTo(upButton.gameObject, iTween.Hash(
				"position", Vector3.zero,
				"time", 0.015f,
				"islocal", true
			));
			
			iTween.Stop(downButton.gameObject);
			iTween.MoveTo(downButton.gameObject, iTween.Hash(
				"position", Vector3.zero,
				"time", 0.015f,
				"islocal", true
			));
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			if (overUp)
			{
				// Scroll up!
				ScrollUp ();
				// The first press scrolls at once, and then the hold must last 0.3 s before
				// repeats begin in the block below.
				scrollPhase = 0.3f;
				iTween.MoveTo(upButton.gameObject, iTween.Hash(
					"position", Vector3.forward * 0.25f,
					"time", 0.015f,
					"islocal", true
				));
				SoundRegistry.PlayOneShot("sfxHelpScreenPopup", 1.0f);
			}
			if (overDown)
			{
				// Scroll down!
				ScrollDown ();
				scrollPhase = 0.3f;
				iTween.MoveTo(downButton.gameObject, iTween.Hash(
					"position", Vector3.forward * 0.25f,
					"time", 0.015f,
					"islocal", true
				));
				SoundRegistry.PlayOneShot("sfxHelpScreenPopup", 1.0f);
			}
		}
		
		if (Input.GetMouseButton(0)) {
			if (overUp)
			{
				// Holding over an arrow counts the timer down, and each expiry scrolls one page
				// and re-arms it at 0.1 s.
				scrollPhase -= Time.deltaTime;
				if (scrollPhase <= 0.0f) {
					ScrollUp ();
					scrollPhase = 0.1f;
				}
			}
			if (overDown)
			{
				scrollPhase -= Time.deltaTime;
				if (scrollPhase <= 0.0f) {
					ScrollDown ();
					scrollPhase = 0.1f;
				}
			}
		}
	}
}
