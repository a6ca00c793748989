/*
 * Defines the small grenade item and its flow. SmallGrenade supplies Localization.T keys for its
 * texts, the Stuff_SmallGrenade icon, unlock at level 20, effect id 11 and booster type
 * SmallGrenade. SmallGrenadeFlow builds on itemFlowSelectPlus. When a strike effect lands on a
 * tile, it applies blast damage there only if that tile holds something to destroy.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;
using UnityEngine.Events;

public class SmallGrenade: GenericStuff<SmallGrenadeFlow>{
    public override string Name{
        get{
            return Localization.T("STUT2004_Name");
        }
    }
    public override string Description{
        get{
            return Localization.T("STUT2004_Info");
        }
    }
    public override string LongDescription{
        get{
            return Localization.T("STUT2004_Lore");
        }
    }
    public override string IconSprite{
        get{
            return "Stuff_SmallGrenade";
        }
    }
    public override int LevelToUnlock{
        get{
            return 20;
        }
    }

    public override int SfxId
    {
        get
        {
            return 11;
        }
    }

    public override BoosterTypeDef BoosterType
    {
        get
        {
            return BoosterTypeDef.SmallGrenade;
        }
    }
}

public class SmallGrenadeFlow :itemFlowSelectPlus
{
    /// <summary>
    /// Overridden to true; SpiritPowderFlow returns false for the same property.
    /// </summary>
    protected override bool isOneForAll
    {
        get
        {
            return true;
        }
    }

    protected bool CanDestroyTile(GameTile<GameScenes.Data.Board.GenericBoardTileData> gameTile){
        // A tile fails if it does not pass the base check or has a ShadowMinionBlocker in the mid
        // layer. Otherwise it passes when any of the top, mid, bottom or tile-bomb layers holds a
        // cube, so an empty tile is skipped.
        if( !base.isValidTile(gameTile) || HasCubeOfType(gameTile, TileLayer.Mid, CubeType.ShadowMinionBlocker) )
            return false;

        var boardTile = gameTile.UserData;
        var top = boardTile.GetCubeData( TileLayer.Top );
        var mid = boardTile.GetCubeData( TileLayer.Mid );
        var bottom = boardTile.GetCubeData( TileLayer.Bottom );
        var tileBomb = boardTile.GetCubeData( TileLayer.TileBomb );

        if( top != null || mid != null || bottom != null || tileBomb != null)
            return true;

        return false;      
    }

    protected override void onSfxStrikeCallback( STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType )
    {
        base.onSfxStrikeCallback( boosterType, targetPositionInBoard, cubeType );
		
		var boardManager = GameSceneManager.boardManager;
		var board = boardManager.GetGameBoard();
		
		var gameTile = board[ (int)targetPositionInBoard.x, (int)targetPositionInBoard.y];
		var boardTile = gameTile.UserData;

        // Blast damage goes only to tiles that pass CanDestroyTile; other struck tiles are left
        // alone.
        if( CanDestroyTile(gameTile) ){
            boardManager.destroyAllObjectInsideTile( targetPositionInBoard, BoardManager.DestroyMode.BlastDamage, TileLayer.Mid, true);
        }
    }
}
