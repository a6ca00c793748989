/*
 * Grants battery charges after the player confirms the item. OnConfirmCallback plays the small
 * battery GUI effect, registers it with SFXManager under the item's SfxId cast to STUFF_FX_TYPE,
 * and hooks onSfxStrikeCallback, so the charges arrive only when that effect strikes.
 */
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class BatteryFlow : ItemWithConfirmPopupFlow
{
    protected virtual int ChargesToAdd
    {
        get
        {
            return 2;
        }
    }

    protected override void OnConfirmCallback()
    {
        base.OnConfirmCallback();

        var t = GUIManager.inst.PlaySmallBatteryFx();
        SFXManager.inst.RegisterStuffFXTileData(t, (STUFF_FX_TYPE)item.SfxId, Vector3.zero);
        SFXManager.inst.SetupOnStuffFxStrikeCallBack(onSfxStrikeCallback);
    }

    protected override void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        base.onSfxStrikeCallback(boosterType, targetPositionInBoard, cubeType);

        // The same ChargesToAdd value, 2 here, goes to the inventory's main battery and to the
        // GUI's stick charges.
        InventoryManager.Instance.AddChargesToMainBattery(ChargesToAdd);
        GUIManager.inst.AddStickCharges(ChargesToAdd);
    }
}
