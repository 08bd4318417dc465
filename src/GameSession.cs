using UnityEngine;

/// <summary>
/// The main scene's session: reaches the HUD, debriefing and confirmation panels, and holds the
/// game input lock and the saved progress.
/// </summary>
public class GameSession : MonoBehaviour {
	/// <summary>
	/// Registration is a purchase no code here makes, so the copy stays a demo with no address.
	/// </summary>
	public static bool Demo = true;
	public static string EmailAddress = string.Empty;

	public static GameSession instance;

	public GameGui gameGui;
	public GuiDebriefing debriefing;
	public GuiConfirmation confirmation;

	private int _inputLock = 0;

	public bool inputLocked {
		get { return _inputLock > 0; }
	}

	void Awake() {
		instance = this;
	}

	public void InputLock() {
		_inputLock++;
	}

	public void InputUnlock() {
		// The count never drops below zero, so an extra unlock does no harm.
		if (_inputLock > 0) {
			_inputLock--;
		}
	}

	public void GuiShow() {
		gameGui.GuiShow();
	}

	public void GuiHide() {
		gameGui.GuiHide();
	}

	public void DebriefShow() {
		debriefing.DebriefShow();
	}

	public void DebriefHide() {
		debriefing.DebriefHide();
	}

	public void Confirmation(string argMessage, GameObject argReceiver, string argYes, string argNo) {
		confirmation.ShowConfirmation(argMessage, argReceiver, argYes, argNo);
	}

	public void Confirmation(string argMessage, float argTimeout, GameObject argReceiver, string argYes, string argNo) {
		confirmation.ShowConfirmation(argMessage, argTimeout, argReceiver, argYes, argNo);
	}

	/// <summary>
	/// Deletes every level's result, the unlock and last level, the first-run flag, the season
	/// and the sprite choices.
	/// </summary>
	public void ProfileClear() {
		for (int i = 0; i < Arena.Instance.levels.Length; i++) {
			PlayerPrefs.DeleteKey(string.Format("level[{0}].stars", i));
			PlayerPrefs.DeleteKey(string.Format("level[{0}].moves", i));
			PlayerPrefs.DeleteKey(string.Format("level[{0}].berry", i));
		}
		foreach (string key in new string[] { "unlockedLevel", "lastLevel", "firstTimeRun", "season",
			"DitW_WispWing", "DitW_WispTrail", "DitW_WispFlare", "DitW_WispColor" }) {
			PlayerPrefs.DeleteKey(key);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// On the first run the game starts here with help showing, and true is returned so the
	/// caller does not start it again.
	/// </summary>
	public bool LevelStartFirstTime() {
		if (PlayerPrefs.GetInt("firstTimeRun", 1) > 0) {
			GameState.Instance.FirstTimeRun = true;
			PlayerPrefs.SetInt("firstTimeRun", 0);
			PlayerPrefs.Save();
			GameState.Event("GAME START");
			return true;
		}
		GameState.Instance.FirstTimeRun = false;
		return false;
	}
}
