/*
 * Plain hex tile with an empty StartTile override.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Simple")]
public class HexSimple : HexTile
{
	public override void StartTile()
	{
	}
}
