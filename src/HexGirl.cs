/*
 * Girl tile that collects berries from neighbours, then checks whether she can enter an adjacent
 * cottage. A cottage neighbour with no blocking neighbour starts game over. nearCottage makes the
 * arrival sound play once per approach.
 */
using UnityEngine;


[AddComponentMenu("A Day in the Woods/Hex Girl")]
public class HexGirl : HexTile
{
	bool nearCottage = false;

	public override void ResolveTileAdjacencies() 
	{
		HexCottage cottage = null;
		bool canEnter = true;
	
		foreach(HexTile tile in _adjacent)
		{
			// Any neighbour carrying the Collectable flag is collected before entry is checked.
			if((tile.flags & Collectable) > 0)
				tile.SendMessage("Collect", SendMessageOptions.DontRequireReceiver);
		}


		foreach(HexTile tile in _adjacent)
		{
			// canEnter covers every neighbour, so one blocker anywhere prevents entry.
			canEnter = canEnter && ValidTileAdjacency(tile);

			if(tile.type == "Cottage")
			{
				cottage = (HexCottage)tile;

				// Only a move of the girl herself counts; another tile moving resets nearCottage.
				if(HexTile.lastMovedTile == this)
				{
					if(!nearCottage)
					{
						nearCottage = true;

						// The arrival sound plays only when every flower has been collected.
						if(HexTile.lastMovedTile == this && Arena.Instance.Flowers == Arena.Instance.FlowersCollectedCount)
							SoundRegistry.PlayOneShot("sfxGirlAtHouse", 1f);
					}
				}
				else
				{
					nearCottage = false;
				}
			}
		}


		if(cottage != null && canEnter)
		{
			Arena.Instance.GameOverStart();
		}
		else
		{
			// Without a usable cottage the flag resets, so the next approach plays the sound
			// again.
			nearCottage = false;
		}
	}


	public override void StartTile()
	{
		nearCottage = false;
	}


	public override bool ValidTileAdjacency(HexTile argTile)
	{
		// Only neighbours with BlockGirl that are not disabled block the girl.
		if((argTile.flags & BlockGirl) == 0 || argTile.disabled)
		   return true;
	
		return false;
	}
}
