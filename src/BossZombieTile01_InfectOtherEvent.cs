using UnityEngine;

/// <summary>
/// When it has played, the survivor on cell InfectIndex becomes a zombie tile.
/// </summary>
public class BossZombieTile01_InfectOtherEvent : TileEvent
{
	public int InfectIndex;

	protected override void OnEventComplete()
	{
		Tile survivor = mTile.GameGrid.GridTiles[InfectIndex];
		if (survivor == null)
			return;

		survivor.TileType = "ZombieTile";
		survivor.Blueprint = new TileBlueprint();
		survivor.Blueprint.IsZombie = true;
		Debug.Log("Survivor at " + InfectIndex + " infected");
	}
}
