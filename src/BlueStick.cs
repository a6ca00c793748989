/*
 * Defines the blue stick, whose flow lets the player pick a tile holding a plain, charge or
 * white-gem cube. It then strikes every valid tile in that row and recolours each gem-range cube
 * it hits to the picked cube's colour. A picked charge cube passes on its plain colour.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes;

public class BlueStick : GenericStick<BlueStickFlow>
{
    public override string  Name                        { get { return Localization.T("STID0006_Name"); } }
    public override string  Description                 { get { return Localization.T("STID0006_Info"); } }
    public override string  LongDescription             { get { return Localization.T("STID0006_Lore"); } }
    public override string  IconSprite                  { get { return "Stick_Blue"; } }
    /// <summary>
    /// Four charges are needed, and the flow discharges this same count from the main battery.
    /// </summary>
    public override int     RequiredChargesToActivate   { get { return 4; } }
    public override int     SfxId                       { get { return 8; } }
}

public class BlueStickFlow : ItemFlowSelectRow
{
    /// <summary>
    /// Narrows the row flow's rule, so a tile qualifies only if its mid cube is a normal cube, a
    /// charge cube or a white gem; empty tiles are rejected.
    /// </summary>
    protected override bool isValidTile(GameTile<GenericBoardTileData> gameTile)
    {
        if (!base.isValidTile(gameTile))
            return false;

        GenericBoardTileData	tileData    = gameTile.UserData;
        GenericCube				cube        = tileData.GetCubeData(TileLayer.Mid);
        bool                    naturalCube = cube != null && (cube.IsNormalCube() || cube.IsChargeCube() || cube.Type == CubeType.WhiteGem);

        return naturalCube;
    }

    /// <summary>
    /// Decides per struck tile whether recolouring applies. It differs from isValidTile: only types
    /// whose enum value lies from Amethyst through Topaz inclusive pass, so white gems and charge
    /// cubes are struck but keep their type.
    /// </summary>
    private bool CanChangeCubeColorInTile(GameTile<GenericBoardTileData> gameTile)
    {
        if (!base.isValidTile(gameTile))
            return false;

        GenericBoardTileData    tileData    = gameTile.UserData;
        GenericCube             cube        = tileData.GetCubeData(TileLayer.Mid);

        return cube != null && (int)cube.Type >= (int)CubeType.Amethyst && (int)cube.Type <= (int)CubeType.Topaz;
    }

    protected override void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        base.onSfxStrikeCallback(boosterType, targetPositionInBoard, cubeType);

        BoardManager                    bm      = GameSceneManager.boardManager;
        GameBoard<GenericBoardTileData> board   = bm.GetGameBoard();
        GameTile<GenericBoardTileData> tile     = board[(int)targetPositionInBoard.x, (int)targetPositionInBoard.y];

        if (!CanChangeCubeColorInTile(tile))
            return;

        // The colour comes from the player's chosen tile; a charge cube there is mapped to its
        // normal colour, so the row never receives charge cubes.
        CubeType                type    = selectedTile.UserData.GetCubeData(TileLayer.Mid).Type;
        if (CubeManager.IsChargeCube(type))
            type    = CubeManager.ConvertChargeCubeToNormal(type);

        // A cube already of the target type is left alone, which avoids a replace and the extra
        // delay below.
        if (tile.UserData.GetCubeData(TileLayer.Mid).Type == type)
            return;

        bm.replaceCubeInTile(tile, type, TileLayer.Mid);
        // Set only when a cube was actually replaced.
        bm.CustomCombinationDelay   = 1.0f;
    }
}
