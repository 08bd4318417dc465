/*
 * Cottage tile that shows a speech bubble above endCameraTarget carrying the level's completion
 * text. ShowMessage is a coroutine that spawns the bubble, waits eight seconds, then hides it. Any
 * key press seen in UpdateTile hides it sooner. Hiding shrinks the bubble over 0.1 seconds before
 * DestroyBubble removes it and clears bubbleShowing.
 */
using System.Collections;

using UnityEngine;


[AddComponentMenu("A Day in the Woods/Hex Cottage")]
public class HexCottage : HexTile
{
	public Transform endCamera;
	public Transform endCameraTarget;

	SpeechBubble bubble;

	bool bubbleShowing;

	public bool BubbleShowing
	{
		get { return bubbleShowing; }
	}

	void DestroyBubble(GameObject sign)
	{
		Destroy(sign);
		// The flag stays true until the shrink tween finishes and calls this.
		bubbleShowing = false;
	}


	public override void StartTile()
	{
		bubbleShowing = false;
	}


	public IEnumerator ShowMessage()
	{
		SpawnBubble();
		yield return new WaitForSeconds(8f);
		BubbleHide();

		yield break;
	}


	void SpawnBubble()
	{
		GameObject bubbleObject = ObjectRegistry.Spawn("speechBubble", endCameraTarget.position);

		Vector2 pos2d = Arena.Instance.gameCamera.WorldToViewportPoint(bubbleObject.transform.position);


		bubble = bubbleObject.GetComponent<SpeechBubble>();
		bubble.Message = Arena.Instance.CurrentLevelData.completeString;
		bubble.ShowTail = true;
		// The tail goes on top when the bubble sits in the upper quarter of the view.
		bubble.TopTail = pos2d.y > 0.75f;
		// Maps viewport x from 0..1 onto -1..1; x = 0.75 gives 0.5.
		bubble.JustifyTail = pos2d.x * 2 - 1;

		bubbleObject.transform.rotation = Camera.main.transform.rotation;
		bubbleObject.transform.parent = transform;

		iTween.ScaleFrom(bubbleObject, iTween.Hash("scale", Vector3.zero, "easeType", iTween.EaseType.easeOutElastic, "time", 0.5f));

		bubbleShowing = true;
	}


	void BubbleHide()
	{
		if(bubble == null) return;

		if(bubble.gameObject != null)
		{
			iTween.ScaleTo(bubble.gameObject, iTween.Hash(
								"scale", Vector3.zero,
								"easeType", iTween.EaseType.easeInQuad,
								"time", 0.1f,
								"oncompletetarget", gameObject,
								"oncompleteparams", bubble.gameObject,
								"oncomplete", "DestroyBubble"
			));
		}

		// Unity's StopCoroutine by name affects only coroutines started by name, and it ends the
		// eight-second wait after an early hide.
		StopCoroutine("ShowMessage");
	}


	public override void UpdateTile()
	{
		if(bubbleShowing && Input.anyKeyDown)
			BubbleHide();
	}
}
