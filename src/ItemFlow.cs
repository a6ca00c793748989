/*
 * Base state machine shared by every usable item flow, with Activate, WaitForInput and Resolve
 * states. Init wires the per-state update and transition delegates. ProcessInput, called from
 * outside, stores the touch and looks up the tile while the flow waits. Entering Activate
 * highlights every tile that passes isValidTile, and entering Resolve turns that highlighting off.
 * Resolve counts exitDelay down and then spends the item through DischargeOrConsumeItem, which
 * subclasses also call when they end Resolve by their own rules.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes;

public class ItemFlow : BoosterFlow
{
    /// <summary>
    /// Item that owns this flow, set once by Init; it supplies the effect id, selection rule and
    /// spending behaviour.
    /// </summary>
    protected Inventory.Item    item;
    /// <summary>
    /// Seconds left in Resolve before the item is spent; reset to 2 on each activation, so at 60
    /// frames per second Resolve lasts about 120 updates.
    /// </summary>
    protected float             exitDelay;
    protected bool              receivedInput;

    /// <summary>
    /// Null until a touch arrives in WaitForInput; may stay null if the touch hit no tile.
    /// </summary>
    protected GameTile<GenericBoardTileData>    selectedTile;
    protected Vector2                           lastTouchInput;
    protected Ray                               lastRayInput;
    protected Vector2?                          lastSwipeDirInput;

    /// <summary>
    /// Must run before the flow is activated, since the state delegates are registered only here;
    /// WaitForInput has no transition delegate.
    /// </summary>
    public void Init(Inventory.Item _item)
    {
        item = _item;
        SetUpdateDelegate(updateActivate, (uint)ItemState.Activate);
        SetUpdateDelegate(updateWaitForInput, (uint)ItemState.WaitForInput);
        SetUpdateDelegate(updateResolve, (uint)ItemState.Resolve);
        SetTransitionDelegate(transitionToActivate, (uint)ItemState.Activate);
        SetTransitionDelegate(transitionToResolve, (uint)ItemState.Resolve);
    }

    /// <summary>
    /// The last touch, ray and swipe are always stored, even outside WaitForInput, but the flag and
    /// tile lookup happen only while waiting. It returns true when the touch resolved to a tile,
    /// whether or not that tile is valid.
    /// </summary>
    public bool ProcessInput(Vector2 touch, Ray ray, Vector2? swipeDir = null)
    {
        lastTouchInput      = touch;
        lastRayInput        = ray;
        lastSwipeDirInput   = swipeDir;

        if (CurrentState.Id != (uint)ItemState.WaitForInput)
            return false;
        
        receivedInput   = true;
        BoardManager bm = GameSceneManager.boardManager;
        selectedTile  = bm.GetTile(touch, ray, swipeDir);

        return (selectedTile) != null;
    }

    protected virtual void transitionToActivate(GameFlow.State fromState)
    {
        GameBoard<GenericBoardTileData> board = GameSceneManager.boardManager.GetGameBoard();
        GameSceneManager.boardManager.SetShowingValidTargetMode(true);
        GameSceneManager.inst.SetEnableTimeCountForItemPanelHighlight(false);

        // First pass marks valid tiles in the board manager's item data; note the call takes row
        // (Y) before column (X).
        foreach (GameTile<GenericBoardTileData> tile in board.AllTilesByRow())
            if (isValidTile(tile))
                GameSceneManager.boardManager.SetItemValidTileData((int)tile.Y, (int)tile.X, true);

        // Second pass redraws every tile's border, passing false for invalid tiles so that stale
        // valid markers are cleared.
        foreach (GameTile<GenericBoardTileData> tile in board.AllTilesByRow())
        {
            if (isValidTile(tile))
            {
                tile.UserData.TileSceneObject.GetComponent<BorderTileRender>().RenderValidTargetBorder(tile.UserData, true);
            }
            else
            {
                tile.UserData.TileSceneObject.GetComponent<BorderTileRender>().RenderValidTargetBorder(tile.UserData, false);
            }
        }
    }

    protected virtual void transitionToResolve(GameFlow.State fromState)
    {
        GameSceneManager.boardManager.SetShowingValidTargetMode(false);
    }
    
    /// <summary>
    /// Resets selection and input so a reused flow does not act on a previous touch, then moves
    /// straight on to WaitForInput.
    /// </summary>
    protected virtual GameFlow.State updateActivate()
    {
        selectedTile    = null;
        receivedInput   = false;
        exitDelay       = 2f;

        return GetState((uint)ItemState.WaitForInput);
    }

    protected virtual GameFlow.State updateWaitForInput()
    {
        // Items that need no tile go straight to Resolve without any touch.
        if (!item.RequireTileSelect)
            return GetState((uint)ItemState.Resolve);

        if (!receivedInput)
            return GetState((uint)ItemState.WaitForInput);

        // A touch on an invalid or missing tile returns null, the same value updateResolve returns
        // when it finishes, rather than waiting for another touch.
        return isValidTile(selectedTile) ? GetState((uint)ItemState.Resolve) : null;
    }

    protected virtual bool isValidTile(GameTile<GenericBoardTileData> gameTile)
    {
        // Baseline rule: only normal board tiles qualify, and a tile whose mid cube is the boss is
        // excluded.
        return  gameTile != null && (gameTile.UserData is NormalBoardTile) &&
                !isBossTile(gameTile);
    }

    private bool isBossTile(GameTile<GenericBoardTileData> gameTile)
    {
        GenericBoardTileData    tileData    = gameTile.UserData;
        if (!(tileData is NormalBoardTile))
            return false;

        GenericCube             cube        = tileData.GetCubeData(TileLayer.Mid);
        return cube != null && cube.Type == CubeType.Boss;
    }

    /// <summary>
    /// Unlike isValidTile, this does not check gameTile for null, so callers must pass a real tile.
    /// </summary>
    protected bool HasCubeOfType(GameTile<GenericBoardTileData> gameTile, TileLayer tileLayer, CubeType cubeType)
    {
        GenericBoardTileData    tileData    = gameTile.UserData;
        GenericCube             cube        = tileData.GetCubeData(tileLayer);
        return cube != null && cube.Type == cubeType;
    }

    protected virtual GameFlow.State updateResolve()
    {
        exitDelay -= Time.deltaTime;
        if (exitDelay > 0)
            return GetState((uint)ItemState.Resolve);

        DischargeOrConsumeItem();

        return null;
    }

    /// <summary>
    /// Rechargeable items take the first branch even if they are also consumable. The cast requires
    /// any rechargeable item reaching here to be a Stick. Collective events are sent and saved
    /// before the GUI is updated.
    /// </summary>
    protected void DischargeOrConsumeItem()
    {
        if (item.IsRechargable)
        {
            item.Discharge();

            Stick s = (Stick)item;
            InventoryManager.Instance.DischargeMainBattery(s.RequiredChargesToActivate);
            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.StickChargeSpent, item.Id, 1);
            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalChargeSpentInGame, string.Empty, 1);
            // The per-level total counts the stick's full charge cost, while the stick event above
            // counts one use.
            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalChargeSpentOnLevel, GameSceneManager.inst.CurrentLevelData.id.ToString(), s.RequiredChargesToActivate);
            CollectiveManager.SaveCollectiveData();

            GUIManager.inst.DischargedStick();
            GUIManager.inst.DefineReadyChargeAndUseChargeAnalytic(s.Id, s.RequiredChargesToActivate, false);
        }
        else if (item.IsConsumable)
        {
            item.Consume();

            InventoryManager.Instance.ConsumeItem(item);
            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.StuffSpent, item.Id, 1);
            CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalStuffSpentInGame, string.Empty, 1);
            CollectiveManager.SaveCollectiveData();

            GUIManager.inst.ConsumeStuff();
            GUIManager.inst.DefineReadyStuff(item.Id, false);
        }
    }
}
