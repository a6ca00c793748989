/*
 * Board wall piece that holds passability flags from SetupConfig. When its grid position is set,
 * it computes a scene position from tile sizes and start offsets, and it raises z by the tile
 * layer configured for its cube type. Its update and destroy overrides do nothing.
 * IsWallReadyToDestroy polls the animator for FinishState.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GenericWall : AbstractGameObject
{
	private bool canMovePass;
	private bool isForcedropWhenMovePass;

	public GenericWall ()
	{
		CubeSprites = new List<SpriteRenderer>();
	}

	public WallManager.WallSide WallDirection { get; set; }
	
	public List<SpriteRenderer> CubeSprites { get; set; }

	public virtual Vector2 PositionInGrid {
		get {
			return boardPosition;
		}
		set {
			boardPosition = value;
			float xInScene = ConvertPositionInGridXToPositionInScene (boardPosition.x);
			float yInScene = ConvertPositionInGridYToPositionInScene (boardPosition.y);
			PositionInScene = new Vector3(xInScene, yInScene, 0);
			// Type must already be set because it selects the config. Enum.Parse throws if the
			// configured layer name is not a TileLayer member. Each layer step adds 50 to z, so
			// layer value 2 gives z = 100.
			CubeConfig config = CubeManager.inst.cubeConfigList[Type];
			TileLayer layer = (TileLayer)Enum.Parse(typeof(TileLayer), config.TileLayer);
			PositionInScene += new Vector3(0, 0, (int)layer * 50f);
		}
	}

	public void SetupConfig (bool passable, bool forceDrop)
	{
		canMovePass = passable;
		isForcedropWhenMovePass = forceDrop;
	}

	public bool IsWallPassable ()
	{
		return canMovePass;
	}

	public bool IsForceDrop ()
	{
		return isForcedropWhenMovePass;
	}

	public override void Update ()
	{
	}

	public override void Destroy ()
	{
	}

	public override void DestroyNoScore ()
	{
	}

	public override void InDirectDestroy ()
	{
	}

	public override void TriggerAnimationTransition (string trigger)
	{
		animator.SetTrigger (trigger);
	}

	public bool IsWallReadyToDestroy ()
	{
		// Returns false while the animator is missing or mid-transition, so a wall counts as ready
		// only once it has settled in FinishState.
		if (animator != null && !animator.IsInTransition (0)) {
			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("FinishState")) {
				return true;
			}
		}
		return false;
	}

	protected virtual bool IsHorizontalWall ()
	{
		return (Type == CubeType.WallHorizontal1 || Type == CubeType.WallHorizontal2);
	}

	/// <summary>
	/// Only horizontal walls get the STARTLOCATION_X offset; vertical walls sit at posX times
	/// TILE_WIDTH.
	/// </summary>
	private float ConvertPositionInGridXToPositionInScene (float posX)
	{
		float xInScene = 0;
		if (IsHorizontalWall ()) {
			xInScene = posX * AbstractGameObject.TILE_WIDTH + AbstractGameObject.STARTLOCATION_X;
		} else {
			xInScene = posX * AbstractGameObject.TILE_WIDTH;
		}
		return xInScene;
	}
	
	private float ConvertPositionInGridYToPositionInScene (float posY)
	{
		float yInScene = 0;
		if (IsHorizontalWall ()) {
			// Horizontal walls use the row above. A horizontal wall at row 3 gets y =
			// STARTLOCATION_Y minus 2 TILE_HEIGHT, while a vertical wall at row 3 gets minus 3
			// TILE_HEIGHT.
			posY--;
		}
		yInScene = AbstractGameObject.STARTLOCATION_Y - posY * AbstractGameObject.TILE_HEIGHT;
		return yInScene;
	}
}
