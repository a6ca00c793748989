using System.Text;

/// <summary>
/// Drop-rate AI: counts what lies on the board and bends the base drop chance of each cube type
/// towards what the level still needs. Chances are kept in arrays indexed by cube type value.
/// </summary>
public class BoardAnalyzer<T> where T : class
{
	private GameBoard<T> board;
	private int[] cubeTypes = new int[0];
	private float[] baseChance = new float[0];
	private float[] adjustedChance = new float[0];
	private int[] countOnBoard = new int[0];
	private int totalCubesOnBoard;
	private int totalHoldingTiles;

	public void Init(GameBoard<T> gameBoard, int[] types, float[] chancePercent)
	{
		board = gameBoard;
		cubeTypes = (int[])types.Clone();
		baseChance = (float[])chancePercent.Clone();
		for (int i = 0; i < baseChance.Length; i++)
		{
			// An all-zero drop list divides by zero in the caller and leaves NaN.
			if (float.IsNaN(baseChance[i]))
			{
				baseChance[i] = 0f;
			}
		}
		adjustedChance = (float[])baseChance.Clone();
		countOnBoard = new int[baseChance.Length];
	}

	/// <summary>
	/// Counts the combinable cubes of each type on the board.
	/// </summary>
	public void Analyze(GameBoard<T>.GetCubeTypeDelegate getType, GameBoard<T>.CanHoldCubeInTileDelegate canHold, GameBoard<T>.IsEmptyTileDelegate isEmpty, GameBoard<T>.IsCubeCombinableDelegate isCombinable)
	{
		countOnBoard = new int[baseChance.Length];
		totalCubesOnBoard = 0;
		totalHoldingTiles = 0;
		if (board == null)
		{
			return;
		}
		foreach (GameTile<T> tile in board.AllTilesByRow())
		{
			if (!canHold(tile))
			{
				continue;
			}
			totalHoldingTiles++;
			if (isEmpty(tile) || !isCombinable(tile))
			{
				continue;
			}
			int type = getType(tile);
			if (type >= 0 && type < countOnBoard.Length)
			{
				countOnBoard[type]++;
				totalCubesOnBoard++;
			}
		}
	}

	/// <summary>
	/// Sets the adjusted chance of one type. A goal that lags behind the share of moves already
	/// used gets a higher chance, one that is ahead a lower one; a type that already covers more
	/// of the board than its base share is held back.
	/// </summary>
	public void AdjustDropChance(int cubeType, int totalMovesAvailable, int movesUsed, int totalNeeded, int remainingGoal, DropAISettings settings)
	{
		if (cubeType < 0 || cubeType >= baseChance.Length)
		{
			return;
		}
		if (settings == null)
		{
			settings = new DropAISettings();
		}

		float movesLeftFraction = totalMovesAvailable > 0 ? 1f - (float)movesUsed / totalMovesAvailable : 1f;
		float goalLeftFraction = totalNeeded > 0 ? (float)remainingGoal / totalNeeded : 0f;
		movesLeftFraction = clamp(movesLeftFraction, 0f, 1f);
		goalLeftFraction = clamp(goalLeftFraction, 0f, 1f);
		float multiplier = 1f + (goalLeftFraction - movesLeftFraction) * settings.GoalLagWeight;

		if (totalCubesOnBoard > 0)
		{
			float expectedShare = baseChance[cubeType] / 100f;
			float boardShare = (float)countOnBoard[cubeType] / totalCubesOnBoard;
			multiplier *= 1f + (expectedShare - boardShare) * settings.BoardBalanceWeight;
		}

		adjustedChance[cubeType] = baseChance[cubeType] * clamp(multiplier, settings.MinMultiplier, settings.MaxMultiplier);
	}

	public float[] GetAdjustedDropChance()
	{
		return adjustedChance;
	}

	private static float clamp(float value, float min, float max)
	{
		return value < min ? min : (value > max ? max : value);
	}

	public override string ToString()
	{
		var text = new StringBuilder();
		text.Append("cubes " + totalCubesOnBoard + " / tiles " + totalHoldingTiles + "\n");
		for (int i = 0; i < cubeTypes.Length; i++)
		{
			int type = cubeTypes[i];
			if (type < 0 || type >= baseChance.Length || baseChance[type] <= float.Epsilon)
			{
				continue;
			}
			text.Append((CubeType)type + ": " + baseChance[type].ToString("0.0") + "% -> " + adjustedChance[type].ToString("0.0") + "% (" + countOnBoard[type] + " on board)\n");
		}
		return text.ToString();
	}
}
