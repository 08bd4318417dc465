/*
 * After a jump the woodcutter sends RemoveObstacle to adjacent tiles that are both Fixed and
 * RemovableObstacle, and it refuses enabled BlockWoodcutter neighbours, nudging both tiles.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Woodcutter")]
public class HexWoodCutter : HexTile {
	public override void ResolveTileAdjacencies() {
		foreach( HexTile tile in _adjacent ) {
			if( (tile.flags & Fixed) > 0u && (tile.flags & RemovableObstacle) > 0u )
				tile.SendMessage( "RemoveObstacle", SendMessageOptions.DontRequireReceiver );
		}
	}

	public override void StartTile() {
	}

	public override bool ValidTileAdjacency( HexTile argTile ) {
		if( ( argTile.flags & BlockWoodcutter ) == 0u || argTile.disabled )
			return true;
		Nudge();
		argTile.Nudge();
		return false;
	}
}
