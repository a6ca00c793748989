/*
 * Grants a large number of battery charges after the player confirms the item. OnConfirmCallback
 * plays the large battery GUI effect, registers it under the item's SfxId and hooks
 * onSfxStrikeCallback, so the charges arrive only on the strike.
 */
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class LargeBatteryFlow : ItemWithConfirmPopupFlow
{
    protected virtual int ChargesToAdd
    {
        get
        {
            return 20;
        }
    }

    protected override void OnConfirmCallback()
    {
        base.OnConfirmCallback();

        var t = GUIManager.inst.PlayLargeBatteryFx();
        SFXManager.inst.RegisterStuffFXTileData(t, (STUFF_FX_TYPE)item.SfxId, Vector3.zero);
        SFXManager.inst.SetupOnStuffFxStrikeCallBack(onSfxStrikeCallback);
    }

    protected override void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        base.onSfxStrikeCallback(boosterType, targetPositionInBoard, cubeType);

        // The same 20 charges go to the inventory's main battery and to the GUI's stick charges.
        InventoryManager.Instance.AddChargesToMainBattery(ChargesToAdd);
        GUIManager.inst.AddStickCharges(ChargesToAdd);
    }
}
