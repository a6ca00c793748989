/*
 * Flow for items used without choosing a tile: activation either shows a confirmation popup or,
 * when SkipDialog is set, goes straight to the confirm handler. The flow then stays in
 * WaitForInput until cancel or an effect strike sets stateEnded. It never enters Resolve, so the
 * item is spent only in onSfxStrikeCallback.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes;

public class ItemWithConfirmPopupFlow : ItemFlow
{
    public bool     SkipDialog                      { set; get; }

    private bool    stateEnded                      = false;

    #region Callbacks
    /// <summary>
    /// Always false, so no tile is highlighted as a target when this flow activates.
    /// </summary>
    protected override bool isValidTile(GameTile<GenericBoardTileData> gameTile)
    {
        return false;
    }
    #endregion

    #region States
    /// <summary>
    /// Unlike the base, this does not reset selectedTile, receivedInput or exitDelay.
    /// </summary>
    protected override GameFlow.State updateActivate()
    {
        stateEnded  = false;

        if (!SkipDialog)
            spawnConfirmationPopup();
        else
            OnConfirmCallback();

        return GetState((uint)ItemState.WaitForInput);
    }

    protected override GameFlow.State updateWaitForInput()
    {
        // Returning null once stateEnded is set ends the flow straight from WaitForInput.
        return stateEnded ? null : GetState((uint)ItemState.WaitForInput);
    }
    #endregion

    #region Callable
    protected virtual void spawnConfirmationPopup()
    {
        Transform   t           = PopupManager_uGUI.inst.SpawnPopup("ConsumeConfirmationPopup").transform;
        // The popup's buy and close buttons route to this flow's confirm and cancel handlers; the
        // false flag is the value passed when setting them up.
        t.gameObject.GetComponent<ConsumeConfirmationPopup>().SetOnBuyCallback(OnConfirmCallback, false);
        t.gameObject.GetComponent<ConsumeConfirmationPopup>().SetOnCloseCallback(onCancelCallback, false);
        t.gameObject.GetComponent<ConsumeConfirmationPopup>().SetItem(item.IconSprite, InventoryManager.Instance.GetItemPrice(item));
        t.gameObject.GetComponent<ConsumeConfirmationPopup>().SetText(item.Name, item.Description, "USE");
    }

    /// <summary>
    /// With SkipDialog set there is no popup, so the handler returns before looking one up.
    /// </summary>
    protected virtual void OnConfirmCallback()
    {
        if (SkipDialog)
            return;

        Transform   t           = PopupManager_uGUI.inst.GetPopup("ConsumeConfirmationPopup").transform;
        // The same callbacks are passed again with the flag set to true.
        t.gameObject.GetComponent<ConsumeConfirmationPopup>().SetOnBuyCallback(OnConfirmCallback, true);
        t.gameObject.GetComponent<ConsumeConfirmationPopup>().SetOnCloseCallback(onCancelCallback, true);
    }

    protected virtual void onCancelCallback()
    {
        if (SkipDialog)
            return;

        Transform   t           = PopupManager_uGUI.inst.GetPopup("ConsumeConfirmationPopup").transform;
        t.gameObject.GetComponent<ConsumeConfirmationPopup>().SetOnBuyCallback(OnConfirmCallback, true);
        t.gameObject.GetComponent<ConsumeConfirmationPopup>().SetOnCloseCallback(onCancelCallback, true);

        // Cancelling ends the flow without spending the item.
        stateEnded  = true;
    }

    protected virtual void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        // The item is spent here, before callbacks are unbound and the flow is allowed to end.
        DischargeOrConsumeItem();
        SFXManager.inst.UnbindAllCallBack();
        stateEnded  = true;
    }
    #endregion
}
