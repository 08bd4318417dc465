/*
 * Hex tile that holds an obstacle with a berry on it, tracking both through the Collectable and
 * Fixed flag bits and a state string. Collect and RemoveObstacle set the state and queue
 * TileAction through HexTile.AddAction, which then plays the sound that matches the state.
 * SetState restores or tears down the obstacle's visuals and flags. Removal runs a chain of iTween
 * callbacks on this object: rotate, then ScaleDown, then HideObstacle. TileJumped later brings the
 * child objects' visibility in line with the flags.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Collectable Obstacle")]
public class HexCollectableObstacle : HexTile
{
	public GameObject collectable;
	public GameObject obstacle;
	public string collectSound;
	public string removeSound;
	public Material[] materials;


	private void Collect()
	{
		// TileAction reads state when it runs, so the sound it plays depends on the state at that
		// moment, not at queue time.
		HexTile.AddAction(TileAction);
		Arena.Instance.Collect(tileType);
		state = "collected";
	}


	public void TileAction() 
	{
		if(removeSound != string.Empty && state == "removed")
			SoundRegistry.PlayOneShotAtPoint(removeSound, transform.position, 1);


		if(collectSound != string.Empty && state == "collected")
			SoundRegistry.PlayOneShotAtPoint(collectSound, transform.position, 1);
	}


	public void LostTileAction()
	{
		GameSession.instance.gameGui.LostBerry();
	}


	private void RemoveObstacle()
	{
		state = "removed";
		HexTile.AddAction(TileAction);
	}


	private void HideObstacle()
	{
		if(obstacle != null)
			obstacle.renderer.enabled = false;
	}


	private void ScaleDown()
	{
		// Skips the shrink if the obstacle was restored (Fixed set again) while the rotate tween
		// was still running.
		if(obstacle != null && (_flags & Fixed) == 0)
			iTween.ScaleTo(obstacle, iTween.Hash(
								   "scale", Vector3.zero, 
								   "time", 0.5f, 
					               "oncomplete", "HideObstacle",
					               "oncompletetarget", gameObject));
	}


	public override void SetState(string argState)
	{
		if(argState == "collected")
		{
			if(obstacle != null)
			{
				obstacle.active = true;
				obstacle.renderer.enabled = true;
				obstacle.transform.localPosition = Vector3.zero;
				obstacle.transform.localRotation = Quaternion.identity;
				obstacle.transform.localScale = Vector3.one;
			}

			// Collecting clears only Collectable; Fixed stays set, so the obstacle remains in
			// place and keeps its reset transform.
			_flags = (_flags & ~Collectable) | Fixed;
		}
		else if(argState == "removed")
		{
			// LostTileAction is queued only if the berry was still uncollected when the obstacle
			// went, which reports it as lost.
			if((_flags & Collectable) != 0)
				HexTile.AddAction(LostTileAction);

			// Clearing Collectable and Fixed together removes the berry with the obstacle.
			_flags &= ~(Collectable | Fixed);

			// Fixed was cleared just above, so this branch runs on every removal.
			if((_flags & Fixed) == 0)
			{
				// iTween's RotateBy amount is in full turns, so 0.25 tips the obstacle a quarter
				// turn about a random horizontal axis before ScaleDown is called by name.
				iTween.RotateBy(obstacle, iTween.Hash(
										   "amount", HexObstacle.angle*0.25f, 
										   "time", 0.5f, 
							               "easetype", iTween.EaseType.easeInBounce,
							               "oncomplete", "ScaleDown",
							               "oncompletetarget", gameObject));
				iTween.MoveBy(obstacle, Vector3.up * 0.25f, 0.5f);
			}
		}
		else if(argState == string.Empty)
		{
			if(collectable != null)
				collectable.active = true;

			if(obstacle != null)
			{
				obstacle.active = true;
				obstacle.renderer.enabled = true;
				obstacle.transform.localPosition = Vector3.zero;
				obstacle.transform.localRotation = Quaternion.identity;
				obstacle.transform.localScale = Vector3.one;
			}

			// Resetting sets both bits, so the berry and the obstacle are present again.
			_flags = _flags | Collectable | Fixed;
		}
	}


	public void SetVariant(int argVariant)
	{
		// An index at or past the array length leaves the current material in place.
		if(obstacle != null && materials != null && materials.Length > 0 && materials.Length > argVariant)
			obstacle.renderer.sharedMaterial = materials[argVariant];
	}



	public override void TileJumped()
	{
		if(obstacle != null)
			obstacle.active = (_flags & Fixed) != 0;

		if(collectable != null)
			collectable.SetActiveRecursively((_flags & Collectable) != 0);


		if(state == "collected")
			GameSession.instance.gameGui.CollectBerry(transform.position);
	}
}
