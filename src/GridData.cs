/*
 * Stores board walls in two slot grids, one for horizontal walls and one for vertical walls. A
 * board cell is mapped to wall slots by ConvertBoardPositionInToGridPosition. Walls are added
 * without overwriting and are removed by object. Two queries collect the walls around a cell for a
 * direction. GetWallsFromDirection caches its results per cell and direction until ClearCachData.
 * Both queries fill the same scratch lists, so a returned list stays valid only until the next
 * query.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GridData
{
	/// <summary>
	/// Horizontal walls use 10 rows of 9 slots, and vertical walls use 9 rows of 10 slots. Because
	/// Bottom maps to row y+1 and Right to column x+1, cells 0 to 8 on each axis reach every slot.
	/// </summary>
	public const int HORIZON_MAX_WIDTH = 9;
	public const int HORIZON_MAX_HEIGHT = 10;
	public const int VERTICAL_MAX_WIDTH = 10;
	public const int VERTICAL_MAX_HEIGHT = 9;

	/// <summary>
	/// Keyed by slot row y, with each list indexed by column x. A null entry means no wall.
	/// </summary>
	public Dictionary<int, List<GenericWall>> HorizontalWall;
	public Dictionary<int, List<GenericWall>> VerticalWall;
	/// <summary>
	/// Scratch lists shared by both query methods and cleared at the start of each uncached query.
	/// </summary>
	private List<GenericWall> wallList = new List<GenericWall>();
	private List<Vector2> gridPositionForHorizonWall = new List<Vector2>();
	private List<Vector2> gridPositionForVerticalWall = new List<Vector2>();

	public GridData ()
	{
		init ();
	}

	private void init ()
	{
		HorizontalWall = new Dictionary<int, List<GenericWall>> ();
		VerticalWall = new Dictionary<int, List<GenericWall>> ();
		wallCached = new Dictionary<int, List<GenericWall>> ();
		// Every slot is pre-filled with null so that lookups index by position and adding a wall
		// just replaces an entry.
		for (int row = 0; row < HORIZON_MAX_HEIGHT; row++) {
			List<GenericWall> listRow = new List<GenericWall> ();
			for (int col = 0; col < HORIZON_MAX_WIDTH; col++) {
				listRow.Add (null);
			}
			HorizontalWall.Add (row, listRow);
		}
		for (int row = 0; row < VERTICAL_MAX_HEIGHT; row++) {
			List<GenericWall> listRow = new List<GenericWall> ();
			for (int col = 0; col < VERTICAL_MAX_WIDTH; col++) {
				listRow.Add (null);
			}
			VerticalWall.Add (row, listRow);
		}
	}

	/// <summary>
	/// Coordinates are slot positions that have already been converted from a board cell. An
	/// occupied slot is left unchanged, so the first wall stored there stays. Rows outside the grid
	/// pass the existence check and then throw on the dictionary indexer.
	/// </summary>
	public void AddWallDataToPosition (int gridPositionX, int gridPositionY, WallManager.WallSide direction, GenericWall wallData)
	{
		if (direction == WallManager.WallSide.Buttom || direction == WallManager.WallSide.Top) {
			if (!IsHorizontalWallExistAtGridPosition (gridPositionX, gridPositionY)) {
				HorizontalWall [gridPositionY] [gridPositionX] = wallData;
			}
		} else if (direction == WallManager.WallSide.Left || direction == WallManager.WallSide.Right) {
			if(!IsVerticalWallExistAtGridPosition(gridPositionX, gridPositionY))
			{
				VerticalWall [gridPositionY] [gridPositionX] = wallData;
			}
		}
	}
	
	public bool CheckIsThisWallAlreadyExist (int gridPositionX, int gridPositionY, WallManager.WallSide direction)
	{
		if (direction == WallManager.WallSide.Buttom || direction == WallManager.WallSide.Top) {
			if (IsHorizontalWallExistAtGridPosition (gridPositionX, gridPositionY)) {
				return true;
			}
		} else if (direction == WallManager.WallSide.Left || direction == WallManager.WallSide.Right) {
			if(IsVerticalWallExistAtGridPosition(gridPositionX, gridPositionY))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Top and Left keep the cell's coordinates, Bottom moves to the next row and Right to the next
	/// column. For example, cell (2,3) has its bottom wall at horizontal slot (2,4) and its right
	/// wall at vertical slot (3,3).
	/// </summary>
	public Vector2 ConvertBoardPositionInToGridPosition(Vector2 boardPosition, WallManager.WallSide direction)
	{
		float gridPosX = boardPosition.x;
		float gridPosY = boardPosition.y;
		if(direction == WallManager.WallSide.Buttom)
		{
			gridPosY++;
		}
		else if(direction == WallManager.WallSide.Right)
		{
			gridPosX++;
		}
		Vector2 convertVector = new Vector2(gridPosX,gridPosY);
		return convertVector;
	}

	/// <summary>
	/// A missing row reads as no wall, and a column past the row's end reads as no wall too. A
	/// negative column still passes the Count test and throws on the indexer.
	/// </summary>
	public bool IsHorizontalWallExistAtGridPosition (int gridPosX, int gridPosY)
	{
		if (HorizontalWall.ContainsKey (gridPosY)) {
			List<GenericWall> listRow = HorizontalWall [gridPosY];
			if (listRow.Count > gridPosX) {
				if (listRow [gridPosX] != null) {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsVerticalWallExistAtGridPosition (int gridPosX, int gridPosY)
	{
		if (VerticalWall.ContainsKey (gridPosY)) {
			List<GenericWall> listRow = VerticalWall [gridPosY];
			if (listRow.Count > gridPosX) {
				if (listRow [gridPosX] != null) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// For a straight direction, this checks the wall on that side plus the two walls flanking it.
	/// Left and Right also add the cell's top and bottom walls; Top and Bottom also add its left
	/// and right walls. Diagonals check one horizontal and one vertical wall. Any other direction
	/// value yields an empty list.
	/// </summary>
	public List<GenericWall> GetWallsTowardToDirection (Vector2 positionInBoard, WallManager.DirectionFromBoardPosition direction)
	{
		wallList.Clear ();
		gridPositionForHorizonWall.Clear ();
		gridPositionForVerticalWall.Clear ();
		if (direction == WallManager.DirectionFromBoardPosition.Left || direction == WallManager.DirectionFromBoardPosition.Right) {
			//left right
			if (direction == WallManager.DirectionFromBoardPosition.Left) {
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Left));
				
			} else {
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Right));
			}
			gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Top));
			gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Buttom));
		} else if (direction == WallManager.DirectionFromBoardPosition.Top || direction == WallManager.DirectionFromBoardPosition.Buttom) {
			//Top Buttom
			if (direction == WallManager.DirectionFromBoardPosition.Top) {
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Top));
			} else {
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Buttom));
			}
			gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Left));
			gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Right));
		} else {
			switch (direction) {
			case WallManager.DirectionFromBoardPosition.TopLeft:
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Left));
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Top));
				break;
			case WallManager.DirectionFromBoardPosition.TopRight:
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Right));
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Top));
				break;
			case WallManager.DirectionFromBoardPosition.ButtomLeft:
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Left));
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Buttom));
				break;
			case WallManager.DirectionFromBoardPosition.ButtomRight:
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Right));
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Buttom));
				break;
			}
		}
		// Horizontal matches are added before vertical ones, which fixes the order of the result.
		foreach (Vector2 position in gridPositionForHorizonWall) {
			if (IsHorizontalWallExistAtGridPosition ((int)position.x, (int)position.y)) {
				wallList.Add (getHorizonwallAtPosition ((int)position.x, (int)position.y));
			}
		}

		foreach (Vector2 position in gridPositionForVerticalWall) {
			if (IsVerticalWallExistAtGridPosition ((int)position.x, (int)position.y)) {
				wallList.Add (getVerticalwallAtPosition ((int)position.x, (int)position.y));
			}
		}
		// This is the shared scratch list, so it is cleared and refilled by the next call to
		// either query method.
		return wallList;
	}

	private GenericWall getHorizonwallAtPosition (int gridPosX, int gridPosY)
	{
		if (HorizontalWall.ContainsKey (gridPosY)) {
			if (HorizontalWall [gridPosY].Count > gridPosX) {
				return HorizontalWall [gridPosY] [gridPosX];
			}
		}
		return null;
	}

	private GenericWall getVerticalwallAtPosition (int gridPosX, int gridPosY)
	{
		if (VerticalWall.ContainsKey (gridPosY)) {
			if (VerticalWall [gridPosY].Count > gridPosX) {
				return VerticalWall [gridPosY] [gridPosX];
			}
		}
		return null;
	}

	/// <summary>
	/// Per cell and direction results of GetWallsFromDirection. Later adds or deletes are not
	/// reflected until ClearCachData replaces this dictionary.
	/// </summary>
	private Dictionary<int, List<GenericWall>> wallCached;
	public List<GenericWall> GetWallsFromDirection (Vector2 positionInBoard, WallManager.DirectionFromBoardPosition direction)
	{
		// x goes into the thousands and y into the tens, so cell (3,4) gives 3040 plus the
		// direction's integer value.
		int key = (int)(positionInBoard.x * 1000) + (int)(positionInBoard.y*10) + (int)direction;
		if(wallCached.ContainsKey(key))
		{
			return wallCached[key];
		}
		wallList.Clear ();
		gridPositionForHorizonWall.Clear ();
		gridPositionForVerticalWall.Clear ();
		// Unlike GetWallsTowardToDirection, straight directions check only the wall on that side,
		// with no flanking walls.
		if (direction == WallManager.DirectionFromBoardPosition.Left || direction == WallManager.DirectionFromBoardPosition.Right) {
			//left right
			if (direction == WallManager.DirectionFromBoardPosition.Left) {
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Left));
			} else {
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Right));
			}
		} else if (direction == WallManager.DirectionFromBoardPosition.Top || direction == WallManager.DirectionFromBoardPosition.Buttom) {
			//Top Buttom
			if (direction == WallManager.DirectionFromBoardPosition.Top) {
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Top));
			} else {
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Buttom));
			}
		} else {
			switch (direction) {
			case WallManager.DirectionFromBoardPosition.TopLeft:
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Left));
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Top));
				break;
			case WallManager.DirectionFromBoardPosition.TopRight:
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Right));
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Top));
				break;
			case WallManager.DirectionFromBoardPosition.ButtomLeft:
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Left));
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Buttom));
				break;
			case WallManager.DirectionFromBoardPosition.ButtomRight:
				gridPositionForVerticalWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Right));
				gridPositionForHorizonWall.Add (ConvertBoardPositionInToGridPosition (positionInBoard, WallManager.WallSide.Buttom));
				break;
			}
		}
		foreach (Vector2 position in gridPositionForHorizonWall) {
			if (IsHorizontalWallExistAtGridPosition ((int)position.x, (int)position.y)) {
				wallList.Add (getHorizonwallAtPosition ((int)position.x, (int)position.y));
			}
		}
		
		foreach (Vector2 position in gridPositionForVerticalWall) {
			if (IsVerticalWallExistAtGridPosition ((int)position.x, (int)position.y)) {
				wallList.Add (getVerticalwallAtPosition ((int)position.x, (int)position.y));
			}
		}
		// The cache stores a copy, but this first call returns the scratch list. A cache hit
		// instead returns the stored list itself, so callers must not modify it.
		var newList = new List<GenericWall> ();
		newList.AddRange (wallList);
		wallCached.Add (key, newList);
		return wallList;
	}

	/// <summary>
	/// Null slots are included, so the result always has 10×9 + 9×10 = 180 entries.
	/// </summary>
	public List<GenericWall> GetAllWalls ()
	{
		List<GenericWall> allWalls = new List<GenericWall> ();
		foreach (int key in this.HorizontalWall.Keys) {
			allWalls.AddRange (this.HorizontalWall [key]);
		}
		foreach (int key in this.VerticalWall.Keys) {
			allWalls.AddRange (this.VerticalWall [key]);
		}
		return allWalls;
	}

	/// <summary>
	/// Clears the first matching slot, searching horizontal rows before vertical ones, and returns
	/// right after that. A null argument does nothing.
	/// </summary>
	public void DeleteWallDataFromWallObject (GenericWall wallData)
	{
		if (wallData != null) {
			foreach (int rowIndex in HorizontalWall.Keys) {
				for (int i = 0; i < HorizontalWall[rowIndex].Count; i++) {
					if (HorizontalWall [rowIndex] [i] != null && HorizontalWall [rowIndex] [i] == wallData) {
						HorizontalWall [rowIndex] [i] = null;
						return;
					}
				}
			}
		}
		if (wallData != null) {
			foreach (int rowIndex in VerticalWall.Keys) {
				for (int i = 0; i < VerticalWall[rowIndex].Count; i++) {
					if (VerticalWall [rowIndex] [i] != null && VerticalWall [rowIndex] [i] == wallData) {
						VerticalWall [rowIndex] [i] = null;
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds the wall stored in the grid that has the same WallDirection and PositionInGrid as the
	/// argument, searching horizontal rows first. Unity's Vector2 equality is approximate. Returns
	/// null if nothing matches or the argument is null.
	/// </summary>
	public GenericWall GetUpdateWallDataBaseFromParameter(GenericWall wallData)
	{
		if (wallData != null) {
			foreach (int rowIndex in HorizontalWall.Keys) {
				GenericWall newWall = HorizontalWall [rowIndex].FirstOrDefault (h => h != null && h.WallDirection == wallData.WallDirection && h.PositionInGrid == wallData.PositionInGrid);
				if(newWall != null)
				{
					return newWall;
				}
			}
			foreach (int rowIndex in VerticalWall.Keys) {
				GenericWall newWall = VerticalWall [rowIndex].FirstOrDefault (h => h != null && h.WallDirection == wallData.WallDirection && h.PositionInGrid == wallData.PositionInGrid);
				if(newWall != null)
				{
					return newWall;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces the cache, so later GetWallsFromDirection calls rebuild their results from the
	/// current grid.
	/// </summary>
	public void ClearCachData()
	{
		wallCached = new Dictionary<int, List<GenericWall>>();
	}
}
