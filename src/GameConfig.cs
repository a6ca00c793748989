/// <summary>
/// The game's tuning values.
/// </summary>
public class GameConfig
{
	private static GameConfig _inst;

	public static GameConfig inst
	{
		get
		{
			if (_inst == null)
			{
				_inst = new GameConfig();
			}
			return _inst;
		}
	}

	// Hearts a player can hold, and with the PlusMaxHeart permanent booster.
	public int HeartSlot = 5;
	public int ExtraTicketSlot = 8;
	// Gold for each heart bought back.
	public int CostPerHeartRefill = 10;
	// Minutes before a heart can be sent to the same friend again.
	public int SentHeartToFriendCountDown = 24 * 60;
	// Seconds the board waits once a level is decided before the result is sent.
	public float EndGameDelay = 1f;
	// A test mode: a released path that combines spends no move and is then put back.
	public bool IsForceCombine = false;

	// Gold for each map piece (star) still missing at a gate, and the most a gate can cost.
	public int MapPiecePrice = 20;
	public int MaxMapPiecesPrice = 100;

	public int GetMapPiecePrice(int missingPieces)
	{
		if (missingPieces <= 0)
		{
			return 0;
		}
		return System.Math.Min(missingPieces * MapPiecePrice, MaxMapPiecesPrice);
	}
}
