/*
 * Plays a credits scene. Start makes one text line per Credit below the creditText template and
 * holds the congratulations for 10 seconds or until a key is released. It then scrolls the roll
 * upward over 40 seconds with iTween. When the scroll completes, Thanks shows the thanks text,
 * fades to black, sends transitionMessage and loads transitionLevel. A key held after the
 * congratulations runs the game at ten times speed.
 */
using UnityEngine;
using System.Collections;

public class Credits : MonoBehaviour {

	public GameObject creditRoll;
	public TextMesh creditText;
	public float offset;
	public float delayCreditRoll = 1;
	
	public Credit[] credits;
	
	public TextMesh thanks;
	[HideInInspector]
	public string thanksMessage = string.Empty;

	private TextMesh[] creditObjects;
	
	public string transitionLevel;
	
	public GameObject transitionReceiver;
	public string transitionMessage;
	
	public Texture2D fadeTex;
	
	public TextMesh congrats;
	
	[HideInInspector]
	public string congratsMessage;
	
	[System.Serializable]
	public class Credit
	{		
		public string surname;
		public string name;
		public string FullName { get { return name+" "+surname; } }
		public string FullNameInv { get { return surname+" "+name; } }
	}
	
	public class SortCredits : IComparer 
	{
		public int Compare(object argReg1, object argReg2)
		{
			// Compares "surname name" strings case-insensitively, so entries sort by surname first
			// and then by first name.
			return new CaseInsensitiveComparer().Compare(((Credit)argReg1).FullNameInv, ((Credit)argReg2).FullNameInv);
		}
	}
	
	/// <summary>
	/// Runs from the component's context menu in the editor and reorders the credits array in
	/// place.
	/// </summary>
	[ContextMenu("Sort Names")]
	private void Sort()
	{
		System.Array.Sort(credits, new SortCredits());
	}
	
	private void Awake()
	{
		// Thanks stays hidden until the scroll has finished.
		thanks.gameObject.active = false;
		thanks.text = thanksMessage;
		
		congrats.text = congratsMessage;
		
		showCongrats = true;
		anyKeyUp = false;
	}
	
	private void OnGUI() {
		GUI.color = Color.black * fadeOpacity;
		GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), fadeTex);
	}
	
	private bool showCongrats;
	private bool anyKeyUp;
	
	private IEnumerator HideCongrats()
	{
		yield return new WaitForSeconds(10);
		showCongrats = false;
	}
	
	private float fadeOpacity;

	private IEnumerator Start ()
	{
		fadeOpacity = 0;
		
		for(int i=0;i<credits.Length;i++) {
			TextMesh tm = Instantiate(creditText) as TextMesh;
			creditObjects = bbArrayUtility<TextMesh>.Appended(creditObjects, tm);
			
			// position appropriately
			tm.transform.position = creditText.transform.position+Vector3.down*offset*i;
			
			// set value
			tm.text = credits[i].FullName;
			
			// Parenting each line to the roll makes it move with the roll's scroll.
			tm.transform.parent = creditRoll.transform;
		}
		
		// The template is hidden while its copies stay visible.
		creditText.renderer.enabled = false;
		
		StartCoroutine(HideCongrats());
		
		while(showCongrats) {
			yield return null;
		}
				
		// Moves the congratulations' grandparent into the roll so it scrolls away with the
		// credits; the iTween move that follows calls Thanks when it completes.
		congrats.transform.parent.parent = creditRoll.transform;
		
		// scroll credit roll
		iTween.MoveTo(creditRoll, iTween.Hash("position", Vector3.up*22, "time", 40, "easetype", iTween.EaseType.linear, "oncomplete", "Thanks", "oncompletetarget", this.gameObject));
	}
	
	private IEnumerator Thanks()
	{
		thanks.gameObject.active = true;
		yield return new WaitForSeconds(5);
		thanks.gameObject.active = false;

		fadeOpacity = 0;
		// At one unit per second, the fade takes about one second, and Clamp01 makes sure the loop
		// ends.
		while(fadeOpacity<1) {
			fadeOpacity = Mathf.Clamp01(fadeOpacity + Time.deltaTime);
			yield return null;
		}
		fadeOpacity=1;

		// Resets time scale, which Update may have left at 10 while a key was held.
		Time.timeScale = 1;

		// The message is sent before the level load, and each step is skipped when its string is
		// empty.
		if(transitionMessage!=string.Empty && transitionReceiver!=null) {
			transitionReceiver.SendMessage(transitionMessage, this);
		}
		if(transitionLevel!=string.Empty) {
			Application.LoadLevel(transitionLevel);
		}
	}
	
	private void Update()
	{
		// skip the congratulations on a key release, otherwise speed up while a key is held
		if(showCongrats && (Input.anyKey || anyKeyUp)) {
			// The first frame with a key down sets anyKeyUp; the first later frame with no key
			// held ends the congratulations, so skipping happens when the key is released.
			if(!anyKeyUp) {
				anyKeyUp = true;
			}
			if(!Input.anyKey && anyKeyUp) {
				showCongrats=false;
				anyKeyUp = false;
			}
		} else if(Input.anyKey) {
			Time.timeScale = 10;
		} else {
			Time.timeScale = 1;
		}
	}
}
