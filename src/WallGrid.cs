using System.Collections.Generic;

/// <summary>
/// Walls by board cell. A wall sits between two cells, so it is stored on both: the Left wall of
/// (x, y) is also the Right wall of (x - 1, y) when that cell is on the grid.
/// </summary>
public class WallGrid<T> where T : class
{
	private WallData<T>[,] cells = new WallData<T>[0, 0];

	private int width;
	private int height;

	public void CreateGrid(int w, int h)
	{
		width = w;
		height = h;
		cells = new WallData<T>[w, h];
		for (int x = 0; x < w; x++)
		{
			for (int y = 0; y < h; y++)
			{
				cells[x, y] = new WallData<T>();
			}
		}
	}

	private bool isInside(int x, int y)
	{
		return x >= 0 && y >= 0 && x < width && y < height;
	}

	public void AddWall(Wall.Dir dir, int x, int y, T data)
	{
		setWall(dir, x, y, data);
		Wall.Dir opposite;
		int ox;
		int oy;
		Wall.GetOppositeWall(dir, x, y, out opposite, out ox, out oy);
		setWall(opposite, ox, oy, data);
	}

	private void setWall(Wall.Dir dir, int x, int y, T data)
	{
		if (!isInside(x, y))
		{
			return;
		}
		cells[x, y].Walls |= dir;
		cells[x, y].SetUserData(dir, data);
	}

	public bool HasWall(Wall.Dir dir, int x, int y)
	{
		return isInside(x, y) && dir != Wall.Dir.None && (cells[x, y].Walls & dir) == dir;
	}

	public T GetUserData(Wall.Dir dir, int x, int y)
	{
		if (!HasWall(dir, x, y))
		{
			return null;
		}
		return cells[x, y].UserData[Wall.DirToIndex(dir)];
	}

	public void RemoveWall(Wall.Dir dir, int x, int y)
	{
		if (dir == Wall.Dir.None)
		{
			return;
		}
		clearWall(dir, x, y);
		Wall.Dir opposite;
		int ox;
		int oy;
		Wall.GetOppositeWall(dir, x, y, out opposite, out ox, out oy);
		clearWall(opposite, ox, oy);
	}

	private void clearWall(Wall.Dir dir, int x, int y)
	{
		if (!isInside(x, y))
		{
			return;
		}
		cells[x, y].Walls &= ~dir;
		cells[x, y].SetUserData(dir, null);
	}

	/// <summary>
	/// Each wall once, even though it is stored on both of its cells.
	/// </summary>
	public IEnumerable<T> AllWallObjects()
	{
		var seen = new HashSet<T>();
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				foreach (T data in cells[x, y].UserData)
				{
					if (data != null && seen.Add(data))
					{
						yield return data;
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds the first cell and side holding data. refCount is how many cell sides hold it (1 at
	/// the board edge, 2 between cells) and lastCount how many are left after that side is removed
	/// with RemoveWall (always 0, since RemoveWall clears both). Returns Wall.Dir.None, with x and
	/// y at -1, when data is not in the grid.
	/// </summary>
	public Wall.Dir GetWallCoordinate(T data, out int x, out int y, out int refCount, out int lastCount)
	{
		x = -1;
		y = -1;
		refCount = 0;
		lastCount = 0;
		Wall.Dir found = Wall.Dir.None;
		Wall.Dir[] sides = { Wall.Dir.Left, Wall.Dir.Right, Wall.Dir.Top, Wall.Dir.Bottom };
		for (int cy = 0; cy < height; cy++)
		{
			for (int cx = 0; cx < width; cx++)
			{
				foreach (Wall.Dir side in sides)
				{
					if (HasWall(side, cx, cy) && ReferenceEquals(GetUserData(side, cx, cy), data))
					{
						refCount++;
						if (found == Wall.Dir.None)
						{
							found = side;
							x = cx;
							y = cy;
						}
					}
				}
			}
		}
		return found;
	}
}
