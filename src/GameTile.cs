/// <summary>
/// One cell of a GameBoard. The board hands out the same instance for a cell every time, so
/// tiles can be kept in lists and compared by reference.
/// </summary>
public class GameTile<T>
{
	public GameTile(uint x, uint y)
	{
		X = x;
		Y = y;
		TargetX = x;
		TargetY = y;
	}

	/// <summary>
	/// Column, from the left.
	/// </summary>
	public uint X { get; private set; }

	/// <summary>
	/// Row, from the top.
	/// </summary>
	public uint Y { get; private set; }

	/// <summary>
	/// Destination of a pending fall or slide, set before the board's move callback runs.
	/// </summary>
	public uint TargetX { get; set; }

	public uint TargetY { get; set; }

	public T UserData { get; set; }

	public override string ToString()
	{
		return X + "," + Y;
	}
}
