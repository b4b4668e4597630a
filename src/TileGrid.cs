using System;

using UnityEngine;

[Serializable]
public class GridIndexOffset
{
	public int XOffset;
	public int YOffset;
}

/// <summary>
/// The board. GridTiles is row-major (index = row * NumberOfColumns + column) and row 0 is the north
/// edge; an empty cell holds null.
/// </summary>
public class TileGrid : MonoBehaviour
{
	public int NumberOfColumns = 8;
	public int NumberOfRows = 8;
	public Tile[] GridTiles;

	void Awake()
	{
		GridTiles = new Tile[NumberOfColumns * NumberOfRows];
	}

	public Vector3 GetPositionFromIndex(int index)
	{
		return transform.position + new Vector3(index % NumberOfColumns, -(index / NumberOfColumns), 0);
	}

	// The tile x columns east and y rows south of the tile's cell; null off the board or on an empty cell.
	public Tile GetTileFromOffset(Tile tile, int x, int y)
	{
		int column = tile.GridIndex % NumberOfColumns + x;
		int row = tile.GridIndex / NumberOfColumns + y;
		if (column < 0 || column >= NumberOfColumns || row < 0 || row >= NumberOfRows)
			return null;

		return GridTiles[row * NumberOfColumns + column];
	}

	public void UseTile(Tile tile, int index)
	{
		tile.GameGrid = this;
		PlaceTile(tile, index);
		tile.Use();
	}

	// As tiles do when they fall.
	public void MoveTile(int fromIndex, int toIndex)
	{
		Tile tile = GridTiles[fromIndex];
		GridTiles[fromIndex] = null;
		PlaceTile(tile, toIndex);
	}

	void PlaceTile(Tile tile, int index)
	{
		GridTiles[index] = tile;
		tile.GridIndex = index;
		tile.transform.position = GetPositionFromIndex(index);
	}

	public void KillTile(int index)
	{
		Debug.Log(GridTiles[index].TileType + " at " + index + " killed");
		GridTiles[index].Kill();
		GridTiles[index] = null;
	}

	public void PlayerAction(int numActions)
	{
		foreach (Tile tile in GridTiles)
		{
			if (tile != null)
				tile.PlayerAction(numActions);
		}
	}
}
