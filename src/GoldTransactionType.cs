/// <summary>
/// Distinguishes buying gold, at 0, from spending it, at 1.
/// </summary>
public enum GoldTransactionType
{
    BuyGold,
    SpendGold
};
