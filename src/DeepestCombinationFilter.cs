/*
 * Gives the highest-reaching moves extra importance. Exec finds the largest To.Y in the list, then
 * adds m_PreferencePoints to every move that reaches that row.
 */
using System.Collections.Generic;
using System.Linq;

public class DeepestCombinationFilter : CombinationFilter
{

    public DeepestCombinationFilter()
    {
        m_PreferencePoints = 1;
		m_sName = "Deepest Combination Chance";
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
        var depth = Moves.Max(x => x.To.Y);

        foreach(var m in Moves)
        {
            // Ties all score. With To.Y values 3, 5 and 5, depth is 5, so both moves at 5 gain 1
            // point.
            if(m.To.Y >= depth)
            {
                m.iImportanceLevel += m_PreferencePoints;
            }
        }

        // Returns true whatever the list holds.
        return true;
    }
}
