/*
 * A draggable slider: pressing the mouse on the handle collider starts a drag, and the handle then
 * follows the cursor along the slider's local x axis between minPos and maxPos until the button is
 * released anywhere. The Value setter positions the handle from a value; dragging writes the
 * handle's fraction back. A gizmo draws the track in the editor.
 */
using UnityEngine;

[AddComponentMenu("GUI/Slider")]
public class GuiSlider : MonoBehaviour
{
	public Collider handle;
	public float minPos;	
	public float maxPos;
	
	public float minValue = 0.0f;
	public float maxValue;
	
	/// <summary>
	/// Dragging leaves this as the handle's fraction 0..1 along the track; the Value setter stores
	/// whatever it is given.
	/// </summary>
	private float currentValue = 0.0f;

	private bool mouseDown = false;
	private Plane hitPlane;

	public float Value {
		get {
			return currentValue;
		}
		set {
			currentValue = value;
			
			// Example: minValue 0, maxValue 2, minPos -1, maxPos 1, value 0.5 gives t = 0.25 and
			// handle x = -0.5. Vector3.Lerp clamps t to 0..1.
			float t = (value - minValue) / (maxValue - minValue);
			
			handle.transform.localPosition = Vector3.Lerp(Vector3.right * minPos, Vector3.right * maxPos, t);
		}
	}

    // Draw the min and max..
    void OnDrawGizmosSelected() { 
    	Gizmos.color = Color.red;
	    Gizmos.DrawLine(transform.position + (Vector3.right * minPos), transform.position + (Vector3.right * maxPos));    	
		Gizmos.DrawCube( transform.position + (Vector3.right * minPos), Vector3.one * 0.1f ) ;
		Gizmos.DrawCube( transform.position + (Vector3.right * maxPos), Vector3.one * 0.1f ) ;
    }
    
	void Awake() {
	}

	void Update () { 
		RaycastHit hit;	
		bool hitOnce = handle.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, Mathf.Infinity );

		// A drag starts only when the button goes down over the handle; a button-up anywhere ends
		// it.
		if ( hitOnce && Input.GetMouseButtonDown(0) && !mouseDown ) {
			mouseDown = true;
			hitPlane = new Plane( -Camera.main.transform.forward, transform.position );
			
			SoundRegistry.PlayOneShot ( "sfxButtonDown", 1.0f );			
		}
		if (Input.GetMouseButtonUp(0)) {
			mouseDown = false;
		}
		
		if (mouseDown) {	
			// The plane faces the camera and passes through the slider's origin. It is rebuilt
			// every frame, so the drag keeps working if the camera moves.
			hitPlane = new Plane( -Camera.main.transform.forward, transform.position );
			Vector3 wantPosition = handle.transform.localPosition;
			float intersection;			
			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );						
			hitPlane.Raycast( ray, out intersection );		
			
			wantPosition = transform.InverseTransformPoint( ray.GetPoint( intersection ) );
			// Only x is kept, clamped to the track, so the handle stays on its line.
			wantPosition.x = Mathf.Clamp( wantPosition.x, minPos , maxPos );
			wantPosition.y = 0.0f;
			wantPosition.z = 0.0f;

			// Example: minPos -1, maxPos 1, x 0.5 gives (0.5 + 1) / 2 = 0.75. minValue and
			// maxValue play no part here.
			currentValue = (wantPosition.x - minPos) / (maxPos - minPos);
			handle.transform.localPosition = wantPosition;
		}
	}
}
