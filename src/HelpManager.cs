/*
 * Shows tutorial speech bubbles in the arena. Whenever Arena's move count changes, every bubble is
 * shrunk away and the tips for the new state are spawned again. A tip matches either on an exact
 * move number or when a tile of its type stands near its position. A press and release on the same
 * bubble hides it, and GameSession's input lock is held in between. HideAll and ShowAll do the
 * same for every manager in the scene.
 */
using UnityEngine;

public class HelpManager : MonoBehaviour
{
	// time by move number
	[System.Serializable]
	public class HelpString {		
		public Vector3 position;
		/// <summary>
		/// When true, move is ignored and a nearby tile of tileType decides whether the tip shows.
		/// </summary>
		public bool useProximity;
		public int move;
		public string tileType;
		public string text;
		public Color bubbleColor;
		public bool showTail = true;
		public bool topTail;
		public float justifyTail;
		public SpeechBubble bubble;
		
		/// <summary>
		/// Runtime only: the spawned bubble object, which BubbleHide tweens away.
		/// </summary>
		[System.NonSerialized]
		public GameObject gameObject;
		public HelpString() { 
			text = string.Empty;
			bubbleColor = Color.white;
			showTail = true;
			
		}
	}

	public HelpString[] helpStrings;
	
	private int lastMove;

	public static void HideAll()
	{
		HelpManager[] managers = (HelpManager[])FindObjectsOfType(typeof(HelpManager));
		foreach ( HelpManager m in managers ) {
			m.BubbleHide();
		}
		
	}
	
	public static void ShowAll() {
		HelpManager[] managers = (HelpManager[])FindObjectsOfType(typeof(HelpManager));
		foreach ( HelpManager m in managers ) {
			m.BubbleShow();
		}
	}
	
	void DestroySigns( GameObject sign ) {
		Destroy( sign );
	}
	
	void OnDrawGizmos() {
		if ( helpStrings == null ) 
			return;
		
		Gizmos.color = Color.yellow;
		for ( int i = 0; i < helpStrings.Length; i++ ) {
			Gizmos.DrawRay( helpStrings[i].position, Vector3.up );
		}
	}
		
    void Start () {
    	// -1 matches no move count, so the first Update hides and shows at once.
    	lastMove = -1;
    }

	HelpString	down;

    void Update() {
    	// While the help screen is visible, bubbles are neither refreshed nor clickable.
    	if ( Arena.Instance == null || GameSession.instance.gameGui.HelpVisible > 0 )
    		return;
    	
		int curMove = Arena.Instance.Moves;
		if ( curMove != lastMove ) { 
			BubbleHide(); 
			BubbleShow();
			lastMove = curMove;
		}

		// compute ray
    	if ( Input.GetMouseButtonDown(0) )
    	{
    		foreach ( HelpString hs in helpStrings ) {
	    		if ( hs.bubble != null && hs.bubble.HitTest( Camera.main.ScreenPointToRay( Input.mousePosition ) ) ) {
    				down = hs;
    				// A press on a bubble takes the input lock, which is released on the next
    				// button-up.
    				GameSession.instance.InputLock();
    			}			
	    	}
    	}
    	if ( Input.GetMouseButtonUp(0) ) {
    		// Only a release over the same bubble that was pressed hides it; a release elsewhere
    		// just drops the lock.
    		if ( down != null && down.bubble.HitTest( Camera.main.ScreenPointToRay( Input.mousePosition ) ) ) {
				BubbleHide( down.gameObject );
    		}
    		// Unlocks only when the press hit a bubble, paired with the lock taken then.
    		if ( down != null ) {
    			down = null;
    			GameSession.instance.InputUnlock();
    		}
    		
    	}
    }
    
    void BubbleHide( GameObject bubbleObject )
    {
    	if ( bubbleObject != null ) {
	        // Shrinks the bubble to zero over 0.25 s; iTween then calls DestroySigns on this
	        // manager with the bubble object.
	        iTween.ScaleTo( bubbleObject, iTween.Hash( "scale", Vector3.zero, "easeType", iTween.EaseType.easeInQuad, "time", 0.25f, "oncompletetarget", gameObject, "oncompleteparams", bubbleObject, "oncomplete", "DestroySigns" ) );
		}
    }
    
    void BubbleHide() {
    	if ( helpStrings == null )
    		return;
    		
    	for ( int i = 0; i < helpStrings.Length; i++ ) {
    		if ( helpStrings[i].gameObject != null ) {
    			BubbleHide( helpStrings[i].gameObject );
    		}
    	}
    }
    
    void BubbleShow() {
    	if ( helpStrings == null )
    		return;

    	int curMove = Arena.Instance.Moves;
    	for ( int i = 0; i < helpStrings.Length; i++ ) {
    		// Move tips show only on their exact move; proximity tips are checked on every move.
    		if ( !helpStrings[i].useProximity && helpStrings[i].move == curMove ) {
    			SpawnBubble(i);
    		}
    		else if ( helpStrings[i].useProximity && ProximateTo( i ) ) {
    			SpawnBubble(i);
    		}
    	}
    }
    
    bool ProximateTo( int index ) {
    	HelpString hs = helpStrings[index];
	    Vector3 proximityScale = new Vector3( 1, 0, 1 );
	    foreach ( HexTile t in Arena.Instance.Tiles ) {
	    	if ( t != null && t.tileType == hs.tileType ) {
	    		// Height is ignored. Example: an offset of (1, 5, 1) gives 2, under 2.5, so the
	    		// tip shows; (1, 0, 1.5) gives 3.25, so it does not.
	    		float distSq = Vector3.Scale(t.transform.position - hs.position, proximityScale).sqrMagnitude;
	    		if  ( distSq < 2.5f )
	    			return true;
	    	}
	    	
	    }
	    return false;
    }
    
    void SpawnBubble( int index ) {
    	// spawn from registry..
	    GameObject signObject = ObjectRegistry.Spawn ( "speechBubble", helpStrings[index].position );
		SoundRegistry.PlayOneShotAtPoint ( "sfxHelpTipPopup", signObject.transform.position, 1.0f );
		
	    SpeechBubble bubble = signObject.GetComponent<SpeechBubble>();
	    bubble.Message = helpStrings[index].text;
	    bubble.BubbleColor = helpStrings[index].bubbleColor;
	    bubble.ShowTail = helpStrings[index].showTail;
	    bubble.TopTail = helpStrings[index].topTail;
	    bubble.JustifyTail = helpStrings[index].justifyTail;
	    // Copies the camera's rotation so the bubble faces the view.
	    signObject.transform.rotation = Camera.main.transform.rotation;
	    // Parenting under the manager groups the bubbles beneath it in the hierarchy.
	    signObject.transform.parent = transform;
	    helpStrings[index].gameObject = signObject;
	    // This child component is the one Update hit-tests.
	    helpStrings[index].bubble = signObject.GetComponentInChildren<SpeechBubble>();
	    // Pops in from zero size with an elastic ease over 0.5 s.
	    iTween.ScaleFrom ( signObject, iTween.Hash( "scale", Vector3.zero, "easeType", iTween.EaseType.easeOutElastic, "time", 0.5f ) );
    }

}
