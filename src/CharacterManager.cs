/*
 * Wraps the player character for the match-3 flow. CombineCubes chooses which animation to play
 * from the kind of match and whether the level is a boss level, and reports that choice as a
 * CharacterAction. The class also holds the damage points the character builds up, the move
 * percentage shown by the character and the equipped charge item's sprite. Coroutines wait a delay
 * and then spawn bomb-creation trail effects. The compensation variant counts the bombs it
 * launches and invokes an optional reset callback before each one. It exposes how many remain
 * unfinished as FinishCreateAnotherCompensationBomb is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScenes;
using static Inventory;

public class CharacterManager : MonoBehaviour
{
    public delegate void ResetCompensationDelegate();

    /// <summary>
    /// Optional callback, set through SetupResetCompensation, invoked before each compensation bomb
    /// trail is spawned; when null it is skipped.
    /// </summary>
    private ResetCompensationDelegate resetDelCallback;

    public Transform characterObject;
    public Transform ChargeTarget;
    public Transform CreateBombForBossPoint;

    public Transform SpawnFireBallPoint;

	CharacterBhv character;

    /// <summary>
    /// Boss-level mode is off by default and after Reset; SetLevelType turns it on, which routes
    /// target-type matches into the charge and boss-attack animations.
    /// </summary>
    bool isInBossLevel;
	bool isAlreadyChargeStick;
    private int damagePoint = 0;
    private int totalCompensationBombCreate = 0;
    private int currentCreateCompensationBomb = 0;

	public int CurrentDamagePoint
    {
        get { return damagePoint; }
        private set { damagePoint = value; }
    }

    public int TotalCompensationBomb
    {
        get { return totalCompensationBombCreate; }
    }

    /// <summary>
    /// Compensation bombs launched by the last PlayCreateBombTileSFXForMoveCompensation call minus
    /// those reported finished; 5 launched and 3 reported gives 2.
    /// </summary>
    public int TotalUnFinishCreateCompensationBomb
    {
        get { return totalCompensationBombCreate - currentCreateCompensationBomb; }
    }

	public string EquipStickName { get; private set; }

    // Use this for initialization
    private void Start ()
    {
        character = characterObject.GetComponent<CharacterBhv>();
        isInBossLevel = false;
    }

    public void SetupResetCompensation(ResetCompensationDelegate callback)
    {
        resetDelCallback = callback;
    }

    #region APP FLOW

    public virtual void Reset()
    {
        character.Reset();
        isInBossLevel = false;
    }

    /// <summary>
    /// This value is used to know whether the charater manager will play animation for win/lose or not.
    /// </summary>
    public void SetLevelType( bool isBossLevel )
    {
        isInBossLevel = isBossLevel;
    }

    #endregion

    public Vector3 GetCharacterPosition()
    {
        return characterObject.position;
    }

    #region UPDATE health bar animatin

    public void UsedMove( int moveRemaining )
    {
        // Integer percent of the level's objConfig move budget, truncated: 7 of 20 moves gives 35,
        // and 7 of 30 gives 23.
        int movePrecent = 100 * moveRemaining / GameSceneManager.inst.CurrentLevelData.objConfig;
        character.SetMove( movePrecent );
    }

    #endregion

    #region CHARATER AUDIO VISUAL, CONTROLLED BY Match3Flow SYSTEM

    public virtual CharacterAction CombineCubes (bool hasBomb, bool isTargetType, bool isBombCreate)
    {
        CharacterAction action = CharacterAction.None;
        // A boss-level target-type match counts as a boss action only when the character's state
        // allowed the animation; otherwise None is returned.
        if (isBombCreate == false)
        {
            // match combine event
            if (isInBossLevel && isTargetType)
            {
                // if it is in a boss level, need to charge stick and play another animation.
                if (character.ChargeStick())
                {
                    isAlreadyChargeStick = true;
                    action = CharacterAction.CombineBossAction;
                }
            }
            else if (hasBomb)
            {
                character.ActiveBomb();
                action = CharacterAction.ActivateBomb;
            }
            else
            {
                character.CombineCubes();
                action = CharacterAction.Combine;
            }
        }
        else
        {
            // create bomb event
            if (isInBossLevel && isTargetType)
            {
                if (character.CreateBombForBossLevel())
                {
                    isAlreadyChargeStick = true;
                    action = CharacterAction.CreateBombBossAction;
                }
            }
            else
            {
                // The normal bomb animation's result is ignored, so CreateBomb is reported even
                // when the character was not idle.
                character.CreateBombNormalLevel();
                action = CharacterAction.CreateBomb;
            }
        }
        return action;
    }

    public virtual void StopChargeAction()
    {
        // is being used when the player match the type, create a bomb, then doing nothing for a while. the charater is trigger the charge stick. this event is check the state and see if it is still waiting to fire the cube or not.
        if (isInBossLevel)
        {
            // The charged flag is cleared only when the character was actually in a charge state.
            if (character.StopChargeStick())
            {
                isAlreadyChargeStick = false;
            }
        }
    }

    #endregion

    public void AddDamage(int newValue)
    {
        // Damage points accumulate until ResetDamage, and nothing here caps them.
        CurrentDamagePoint += newValue;
    }

    public void ResetDamage()
    {
        CurrentDamagePoint = 0;
    }

    public virtual void AttackBoss ()
    {
        // only allow the character to attack stick if is in a Boss Level
        if (isInBossLevel)
        {
            character.AttackBoss();
        }
    }

    public virtual void SelectBooster()
    {
        character.SelectBooster();
    }

    public virtual void DeSelectBooster()
    {
        character.DeSelectBooster();
    }

    public virtual void TriggerEndGame(bool win)
    {
        character.EndGame(win);
        // The moves-left parameter is zeroed together with the end-game trigger.
        character.SetMoveLeft(0);
    }

    public virtual bool IsPlayingWinAnimation()
    {
        return character.IsPlayingWinAnimation();
    }

    public virtual void SetMoveLeft ( int moveLeft )
	{
		character.SetMoveLeft ( moveLeft );
	}

	public virtual void TriggerEntering()
	{
		character.Entering ();
	}

    public virtual void AddMoreConstraint()
    {
        character.ResetWhenAddNewConstraint();
    }

	public virtual void SetStickSprite ()
	{
		Item item = null;
		// Uses the first equipped rechargeable item; with none equipped, the name and sprite keep
		// their previous values.
		foreach ( Item it in InventoryManager.Instance.PlayerInventory.RechargableItems() )
		{
			if ( !it.IsEquipped )
				continue;

			item = it;
			break;
		}
		//  item will be null when user not equip any charge tool...
		if ( item == null )
			return;
		EquipStickName = item.IconSprite;
        // The in-game sprite key is the item's icon key with an _InGame suffix.
        character.stickSprite.sprite = SpriteManager.GetSpriteByKey( item.IconSprite+"_InGame", SpriteManager.Category.Item );
	}

    public enum CharacterAction
    {
        Combine,
        CreateBomb,
        ActivateBomb,
        CombineBossAction,
        CreateBombBossAction,
        ActivateBombBossAction,

        None
    }

    #region SPAWN SFX TRAIL

    public Vector3 GetStaffFlyTargetPos() {
        if ( ChargeTarget != null ) {
            return ChargeTarget.position;
        }
        // (-1, -1, -1) signals that no charge target is set.
        return new Vector3(-1f, -1f, -1f);
    }

    public void PlayCreateBombTileSFX(Vector2 originPos, List<Vector3> targetPositions, List<Vector2> targetPositionsInBoard, float delay) {
        StartCoroutine(this.playActualFxForCreateBombTile(originPos, targetPositions, targetPositionsInBoard, delay));
    }

    IEnumerator playActualFxForCreateBombTile(Vector2 originPos, List<Vector3> targetPositions, List<Vector2> targetPositionsInBoard, float delay) {
        // The delay is waited once, and all trails then spawn in the same frame.
        yield return new WaitForSeconds(delay);

        // targetPositionsInBoard must hold at least as many entries as targetPositions, matched by
        // index.
        for (int i =0; i < targetPositions.Count; i++) {
            SFXManager.inst.PlayCreateBombTrail(originPos, targetPositions[i], targetPositionsInBoard[i]);
        }
    }

    #endregion

    #region SPAWN SFX TRAIL COMPENSATION

    public void PlayCreateBombTileSFXForMoveCompensation(List<Vector2> targetBoardPositions, List<Vector3> targetGlobbalPositions, List<CubeType> types, float delay) {
        // Each call restarts the counts for a new batch of compensation bombs.
        totalCompensationBombCreate = targetBoardPositions.Count;
        currentCreateCompensationBomb = 0;
        // The spawn point is read from ChargeTarget at call time, so ChargeTarget must be set for
        // this call.
        StartCoroutine(this.playActualFxForCompensationCreateBombTile(this.ChargeTarget.position, targetBoardPositions, targetGlobbalPositions, types, delay));
    }

    public void FinishCreateAnotherCompensationBomb() {
        currentCreateCompensationBomb++;
    }

    IEnumerator playActualFxForCompensationCreateBombTile(Vector3 spawmPoint, List<Vector2> targetBoardPositions, List<Vector3> targetGlobbalPositions, List<CubeType> types, float delay) {
        yield return new WaitForSeconds(delay);

        // The reset callback runs before every trail, and the three lists are read in step by
        // index.
        for (int i = 0; i < targetBoardPositions.Count; i++) {
            if (resetDelCallback != null) {
                resetDelCallback();
            }
            SFXManager.inst.PlayCreateBombTrailForCompensation(spawmPoint, targetGlobbalPositions[i], targetBoardPositions[i], types[i]);

            yield return new WaitForSeconds(0.01f); // wait for the cube 1 pos check bomb before spawn a new compensation cube
        }
    }

    #endregion
}
