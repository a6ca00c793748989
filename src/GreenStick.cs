/*
 * Defines the green stick, a 3x3 area item in which one shared effect object serves the centre and
 * its neighbours. When the effect reaches a tile that is free on the top layer and holds a normal
 * or charge cube, the cube's value goes up by one and the mid layer of that tile is then
 * destroyed.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;

public class GreenStick : GenericStick<GreenStickFlow>
{
    public override string  Name                        { get { return Localization.T("STID0001_Name"); } }
    public override string  Description                 { get { return Localization.T("STID0001_Info"); } }
    public override string  LongDescription             { get { return Localization.T("STID0001_Lore"); } }
    public override string  IconSprite                  { get { return "Stick_Green"; } }
    public override int     RequiredChargesToActivate   { get { return 2; } }
    public override int     SfxId                       { get { return 22; } }
}

public class GreenStickFlow : ItemFlowSelect3x3Area
{
    /// <summary>
    /// True makes the centre tile play the single effect and each neighbour be registered onto it
    /// instead of spawning its own.
    /// </summary>
    protected override bool isOneForAll { get { return true; } }

    protected override void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        base.onSfxStrikeCallback(boosterType, targetPositionInBoard, cubeType);

        BoardManager                    bm              = GameSceneManager.boardManager;
        GameBoard<GenericBoardTileData> board           = bm.GetGameBoard();
        GenericBoardTileData            tileData        = board[(int)targetPositionInBoard.x, (int)targetPositionInBoard.y].UserData;
        GenericCube                     topCube         = tileData.GetCubeData(TileLayer.Top);

		// The base call above has already decremented the pending-strike count, so returning early
		// still lets the flow finish.
		if (topCube != null) // ignore when occupied
            return;

        GenericCube             cube            = tileData.GetCubeData(TileLayer.Mid);
        // Read as cube == null || (not normal && not charge), since && binds tighter than ||; any
        // other cube type, such as a gem or blocker, is skipped.
        if (cube == null || CubeManager.IsNormalCube(cube.Type) == false && CubeManager.IsChargeCube(cube.Type) == false)
            return;

        // The value is raised before the destroy call, so that call sees the incremented cube.
        cube.IncrementValue(1);
        bm.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.SpecifiedLayerOnly, TileLayer.Mid, true);
    }
}
