/*
 * Shared tile data: a tile name and scene position computed from board coordinates, per-layer mask
 * transforms, an optional portal, and per-layer cube access that subclasses override. The base
 * GetCubeData returns null, and the base SetCubeData writes into Cubes, which only subclasses
 * allocate. Main-state changes are forwarded to the Mid-layer object only.
 */
using System;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject;
using GameScenes.Data.GameObject.Portal;
using UnityEngine;

namespace GameScenes.Data.Board
{
    public abstract class GenericBoardTileData : BaseTile
    {
        public const int GLOBAL_Y_POSITION_OFFSET = -140;
        public const int GLOBAL_Y_POSITIONINBOARD_OFFSET = -10;
        public const int GLOBAL_X_POSITION_OFFSET = 25;
        public const int GLOBAL_X_POSITIONINBOARD_OFFSET = 25;

        protected GenericBoardTileData()
        {
            // One slot for each TileLayer value from 0 through Bottom.
            LayerTileMaskData = new Transform[(int)TileLayer.Bottom + 1];
            IsRandomActiveIdleEnabled = false;
        }

        public static float SNAP_COLLISION_SCALE = 0.4f;
        public static float TILE_WIDTH = Main.BOARD_TILESIZE;
        public static float TILE_HEIGHT = Main.BOARD_TILESIZE;
        /// <summary>
        /// Tile size multiplied by both the app and board scale factors.
        /// </summary>
        public static float TILE_GLOBAL_WIDTH = Main.BOARD_TILESIZE * Main.APP_SCALE * Main.BOARD_SCALE;
        public static float TILE_GLOBAL_HEIGHT = Main.BOARD_TILESIZE * Main.APP_SCALE * Main.BOARD_SCALE;
        public static int STARTLOCATION_X = Main.BOARD_STARTLOCATION_X;
        public static int STARTLOCATION_Y = Main.BOARD_STARTLOCATION_Y;

        public string TypeName{get; protected set;}
        public string TileName{ get; protected set; }
        public Transform TileMaskSceneObject{ get; set; }
        public Transform LineConnectObject{ get; set; }
        public GenericPortal PortalData{ get; set; }
        public Transform[] LayerTileMaskData{ get; set; }
        public bool IsRandomActiveIdleEnabled{ get; set; }
        
        public virtual void Update()
        {
        }
        
        public virtual GenericCube GetCubeData(TileLayer layer)
        {
            return null;
        }
        
        public virtual void SetCubeData(TileLayer layer, BaseCube cube)
        {
            // Throws if the subclass has not allocated Cubes.
            Cubes[(int)layer] = cube;
        }

        protected override Vector3 CalculateScenePosition()
        {
            // Joins the coordinates with no separator; board (2,3) gives Tile23.
            TileName = "Tile" + (int)(boardPosition.x) + "" + (int)(boardPosition.y);
            float sceneX = (boardPosition.x * TILE_WIDTH) + STARTLOCATION_X;
            float sceneY = STARTLOCATION_Y - (boardPosition.y * TILE_HEIGHT);
            Vector3 newVector = new Vector3(sceneX, sceneY, 0);
            return newVector;
        }
        
        public void ShowTileBlackMask(bool isShow)
        {
            bool isBlockToShow = false;
            if (!isBlockToShow)
            {
                // The mask renderer is enabled or disabled to match isShow.
                TileMaskSceneObject.renderer.enabled = isShow;
            }
        }
        
        public void SetMainStateToAllObjectInTile(ObjectState mainState, MonoBehaviour parentScene)
        {
            // Only the Mid layer receives the state, and only when it holds an AbstractGameObject.
            AbstractGameObject gameObject = Cubes[(int)TileLayer.Mid] as AbstractGameObject;
            if(gameObject != null)
            {
               gameObject.SetGameobjectMainState(mainState, parentScene);
            }
        }
    }
}
