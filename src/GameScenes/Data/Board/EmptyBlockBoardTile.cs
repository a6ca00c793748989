/*
 * Tile that only sets its TypeName and allocates no cube array, so HasCubeData is false.
 */
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject;

namespace GameScenes.Data.Board
{
    public class EmptyBlockBoardTile : GenericBoardTileData
    {
        public EmptyBlockBoardTile ()
        {
            TypeName = "EmptyBlockBoardTile";
        }
    }
}
