using UnityEngine;

// toggles default windows cursor lock
[AddComponentMenu ("DorreFen Toolkit/App/CursorLock")]
public class CursorLock : MonoBehaviour {
	
	public string		broadcastMessage = "OnCursorLock";
	public bool			lockOnFocus = true;
	public bool			lockOnStart = true;
	public string		lockOnButton = "Fire1"; // input button, escape will unlock
	public KeyCode		lockOnKey = KeyCode.None;
	public KeyCode		unlockOnKey = KeyCode.Escape;
	private bool		_cursorWasLocked;
	
	/// <summary>
	/// Does nothing when the state is unchanged, so listeners receive the message only on a real
	/// change.
	/// </summary>
	public void LockCursor(bool argLock) {
		if (argLock==_cursorWasLocked) {
			return;
		}
		if (Screen.lockCursor!=argLock) {
			Screen.lockCursor = argLock;
		}
		_cursorWasLocked = argLock;
		if (broadcastMessage.Length>0) {
			this.gameObject.BroadcastMessage(broadcastMessage, _cursorWasLocked);
		}
	}
	
	void OnApplicationFocus(bool argFocus) {
		// NOTE: if locked before focus was lost, we need reset might need to reset lock
		if (argFocus && lockOnFocus) {
			Screen.lockCursor = true;
		}
	}
	
	void OnDisable() {
		LockCursor(false);
	}
	
	void Start() {
		if (lockOnStart) {
			LockCursor(true);
		}
	}
	
	void Update() {
		if (_cursorWasLocked) {
			if (unlockOnKey!=KeyCode.None && Input.GetKeyDown(unlockOnKey)){
				LockCursor(false);
			}
		} else {
			// only check facilities for locking if currently unlocked
			if ((lockOnButton.Length>0 && Input.GetButtonDown(lockOnButton)) ||
				(lockOnKey!=KeyCode.None && Input.GetKeyDown(lockOnKey))) {
				LockCursor(true);
			}
		}
		
		// hack,  mainly for web player: sometimes cursorlock fails to enable
		// but mouse is too far out of the browser to rectify the issue
		if (Screen.lockCursor!=_cursorWasLocked) {
			LockCursor(Screen.lockCursor);
		}
	}
}
