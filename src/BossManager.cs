using System.Collections.Generic;
using UnityEngine;

public class BossManager : MonoBehaviour
{
    #region MEMBER VARIABLES

	public Transform[] BossPrefabs;

	Transform bossObject;
	BossBhv boss;

    protected Dictionary<CubeType, int> objectives;

    #endregion

    #region MONOBEHAVIOUR

	public BossManager ()
	{
        objectives = new Dictionary<CubeType, int>();
		CubesRequired = 0;
	}

    #endregion
	
	void Start ()
	{
		// Only DefeatBoss levels create a boss. On other levels bossObject and boss stay null, and
		// every other member would throw.
		if ( ((TALRORALevelData)LevelDataManager.GetSelectedLevelData()).objective != TALRORALevelData.OBJECTIVE.DefeatBoss )
			return;

		foreach ( Transform bossPrefab in BossPrefabs )
		{
			BossBhv b = bossPrefab.GetComponent<BossBhv> ();
			// The first prefab whose LevelId matches the selected level is used. If none match, no
			// boss is created.
			if ( b.LevelId == LevelDataManager.GetSelectedLevelData().id )
			{
				bossObject = Instantiate ( bossPrefab, Vector3.zero, Quaternion.identity ) as Transform;
				boss = bossObject.GetComponent<BossBhv> ();
				bossObject.position = boss.PositionOffset;
				bossObject.localScale = new Vector3(boss.BossScale * Main.APP_SCALE, boss.BossScale * Main.APP_SCALE, 1f );

				if( boss.FlipX )
				{
					// if it is flip, need to flip the all sprite, the health bar
					// Scale
					bossObject.localScale = new Vector3( bossObject.localScale.x * -1f, bossObject.localScale.y, 1f );

					// set correct position for the health bar, since the bar would be flip
					Transform healthBar = bossObject.FindChild( "Health Bar" );
					// The bar is flipped back against the parent's negative x scale so it still
					// fills the right way. The x offset of 95 places it for the mirrored layout.
					healthBar.localScale = new Vector3 ( -1f, 1f, 1f );
					healthBar.localPosition = new Vector3 ( 95f, healthBar.localPosition.y, healthBar.localPosition.z );
				}
				break;
			}
		}
	}

    public int CubesRequired { get; set; }

    public CubeType[] ObstaclesTypes
    {
        get
        {
            return boss.Obstacles;
        }
    }

    public float PercentComplete
    {
        get
        {
            int collected = 0;
            foreach(var item in objectives)
            {
                collected += item.Value;
            }
            // The fraction of the required cubes collected, across all objective types. It can
            // exceed 1, and it gives Infinity or NaN while CubesRequired is 0, because float
            // division does not throw. SetProgress clamps it.
            return (float)collected / CubesRequired;
        }
    }

    /// <summary>
    /// Enable/Disable the boss animation and all elements.
    /// </summary>
    /// <param name="enable">
    /// true to boss animation show up. False to hide it.
    /// </param>
    public void EnableBoss(bool enable)
    {
        bossObject.gameObject.SetActive( enable );
    }
    
    public void SetBossPosition(Vector3 position)
    {
        bossObject.position = position + boss.PositionOffset;
    }

    public Vector3 GetBossPosition()
    {
        Vector3 pos = bossObject.position;
        pos += new Vector3 ( 0, 40*Main.APP_SCALE, 0 );
        return pos;
    }

    public void SetBossParent( Transform parentObject )
    {
        bossObject.parent = parentObject;
    }

    #region DAMAGE OBJECTIVE (Currency)

    public virtual void AddObjective( CubeType type )
    {
        // Adding a type that is already present throws. Each type must be added once after Clear.
        objectives.Add( type, 0 );
    }

    public virtual void RemoveObjective( CubeType type )
    {
        objectives.Remove( type );
    }

    public virtual void ClearObjectives()
    {
        objectives.Clear();
    }

    // check if a cube is the objectives
    public virtual bool IsObjectiveType( CubeType type )
    {
        return objectives.ContainsKey( type );
    }

    public virtual void CollectCube( CubeType type, int count )
    {
        // A type that was never added throws KeyNotFoundException. Callers check IsObjectiveType
        // first.
        int current = objectives[type];
        objectives[type] = current + count;

        // visualize boss's health bar
        boss.SetProgress( PercentComplete );
    }

    #endregion

    public virtual void Reset()
    {
        objectives.Clear();

        boss.Reset();
    }

    public virtual void AddMoreConstraint( int newConstraint )
    {
        boss.SetupNewMaxTurn( newConstraint );
    }

    #region  ATTACK ROUTINE

    public virtual void UpdateAttackRoutine ()
    {
        boss.UpdateAttackRoutine ();
    }

    public virtual bool IsBossAttacking ()
    {
        // Attacks stop counting once all objective cubes are collected. Otherwise a final match
        // during an attack would leave input blocked while the animation waits.
        return boss.IsAttacking () && PercentComplete < 1; // this weird fix! the problem is that the boss is attacking where all the damage cube is match, the PercentComplete is going to = 1 but it need to waiting the attack animation finished, and the player can not move any cube anymore.
    }

    public virtual void SkipNextAttack()
    {
        boss.SkipNextAttack();
    }

    public bool IsSkipNextAttack() 
    {
        return boss.IsSkipNextAttack();
    }

    #endregion

    #region CHARACTER ACTION

    public virtual void TriggerEnteringAnim()
    {
        boss.TriggerEntering();
    }

    public virtual void DamagedBoss()
    {
        boss.Damage();
    }

    #endregion
    
}
