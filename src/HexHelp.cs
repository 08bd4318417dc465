/*
 * Help sign tile that emits particles until first viewed. Hovering wobbles the sign and plays a
 * sound, unless input is locked. A left-click release over the sign sets Viewing, which pans the
 * camera, hides the other help tiles and locks input. The next click release anywhere reverses
 * this. The text fades in with the camera's distance from the target.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Help")]
public class HexHelp : HexTile
{
	public Transform target;
	public Transform cameraPosition;
	public GameObject sign;
	public ParticleEmitter emitter;
	public TextMesh text;
	public Renderer[] textRenderers;
	public string mouseOver = string.Empty;
	public string mouseDown = string.Empty;

	private bool viewing = false;
	private bool viewed = false;
	private bool over = false;


	public bool Viewing
	{
		get { return viewing; }
		set
		{
			if(viewing != value)
			{
				viewing = value;

				if(viewing)
				{
					// Other help tiles are hidden only if the pan actually starts.
					if(look.CameraPan(cameraPosition, target))
						HelpManager.HideAll();

					GameSession.instance.InputLock();
				}
				else
				{
					if(look.CameraPanClear(cameraPosition, target))
						HelpManager.ShowAll();

					GameSession.instance.InputUnlock();
				}
			}
		}
	}


	CameraLookAt _look = null;
	CameraLookAt look
	{
		get
		{
			// Caches the first CameraLookAt found, so the scene search runs only until one exists.
			if(_look == null)
				_look = (CameraLookAt)FindObjectOfType(typeof(CameraLookAt));

			return _look;
		}
	}


	public override void StartTile()
	{
		if(Arena.Instance != null && Arena.Instance.CurrentLevelData != null)
			text.text = Arena.Instance.CurrentLevelData.helpString;

		viewed = false;
	}


	public override void UpdateTile()
	{
		// Particles stop after the first view and during game over.
		emitter.emit = !viewed && !Arena.Instance.GameOver;

		if(Arena.Instance.GameOver)
			return;

		RaycastHit hit;
		bool hovering = collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity);

		if(hovering && !over)
		{
			over = true;

			// The hover effect is skipped while viewing or when input is locked.
			if(!viewing && !GameSession.instance.inputLocked)
			{
				sign.transform.rotation = Quaternion.identity;
				iTween.PunchRotation(sign, Vector3.one*10f , 0.25f);
				SoundRegistry.PlayOneShotAtPoint(mouseOver, transform.position, 1);
			}
		}
		else if(!hovering && over) 
		{
			over = false;
		}

		// Any release while viewing closes the view, whether or not the pointer is over the sign.
		if(Input.GetMouseButtonUp(0))
		{
			if(!viewing)
			{
				if(hovering) 
				{
					Viewing = true;
					viewed = true;
					SoundRegistry.PlayOneShotAtPoint(mouseDown, transform.position, 1);
				}
			}
			else
				Viewing = false;

		}


		if(viewing)
		{
			// Alpha is 1 within distance 5 (squared 25), 0.5 at squared 25.5, and 0 from squared
			// 26 onward.
			float alpha = 1f - Mathf.Clamp01( (look.transform.position - target.position).sqrMagnitude - 25f);
			Color color;
			foreach(Renderer r in textRenderers)
			{
				color = r.material.color;
				color.a = alpha;
				r.material.color = color;
			}
		}
		else
		{
			float alpha = 1f - Mathf.Clamp01( (look.transform.position - target.position).sqrMagnitude - 25f);
			Color color;
			foreach(Renderer r in textRenderers)
			{
				color = r.material.color;
				color.a = alpha;
				r.material.color = color;
			}
		}
	}
}
