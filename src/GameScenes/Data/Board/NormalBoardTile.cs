/*
 * Tile holding one cube per layer in an array sized for every TileLayer up to Bottom; it ticks its
 * Mid-layer cube when random idles are enabled.
 */
using System;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject.Portal;
using GameScenes.Data.GameObject;


namespace GameScenes.Data.Board
{
    public class NormalBoardTile : GenericBoardTileData
    {
        public NormalBoardTile ()
        {
            Cubes = new BaseCube[(int)TileLayer.Bottom + 1];
            IsRandomActiveIdleEnabled = false;
        }
        
        public override GenericCube GetCubeData(TileLayer layer)
        {
            // The cast throws if the slot holds a BaseCube that is not a GenericCube; empty slots
            // give null.
            return (GenericCube)Cubes[(int)layer];
        }
        
        public override void SetCubeData(TileLayer layer, BaseCube cube)
        {
            base.SetCubeData(layer,cube);
        }
        
        public override void Update ()
        {
            // Ticks the Mid cube only when random idles are on, the Top layer is empty and Mid is
            // occupied; the constructor leaves random idles off.
            if (Cubes == null || !IsRandomActiveIdleEnabled || Cubes[(int)TileLayer.Top] != null || Cubes[(int)TileLayer.Mid] == null)
            {
                return;
            }
            
            GenericCube objectOnCube = (GenericCube)Cubes[(int)TileLayer.Mid];
            objectOnCube.Update();
        }
    }
}
