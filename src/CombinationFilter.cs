using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for Combination filters
/// </summary>
public abstract class CombinationFilter: MonoBehaviour
{
    /// <summary>
    /// Percentage in 0..100; each filter exposes it through Chance, and the shown filters default
    /// to 100.
    /// </summary>
    [Range(0, 100)]
    public float m_Chance = 0.0f;
    public int m_PreferencePoints = 0; //+points for selecting

	protected string m_sName;


    public abstract string Name
    {
        get;
        set;
    }

    public abstract float Chance
    {
        get;
        set;
    }

    /// <summary>
    /// Adds importance to chosen moves in place; the shown filters always return true.
    /// </summary>
    public abstract bool Exec(List<GameBoard<Transform>.PossibleMove> Moves);

}
