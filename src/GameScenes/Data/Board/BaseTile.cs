/*
 * Base for board tiles. It stores a board position and recomputes the local scene position through
 * the subclass whenever that position is set. It then turns the local position into a global one
 * using the parent's scale and offset. Cubes are held in an array indexed by layer, which only
 * subclasses allocate.
 */
using System.Collections;
using System.Collections.Generic;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject;
using GameScenes.Data.GameObject.Portal;
using UnityEngine;

namespace GameScenes.Data.Board
{
    public abstract class BaseTile
    {
        protected Vector2 boardPosition;
        protected BaseCube[] Cubes;
        
        public float ParentGlobalPositionX{ get; set; }
        public float ParentGlobalPositionY{ get; set; }
        public float ParentScale{ get; set; }
        public Vector3 PositionInScene{ get; set; }
        public Vector3 GlobalPositionInScene{ get; set; }
        public Transform TileSceneObject{ get; set; }
        
        public Vector2 PositionInBoard
        {
            get
            {
                return boardPosition;
            }
            set
            {
                boardPosition = value;
                PositionInScene = CalculateScenePosition();
            }
        }
        
        public void SetupGlobalPositionBaseFromParent()
        {
            // Call after PositionInBoard and the Parent fields are set. Example: local (100,-50),
            // scale 0.5, parent (10,20) gives (60,-5,0).
            GlobalPositionInScene = new Vector3((PositionInScene.x * ParentScale) + ParentGlobalPositionX, (PositionInScene.y * ParentScale) + ParentGlobalPositionY, 0);
        }
        
        public bool HasCubeData()
        {
            return Cubes != null;
        }

		/// <summary>
		/// Yields every slot, empty ones as null; with no array the first MoveNext throws, so check
		/// HasCubeData first.
		/// </summary>
		public System.Collections.IEnumerable CubesData()
		{
			foreach(var cube in Cubes)
				yield return cube;
		}
        
        protected abstract Vector3 CalculateScenePosition();
    }
}
