using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Obstacle")]
public class HexObstacle : HexTile
{
	public GameObject obstacle;
	public GameObject decor;
	public string removeSound;
	public Material[] materials;
	public Material winterMaterial;
	public Material material;

	/// <summary>
	/// Each read gives a new random horizontal axis, so the tip-over direction varies.
	/// </summary>
	public static Vector3 angle
	{
		get
		{
			switch(Random.Range(0, 4))
			{
				case 0: return Vector3.forward;
				case 1: return Vector3.back;
				case 2: return Vector3.left;
				case 3: return Vector3.right;
				default: return Vector3.left;
			}
		}
	}


	public void TileAction() 
	{
		if(removeSound != string.Empty && state == "removed")
			SoundRegistry.PlayOneShotAtPoint(removeSound, transform.position, 1);
	}


	private void RemoveObstacle()
	{
		HexTile.AddAction(TileAction);
		state = "removed";
	}


	private void EnableParticles(bool argEnable)
	{
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();

		if(emitters != null)
		{
			for(int i = 0; i < emitters.Length; i ++)
			   emitters[i].emit = argEnable;
		}
	}


	public override void SetState(string argState)
	{
		if(argState == "removed")
		{
			EnableParticles(false);

			// Fixed is cleared before the check below, so the tween always starts there.
			_flags &= ~Fixed;

			// A ScaryTree keeps BlockGirl only while it stands.
			if(tileType == "ScaryTree")
				_flags &= ~BlockGirl;

			// Checking the previous state stops a repeated removal from restarting the animation.
			if(obstacle != null && state != "removed")
			{
				if((_flags & Fixed) == 0)
				{
					iTween.RotateBy(obstacle, iTween.Hash(
											   "amount", angle*0.25f, 
											   "time", 0.5f, 
								               "easetype", iTween.EaseType.easeInBounce,
								               "oncomplete", "ScaleDown",
								               "oncompletetarget", gameObject));
					iTween.MoveBy(obstacle, Vector3.up * 0.25f, 0.5f);
				}

				if(decor != null)
					decor.renderer.enabled = false;
			}
			
		}
		else if(argState == string.Empty)
		{
			if(obstacle != null)
			{
				// Stopping the tweens keeps a pending ScaleDown or HideObstacle from undoing the
				// reset.
				iTween.Stop(obstacle);
				obstacle.renderer.enabled = true;
				obstacle.transform.localPosition = Vector3.zero;
				obstacle.transform.localRotation = Quaternion.identity;
				obstacle.transform.localScale = Vector3.one;

				if(decor != null)
					decor.renderer.enabled = true;
			}

			EnableParticles(true);
			_flags |= Fixed;

			if(tileType == "ScaryTree")
				_flags |= BlockGirl;
		}
	}



	private void HideObstacle()
	{
		if(obstacle != null)
			obstacle.renderer.enabled = false;
	}



	/// <summary>
	/// If the obstacle was restored during the rotation, Fixed is set and the shrink is skipped.
	/// </summary>
	private void ScaleDown()
	{
		if(obstacle != null && (_flags & Fixed) == 0)
			iTween.ScaleTo(obstacle, iTween.Hash(
								   "scale", Vector3.zero, 
								   "time", 0.5f, 
					               "oncomplete", "HideObstacle",
					               "oncompletetarget", gameObject));
	}


	public override void TileJumped()
	{

	}


	public override void TileSetSeason(Arena.Season season)
	{
		// Falls back to the default material for any other season, or when no winter material is
		// set. A tile without an obstacle has nothing to change.
		if(obstacle == null)
			return;
		if(season == Arena.Season.Winter && winterMaterial != null)
			obstacle.renderer.sharedMaterial = winterMaterial;
		else if(material != null)
			obstacle.renderer.sharedMaterial = material;
	}

}
