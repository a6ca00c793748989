using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;

/// <summary>
/// The creeping blocker: once the board has settled after a move it jumps on a plain or charged cube
/// next to it and eats it. A stun makes it skip its next turn; sleeping powder puts it to sleep
/// through the next move. Either way it skips eating meanwhile.
/// An attack runs: wind-up, jump (IsJumping; the board moves it to the target), eat (IsWaitingToEat
/// ends), landing (Land, IsLanded) and done (IsAttackingDone).
/// </summary>
public class EaterShadowMinionBehaviour : ShadowMinionBehaviour
{
	private const float JUMP_DELAY = 0.3f;
	// As long as the board takes to move the eater onto its target.
	private const float JUMP_TIME = 0.5f;
	private const float LAND_TIME = 0.3f;

	private GenericBoardTileData boardTile;
	private Func<Vector2, int, List<Vector2>> getSurroundPositionAtDistance;
	// The wake calls (one a move) that end the stun.
	private int stunWakeCallsLeft;
	private bool isJumping;
	private bool isAttackingDone = true;

	public bool IsWaitingToEat { get; private set; }
	public bool IsLanded { get; private set; }

	/// <summary>
	/// The next turn is this move's while the board has yet to take it (a blast), else the next move's
	/// (a stick between moves), whose wake call comes before its turn.
	/// </summary>
	public void PutMinionToStun(bool isTurnTaken)
	{
		stunWakeCallsLeft = isTurnTaken ? 2 : 1;
		SetTrigger("stun");
	}

	public override void WakeUpMinion()
	{
		base.WakeUpMinion();
		if (stunWakeCallsLeft > 0 && --stunWakeCallsLeft == 0)
		{
			SetTrigger("wakeup");
		}
	}

	public bool IsSleeping()
	{
		return isSleeping || stunWakeCallsLeft > 0;
	}

	public void SetupBoardTile(GenericBoardTileData tile)
	{
		boardTile = tile;
	}

	public void SetupShadowMinionCallback(Func<Vector2, int, List<Vector2>> getSurroundPositions)
	{
		getSurroundPositionAtDistance = getSurroundPositions;
	}

	/// <summary>
	/// The tiles beside the eater's tile (not diagonal), in random order. Nothing unless this object
	/// is the creeping blocker of the tile it was given.
	/// </summary>
	public IEnumerable<Vector2> GetEatingTargetTile()
	{
		if (boardTile == null || getSurroundPositionAtDistance == null)
		{
			yield break;
		}

		GenericCube cube = boardTile.GetCubeData(TileLayer.Mid);
		if (cube == null || cube.Type != CubeType.CreepingBlocker || cube.SceneObject != transform)
		{
			yield break;
		}

		Vector2 centre = boardTile.PositionInBoard;
		List<Vector2> targets = getSurroundPositionAtDistance(centre, 1).FindAll(p => Mathf.Abs(p.x - centre.x) + Mathf.Abs(p.y - centre.y) == 1f);
		while (targets.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, targets.Count);
			Vector2 target = targets[index];
			targets.RemoveAt(index);
			yield return target;
		}
	}

	public void Attack()
	{
		IsWaitingToEat = true;
		IsLanded = false;
		isJumping = false;
		isAttackingDone = false;
		SetTrigger("attack");
		StartCoroutine(jump());
	}

	private IEnumerator jump()
	{
		yield return new WaitForSeconds(JUMP_DELAY);
		isJumping = true;
		yield return new WaitForSeconds(JUMP_TIME);
		IsWaitingToEat = false;
	}

	public bool IsJumping()
	{
		return isJumping;
	}

	public void Land()
	{
		IsLanded = true;
		isJumping = false;
		SetTrigger("land");
		StartCoroutine(finishAttack());
	}

	private IEnumerator finishAttack()
	{
		yield return new WaitForSeconds(LAND_TIME);
		isAttackingDone = true;
	}

	public bool IsAttackingDone()
	{
		return isAttackingDone;
	}
}
