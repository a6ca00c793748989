/*
 * Base for board items. It is equipable, takes one slot, and has zero charges, zero max charge and
 * zero recharge times. Unlock thresholds default to 0, tile selection defaults to on and
 * BoosterType defaults to NoBooster. Subclasses override what differs.
 */
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils;
using GameScenes.Utils.Board;
using UnityEngine;

public class Stuff : ItemWithFlow
{
	public override bool IsEquipable { get { return true; } }
	public override int SlotsRequired { get { return 1; } }
	public override int Charges { get { return 0; } }
	public override int MaxCharge { get { return 0; } }
	public override float SecondsUntilNextCharge { get { return 0; } }
	public override float SecondsPerCharge { get { return 0; } }
	public override int StarsToUnlock { get { return 0; } }
	public override int LevelToUnlock { get { return 0; } }
	public override bool RequireTileSelect { get { return true; } }
	public virtual BoosterTypeDef BoosterType { get { return BoosterTypeDef.NoBooster; } }

	/// <summary>
	/// Only records IsNew; GenericStuff extends this to build the item's flow after the base call.
	/// </summary>
	public virtual void Init(bool isNew)
	{
		IsNew = isNew;
	}
}
