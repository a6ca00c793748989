/*
 * Gives the moves with the largest uiCount extra importance by adding m_PreferencePoints to each
 * of them.
 */
using System.Collections.Generic;
using System.Linq;

public class LongestCombinationFilter: CombinationFilter
{
    public LongestCombinationFilter()
    {
        // This is worth twice the depth filter's single point, so when both filters run, length
        // outweighs depth.
        m_PreferencePoints = 2;
		m_sName = "Longest Combination Chance";
		m_Chance = 100.0f;
    }

    public override string Name
    {
        get
        {
            return m_sName;
        }
        set
        {
            m_sName = value;
        }
    }

    public override float Chance
    {
        get
        {
            return m_Chance;
        }

        set
        {
            m_Chance = value;
        }
    }

    public override bool Exec(List<GameBoard<UnityEngine.Transform>.PossibleMove> Moves)
    {
        var depth = Moves.Max(x => x.uiCount);

        foreach (var m in Moves)
        {
            // Tied counts all gain points. With counts 3, 4 and 4, both moves with 4 get +2.
            if (m.uiCount >= depth)
            {
                m.iImportanceLevel += m_PreferencePoints;
            }
        }
        return true;
    }
}
