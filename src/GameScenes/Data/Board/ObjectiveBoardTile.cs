/*
 * Normal tile tagged ObjectiveBoardTile; the base constructor has already allocated the cube
 * array.
 */
using GameScenes.Data.GameObject.Portal;
using GameScenes.Data.GameObject;

namespace GameScenes.Data.Board
{
    public class ObjectiveBoardTile : NormalBoardTile
    {
        public ObjectiveBoardTile()
        {
            TypeName = "ObjectiveBoardTile";
        }
    }
}
