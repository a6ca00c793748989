/*
 * Defines the orange stick, a 3x3 area item in which one shared effect object serves the centre
 * and its neighbours. Each struck tile loses whatever is on its bottom layer.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes;

public class OrangeStick : GenericStick<OrangeStickFlow>
{
    public override string  Name                        { get { return Localization.T("STID0005_Name"); } }
    public override string  Description                 { get { return Localization.T("STID0005_Info"); } }
    public override string  LongDescription             { get { return Localization.T("STID0005_Lore"); } }
    public override string  IconSprite                  { get { return "Stick_Orange"; } }
    public override int     RequiredChargesToActivate   { get { return 3; } }
    public override int     SfxId                       { get { return 12; } }
}

public class OrangeStickFlow : ItemFlowSelect3x3Area
{
    /// <summary>
    /// True makes the neighbours register on the centre's effect instead of each spawning one.
    /// </summary>
    protected override bool isOneForAll { get { return true; } }
    
    protected override void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        base.onSfxStrikeCallback(boosterType, targetPositionInBoard, cubeType);

        BoardManager                    bm          = GameSceneManager.boardManager;
        GameBoard<GenericBoardTileData> board       = bm.GetGameBoard();
        GenericBoardTileData            tileData    = board[(int)targetPositionInBoard.x, (int)targetPositionInBoard.y].UserData;

        // Only the bottom layer is destroyed, with the final flag passed as false, unlike the
        // green stick's mid-layer call.
        bm.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.SpecifiedLayerOnly, TileLayer.Bottom, false);
    }
}
