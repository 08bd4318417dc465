/*
 * Distraction tile that draws the beast while the DistractBeast flag is set. A Rabbit tile also
 * carries SteerRotation. RemoveDistraction plays the remove sound and sets the state, and SetState
 * clears those flags. The renderers are hidden only later, in TileJumped. Once removed, the tile
 * reports no jump or land sound.
 */
using UnityEngine;


[AddComponentMenu("A Day in the Woods/Hex Distraction")]
public class HexDistraction : HexTile {
	public GameObject distraction;
	public string removeSound;
	public Material[] materials;


	public override bool playJump
	{
		// The tile's jump sound is off once the distraction is gone.
		get { return state != "removed"; }
	}


	public override bool playLand
	{
		get { return state != "removed"; }
	}


	private void RemoveDistraction()
	{
		if(removeSound != string.Empty)
			SoundRegistry.PlayOneShotAtPoint(removeSound, transform.position, 1);

		state = "removed";
	}


	private void SetVariant(int argVariant)
	{
		if(distraction == null) return;

		Renderer[] renderers = distraction.GetComponentsInChildren<Renderer>();
	
		foreach(Renderer r in renderers) 
			r.sharedMaterial = materials[ Mathf.Clamp(argVariant, 0, materials.Length - 1) ];
	}


	private void EnableRenderers(GameObject argObject, bool argEnabled)
	{
		Renderer[] renderers = argObject.GetComponentsInChildren<Renderer>();
	
		foreach(Renderer r in renderers) 
			r.enabled = argEnabled;
	}



	public override void SetState(string argString) {
		if(distraction == null) return;

		if(argString == "removed") 
		{
			// DistractBeast marks an active distraction. Rabbit tiles also carry SteerRotation.
			_flags &= ~DistractBeast;

			if(tileType == "Rabbit")
				_flags &= ~SteerRotation;
		}
		else if(argString == string.Empty) 
		{
			EnableRenderers(distraction, true);
			// Restoring turns the renderers back on at once, unlike removal, which waits for
			// TileJumped.
			_flags |= DistractBeast;

			if(tileType == "Rabbit")
				_flags |= SteerRotation;
		}
	}

	public override void TileJumped()
	{
		// Renderers are hidden only once the jump completes; a tile without a distraction has none.
		if(distraction != null)
			EnableRenderers(distraction, (_flags & DistractBeast) != 0);
	}
}
