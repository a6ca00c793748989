/// <summary>
/// Returns baseCubeScore plus ScoreIncrement for each cube past BaseCubeTotal; e.g. BaseCubeTotal
/// 3, increment 10, 5 cubes, base 100 gives 120.
/// </summary>
public class ComboScoreData
{
    public int BaseCubeTotal;
    public int ScoreIncrement;
    
    public ComboScoreData ()
    {
    }
    
    public int CalculateNewScore(int totalCubeInCombo, int baseCubeScore)
    {
        return baseCubeScore + ((totalCubeInCombo - BaseCubeTotal) * ScoreIncrement);
    }
}
