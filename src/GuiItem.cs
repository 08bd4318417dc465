/*
 * A mesh button that tests the mouse against its own collider each frame, tracks hover and press,
 * and on a release over the item (or a press of its shortcut button) posts a message to a
 * receiver, plays a click sound and can fire a game-state event. All instances share three pieces
 * of static state: a lock counter that suspends mouse and shortcut handling, the single current
 * highlight, and a list of shown items. Highlight swaps colours and pairs GameState input unlocks
 * and locks as the highlight moves between items. OnEnable and OnDisable route to Show and Hide,
 * which filter items by context and platform. Hovering an item with a tooltip grows a speech
 * bubble, and leaving it shrinks and destroys the bubble.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GUI/GUI Item")]
public class GuiItem : MonoBehaviour
{
	/// <summary>
	/// Counter rather than flag, so nested LockGUI calls each need their own UnlockGUI before
	/// IsGUILocked turns false.
	/// </summary>
	private static int _lockedGUI = 0;
	/// <summary>
	/// Only one item can be highlighted at a time across every GuiItem.
	/// </summary>
	private static GuiItem _currentHighlight = null;
	/// <summary>
	/// Items are added in Show and removed in Hide.
	/// </summary>
	private static List<GuiItem> _allItems = new List<GuiItem>();

	// The context of the button. Allows us to hide/show buttons under certain
	// circumstances in the game. Mainly used for buttons in the pause menu.
	public Context context;
	public PlatformVisibility platformVisibility;

	// If true, when the cursor leaves the button and CurrentHighlight is the
	// current button, set the CurrentHighlight to null
	public bool dropHighlight = false;
	
	// Call these function by name on the specified receiver when the button
	// is clicked on (or when shortcutButton is pressed).
	public GameObject receiver;
	public bbMessageDelivery receiverDelivery = bbMessageDelivery.SendMessage;
	
	// If this field is blank, it will try to use 'gameObject' as the receiver
	// if none is specified.
	
	public GameObject baseObject;
	public string receiverMessage;
	public bool messageArg = false;
	public string messageArgValue;
	public string shortcutButton;

	public bool startHighlighted = false;
	public string stateTransition;

	// When pressing up, down, left right, highlight the specified
	// GUI item. If the item is not active, go to the next specified item.
	public GuiItem itemDown;
	public GuiItem itemLeft;
	public GuiItem itemRight;
	public GuiItem itemUp;
	public Renderer guiRenderer;
	public Camera gameCamera;
	public string toolTip;
	public float toolTipOffset;
	public bool toolTipTop;
	
	private bool over = false;
	private bool down = false;
	private SpeechBubble bubble;
	
	public Color colDefault = Color.white;
	public Color colHighlight = Color.gray;

	public float clickOffsetMultiplier = 1f;
	
	// ------------------------------------------------------------
	// Public Properties
	// ------------------------------------------------------------
	public static bool IsGUILocked {
		get {
			return _lockedGUI > 0;
		}
	}
	
	public static void LockGUI()
	{
		_lockedGUI += 1;
	}
	
	public static void UnlockGUI()
	{
		// Extra unlocks are ignored, so the counter never drops below zero.
		if (_lockedGUI > 0) {
			_lockedGUI -= 1;
		}
	}
	
	// The currently highlighted item.
	public static GuiItem CurrentHighlight {
		get {
			return _currentHighlight;
		}
	}
	
	public static void Highlight (GuiItem argItem)
	{
		// Re-highlighting the same item returns early, so GameState.LockInput is not taken a
		// second time.
		if (_currentHighlight == argItem) {
			return;
		}
		
		// The outgoing item releases its input lock before the incoming one takes a new lock.
		// Passing null clears the highlight and leaves no lock held by an item.
		if (_currentHighlight != null) {
			GameState.UnlockInput();
			_currentHighlight.OnHighlightLoss();
		}
				
		_currentHighlight = argItem;
		
		if (_currentHighlight != null) {
			GameState.LockInput();
			_currentHighlight.OnHighlightGain();
		}
	}
	
	/// <summary>
	/// Follows the itemDown chain from argItem, skipping inactive items, until it highlights an
	/// active one. Returns false if the chain reaches null.
	/// </summary>
	public static bool HighlightDown (GuiItem argItem)
	{
		if (argItem == null) {
			return false;
		}
		
		if (argItem.gameObject.active) {
			Highlight(argItem);
			return true;
		}
		
		return HighlightDown(argItem.itemDown);
	}
	
	public static bool HighlightLeft (GuiItem argItem)
	{
		if (argItem == null) {
			return false;
		}
		
		if (argItem.gameObject.active) {
			Highlight(argItem);
			return true;
		}
		
		return HighlightLeft(argItem.itemLeft);
	}
	
	public static bool HighlightRight (GuiItem argItem)
	{
		if (argItem == null) {
			return false;
		}
		
		if (argItem.gameObject.active) {
			Highlight(argItem);
			return true;
		}
		
		return HighlightRight(argItem.itemRight);
	}
	
	public static bool HighlightUp (GuiItem argItem)
	{
		if (argItem == null) {
			return false;
		}
		
		if (argItem.gameObject.active) {
			Highlight(argItem);
			return true;
		}
		
		return HighlightUp(argItem.itemUp);
	}
	
	// ------------------------------------------------------------
	// Public Methods
	// ------------------------------------------------------------
	public void Action ()
	{
		// A message is posted only when a name is set and the delivery mode is not None. A null
		// receiver falls back to this item's own gameObject.
		if (receiverMessage.Length > 0 &&
			receiverDelivery != bbMessageDelivery.None) {
			if (messageArg) {
				bbGameObjectUtility.PostMessage(receiver == null ? gameObject : receiver, receiverDelivery, receiverMessage, messageArgValue);
			} else {
				bbGameObjectUtility.PostMessage(receiver == null ? gameObject : receiver, receiverDelivery, receiverMessage);
			}
		}
		
		// The click sound plays even when no message or transition is configured.
		SoundRegistry.PlayOneShot("sfxButtonDown", 1.0f);
		
		if (stateTransition.Length > 0) {
			GameState.Event(stateTransition);
		}
	}
	
	public void Hide ()
	{
		if (gameObject != null) {
			gameObject.SetActiveRecursively(false);
		}
		
		// If this item held the highlight, clearing it also releases the input lock that Highlight
		// took.
		_allItems.Remove(this);
		
		if (_currentHighlight == this) {
			Highlight (null);
		}
	}
	
	public void Show ()
	{
		gameObject.SetActiveRecursively(true);

		// The object is activated first and only then filtered. A failed context or platform check
		// calls Hide, which deactivates it again.
		if (!CheckContext() || !CheckVisiblity()) {
			Hide();
			return;
		}
		
		_allItems.Add(this);
		
		// dropHighlight overrides startHighlighted. An item that is not highlighted is reset to
		// its default colour.
		if (startHighlighted && !dropHighlight) {
			GuiItem.Highlight(this);
		} else if (guiRenderer != null) {
			guiRenderer.material.color = colDefault;
		}
	}
	
	void Awake ()
	{
		down = false;
				
		// Falls back to a MeshRenderer on the same object. The baseObject fallback is the object
		// that the press animation in Update moves.
		if (guiRenderer == null) {
			guiRenderer = gameObject.GetComponent<MeshRenderer>();
		}

		if (baseObject == null) {
			baseObject = gameObject;
		}
	}
	
	void Start ()
	{
		if (gameCamera == null) {
			gameCamera = Camera.mainCamera;
		}
	}
	
	void BubbleRemove ()
	{
		if (bubble != null) {
			iTween.Stop(bubble.gameObject);
			// Any running tween is stopped first. The bubble then shrinks over 0.25 s and is
			// handed to DestroyBubble through the oncomplete callback.
			iTween.ScaleTo(bubble.gameObject, iTween.Hash("scale", Vector3.zero, "easeType", iTween.EaseType.easeInQuad, "time", 0.25f, "oncompletetarget", gameObject, "oncompleteparams", bubble.gameObject, "oncomplete", "DestroyBubble"));
		}
	}
	
	void BubbleSpawn ()
	{
		// The bubble copies this item's layer onto every child, so it renders on the same layer,
		// and it is parented here. It starts at zero scale and grows after a 0.2 s delay.
		GameObject objectBubble = ObjectRegistry.Spawn ("speechBubble", transform.position);
		
		bubble = objectBubble.GetComponent<SpeechBubble>();
		bubble.Bubble.border = Vector2.one * 0.2f;
		bubble.Text.fontSize = 30;
		bubble.Message = toolTip;
		bubble.JustifyTail = toolTipOffset;
		bubble.TopTail = toolTipTop;
		bubble.ShowTail = false;
		bubble.guiCamera = gameCamera;
		
		
		Transform[] children = objectBubble.GetComponentsInChildren<Transform>();
		
		foreach (Transform child in children) {
			child.gameObject.layer = gameObject.layer;
		}
		
		objectBubble.layer = gameObject.layer;
		objectBubble.transform.parent = transform;
		objectBubble.transform.localScale = Vector3.zero;
		
		iTween.ScaleTo(objectBubble, iTween.Hash(
			"scale", Vector3.one,
			"delay", 0.2f,
			"easeType", iTween.EaseType.easeOutElastic,
			"time", 0.5f
		));
	}

	/// <summary>
	/// Any context value without a case returns false, which makes Show hide the item.
	/// </summary>
	bool CheckContext ()
	{
		switch (context) {
		case Context.Always:
			return true;
		case Context.GameInSession:
			return GameState.GameInSession;
		case Context.NoGameInSession:
			return !GameState.GameInSession;
		default:
			return false;
		}
	}
	
	bool CheckVisiblity ()
	{
		switch (platformVisibility) {
		case PlatformVisibility.Always:
			return true;
		case PlatformVisibility.WebPlayer:
			return GameState.isWebPlayer;
		case PlatformVisibility.Standalone:
			return !GameState.isWebPlayer;
		default:
			return false;
		}
	}
	
	void DestroyBubble (GameObject destroyObject)
	{
		Destroy(destroyObject);
	}
	
	void OnEnable ()
	{
		if (gameObject != null) {
			Show();
		}
	}
	
	void OnDisable ()
	{
		if (gameObject != null) {
			Hide();
		}
	}
	
	void OnHighlightGain ()
	{
		if (guiRenderer != null) {
			guiRenderer.material.color = colHighlight;
		}
	}
	
	void OnHighlightLoss ()
	{
		if (guiRenderer != null) {
			guiRenderer.material.color = colDefault;
		}
	}
	
	void MouseDown ()
	{
		if (IsGUILocked) {
			return;
		}
		
   		Action();
	}
   
   	void MouseEnter ()
   	{
		if (IsGUILocked) {
			return;
		}
	   
   		// The highlight is taken only while the object is active and the component is enabled. The
   		// tooltip and sound happen regardless.
   		if (gameObject.active && enabled) {
   			GuiItem.Highlight(this);
   		}
   		
   		if (toolTip != string.Empty) {
   			BubbleSpawn ();
   		}
   		
   		SoundRegistry.PlayOneShot("sfxButtonOver", 1.0f);
   	}
   
   	void MouseExit ()
   	{
		if (IsGUILocked) {
			return;
		}
		
   		// The highlight is released on exit only for dropHighlight items. Other items keep it
   		// until another item is highlighted.
   		if (dropHighlight && _currentHighlight == this) {
   			Highlight (null);
   		}
   		
   		BubbleRemove();
   	}
   	
   	void Update ()
   	{
		if (IsGUILocked) {
			return;
		}
		
   		RaycastHit hit;
      
   		// The over flag turns a continuous raycast into edge events. MouseEnter fires once on
   		// false to true, and MouseExit fires once on true to false.
   		if (collider.Raycast(gameCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity)) {
   			if (!over) {
   				MouseEnter ();
   			}
   		
   			over = true;
		} else {
			if (over) {
       			MouseExit ();
    		}
    		
			over = false;
		}
		
		// down stops repeated press tweens. The local offset is scaled by clickOffsetMultiplier;
		// for example, 2 gives (0, -0.05, 0.25).
		if (over && Input.GetMouseButtonDown(0) && !down) {
			down = true;
			iTween.MoveTo(baseObject, iTween.Hash(
				"position", Vector3.forward * 0.125f * clickOffsetMultiplier + Vector3.down * 0.025f * clickOffsetMultiplier,
				"time", 0.025f,
				"islocal", true
			));
		}
		
		// A release anywhere ends the press and returns baseObject to its local origin. Action
		// runs only if the mouse is still over the item.
		if (Input.GetMouseButtonUp(0)) {
			if (over && down) {
				MouseDown ();
			}
			
			if (down) {
				 down = false;
				 if (baseObject != null) {
						iTween.MoveTo(baseObject, iTween.Hash(
							"position", Vector3.zero,
							"time", 0.025f,
							"islocal", true
						));
				}
			}
		}
		
		// The shortcut fires without hovering, but the GUI lock check at the top of Update still
		// applies.
		if (shortcutButton.Length > 0 && Input.GetButtonDown(shortcutButton)) {
			Action();
		}
	}
	
	// ------------------------------------------------------------
	// Types
	// ------------------------------------------------------------
	public enum Context {
		Always,
		GameInSession,
		NoGameInSession
	}
	
	public enum PlatformVisibility {
		Always,
		WebPlayer,
		Standalone
	}
}
