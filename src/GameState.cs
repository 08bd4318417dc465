/*
 * Keeps global game state in statics: session flags, an input lock counter and a singleton. The
 * first instance to awake becomes that singleton and caches its PlayMaker FSM, which Event uses to
 * forward events. Start compares the version string with one downloaded from updateCheckUrl to
 * decide whether the update text shows. Each frame, Update moves the GuiItem highlight from the
 * axes with a repeat delay, or triggers the highlighted item when Enter is pressed.
 */
using UnityEngine;
using System.Collections;

public class GameState : MonoBehaviour
{
	public const float inputRecover = 0.25f;
	public const float inputTolerance = 0.0001f;

	private static bool _gameActive = false;
	private static bool _gameInSession = false;
	public static bool GameInSession { get { return _gameInSession; } set { _gameInSession = value; } }
	public static bool GameActive { get { return _gameActive; } set { _gameActive = value; } }

	public SoundRegistry soundRegistry;

	public TextMesh updateText;
	public TextMesh version;
	public TextMesh versionShadow;
	public string versionString = string.Empty;
	
	public string updateCheckUrl = string.Empty;
	
	public bool FirstTimeRun;
	
	// toplevel singleton
	private static GameState _instance;
	public static GameState Instance { get { return _instance; } }

	// input
	private static float _inputDelay;
	/// <summary>
	/// Counter rather than flag: each LockInput must be matched by an UnlockInput before
	/// InputLocked becomes false.
	/// </summary>
	private static int _inputLock;

	public static bool InputLocked { get { return _inputLock > 0; } }

	public static bool isWebPlayer { get { return Application.isWebPlayer; } }
	
	private static PlayMakerFSM _behaviour = null;

	void Awake() {
		// Only the first instance becomes the singleton, but every instance still sets its own
		// version text and music volume.
		if (_instance == null) {
			_instance = this;
			_behaviour = GetComponent<PlayMakerFSM> ();
		}
		
		versionShadow.text = version.text = versionString;
		versionShadow.renderer.material.color = Color.black;

		if (MusicManager.Instance != null) {
			MusicManager.Instance.volume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
		}
		updateText.renderer.enabled = false;
	}

	IEnumerator Start() {
		// An empty URL skips the check and leaves the update text hidden.
		if (updateCheckUrl == string.Empty) {
			yield break;
		}
		var www = new WWW (updateCheckUrl);
		yield return www;
		
		updateText.renderer.enabled = UpdateAvailable (www.text);
	}
	
	/// <summary>
	/// Compares dot-separated numbers left to right, up to the shorter length. For example, local
	/// "1.2.3" against remote "1.3" returns true at the second part, because 2 &lt; 3. Local "1.2"
	/// against "1.2.1" returns false, because the extra part is never compared. A part that fails
	/// to parse on either side returns true.
	/// </summary>
	bool UpdateAvailable(string updateString) {
		if (updateString.Length < 1 || versionString.Length < 1) {
			return false;
		} else {
			var vlocal = versionString.Split (new char[] {'.'});
			var vremote = updateString.Split (new char[] {'.'});
			
			int n;
			var max = Mathf.Min(vlocal.Length, vremote.Length);
			
			int vloc = 0;
			int vrem = 0;
			
			for (n = 0; n < max; ++n) {
				if (!int.TryParse(vlocal[n], out vloc)
				 || !int.TryParse(vremote[n], out vrem)
				 || vloc < vrem) {
					return true;
				}
				if (vloc > vrem) {
					return false;
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// Events are dropped when no FSM was found.
	/// </summary>
	public static void Event(string argEvent) {
		if (_behaviour != null) {
			_behaviour.Fsm.Event (argEvent);
		}
	}
	
	public static void LockInput() {
		_inputLock++;
	}
	
	public static void UnlockInput() {
		_inputLock--;
	}
	
	/// <summary>
	/// Only the singleton clears the statics, so destroying a duplicate leaves them intact.
	/// </summary>
	void OnDestroy() {
		if (_instance == this) {
			_instance = null;
			_behaviour = null;
		}
	}
	
	void DelayInput() {
		_inputDelay = Time.time + inputRecover;
	}
	
	void EnterGameSession() {
		_gameActive = true;
		HelpManager.ShowAll ();
	}

	void ExitGameSession() {
		_gameActive = false;
		HelpManager.HideAll ();
	}
	
	void Update() {
		UpdateGuiItems ();
	}

	void UpdateGuiItems() {
		var guiFocus = GuiItem.CurrentHighlight;
		if (guiFocus == null) {
			return;
		}
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
			guiFocus.Action();
		} else {
			float x = Input.GetAxisRaw("Horizontal");
			float y = Input.GetAxisRaw("Vertical");
			// Releasing the axes resets the delay, so the next push moves the highlight at once.
			if (Mathf.Abs(x) < inputTolerance && Mathf.Abs(y) < inputTolerance) {
				_inputDelay = 0f;
			} else if (_inputDelay <= Time.time) {
				if ((x > inputTolerance && GuiItem.HighlightRight(guiFocus.itemRight))
				    || (x < -inputTolerance && GuiItem.HighlightLeft(guiFocus.itemLeft))
				    || (y > inputTolerance && GuiItem.HighlightUp(guiFocus.itemUp))
				    || (y < -inputTolerance && GuiItem.HighlightDown(guiFocus.itemDown))) {
					DelayInput();
				}
			}
		}
	}
}
