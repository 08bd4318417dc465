/*
 * Empty tile that points the Wisp at its graphic on start and returns the Wisp to the menu state
 * when destroyed.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Empty")]
public class HexEmpty : HexTile
{
	public override void StartTile()
	{
		Wisp.instance.target = graphic.transform;
		Wisp.instance.SetState("game");
	}


	/// <summary>
	/// Returns true only if every neighbour except argTile passes TestAdjacentTiles against
	/// argTile; with no other neighbours it stays true.
	/// </summary>
	public bool TestAdjacentEmpty(HexTile argTile)
	{
		bool result = true;

		foreach(HexTile tile in _adjacent)
		{
			if(tile == argTile)
			{
				continue;
			}

			if(!HexTile.TestAdjacentTiles(tile, argTile))
				result = false;
		}

		return result;
	}


	void OnDestroy()
	{
		// Resets the Wisp only if it still follows this tile's graphic.
		if(Wisp.instance != null &&
		Wisp.instance.target != null &&
		graphic != null &&
		Wisp.instance.target == graphic.transform)
		{
			Wisp.instance.target = null;
			Wisp.instance.SetState("menu");
		}
	}
}
