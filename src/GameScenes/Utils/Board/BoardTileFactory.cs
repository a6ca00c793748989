/*
 * Turns a comma-separated board-cell symbol into tile data for one board position.
 * InitBoardTileFromSymbol finds the component whose symbol maps to a Tile entry in
 * BoardSymbolUtil's dictionary and picks the tile class from that entry's name. The normal and
 * objective builders then walk every component again to spawn cubes through CubeManager and
 * register portals with PortalManager; the normal builder also spawns walls. Random cubes are
 * drawn from a list in which each type appears GenerateChance times, so chances act as weights.
 * BoardSymbolUtil.InitialBoardSymbolData must have filled the dictionary first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GameScenes.Data;
using GameScenes.Data.Board;

namespace GameScenes.Utils.Board
{
    public static class BoardTileFactory
    {
        /// <summary>
        /// One shared generator for every random pick in this class.
        /// </summary>
        private static readonly System.Random rand = new System.Random();

        /// <summary>
        /// Components are matched here by their exact text, and the first one that names a Tile
        /// entry decides the result; a tile name outside the four listed falls back to a normal
        /// tile. Returns null when no component is a known tile symbol, for example when the cell
        /// lists only cubes.
        /// </summary>
        public static GenericBoardTileData InitBoardTileFromSymbol(string symbol, int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
        {
            string[] componentSymbols = symbol.Split(',');

            foreach (string sym in componentSymbols)
            {
                if (BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(sym))
                {
                    BoardObjectType object_type = BoardSymbolUtil.BoardSymbolDictionary[sym];
                    if (object_type != null)
                    {
                        if (object_type.DataType == BoardObjectType.ObjectType.Tile)
                        {

                            switch (object_type.Name.ToLowerInvariant())
                            {
                                case "normalboardtile":
                                    GenericBoardTileData normal_boardtile = new NormalBoardTile();
                                    // The full component array is passed on, so the builder also
                                    // sees the tile symbol itself; only Cube, Portal and Wall
                                    // entries act there.
                                    normal_boardtile = GenerateNormalBoardTileComponent(componentSymbols, positionX, positionY, cubeChanceList);
                                    return normal_boardtile;
                                case "emptyboardtile":
                                    GenericBoardTileData empty_boardtile = new EmptyBoardTile();
                                    empty_boardtile = GenerateEmptyBoardTileComponent(componentSymbols, positionX, positionY);
                                    return empty_boardtile;
                                case "emptyblockboardtile":
                                    GenericBoardTileData empty_block_boardtile = new EmptyBlockBoardTile();
                                    empty_block_boardtile = GenerateEmptyBlockBoardTileComponent(componentSymbols, positionX, positionY);
                                    return empty_block_boardtile;
                                case "objectiveboardtile":
                                    GenericBoardTileData objective_boardtile = new ObjectiveBoardTile();
                                    objective_boardtile = GenerateObjecttiveTileComponent(componentSymbols, positionX, positionY, cubeChanceList);
                                    return objective_boardtile;
                                default:
                                    GenericBoardTileData boardtile = new NormalBoardTile();
                                    boardtile = GenerateNormalBoardTileComponent(componentSymbols, positionX, positionY, cubeChanceList);
                                    return boardtile;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a weighted list by repeating each type GenerateChance times and picks a uniform
        /// index from it. Example: A with chance 3 and B with chance 1 give [A, A, A, B], so A is
        /// drawn three times in four. System.Random.Next excludes its upper bound, so a non-empty
        /// list always yields a valid index; an empty list, from no chances or all zero chances,
        /// makes the lookup throw.
        /// </summary>
        public static CubeType GenerateRandomCubeType(List<BoardData.CubeChance> cubeChanceList)
        {
            CubeType rand_cube_type;


            List<CubeType> all_type_in_level = new List<CubeType>();

            foreach (BoardData.CubeChance cube_setup in cubeChanceList)
            {
                for (int i = 0; i < cube_setup.GenerateChance; i++)
                {
                    all_type_in_level.Add((CubeType)cube_setup.Type);
                }
            }


            int available_cube_type_count = all_type_in_level.Count;

            int rand_cube_type_index = rand.Next(0, available_cube_type_count);

            rand_cube_type = all_type_in_level[rand_cube_type_index];
            return rand_cube_type;
        }

        private static NormalBoardTile GenerateNormalBoardTileComponent(string[] componentSymbol, int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
        {
            NormalBoardTile tile_data = new NormalBoardTile();
            tile_data.PositionInBoard = new Vector2(positionX, positionY);


            // Same weighting as GenerateRandomCubeType, built once per tile and shared by every
            // "randomcube" component of the cell.
            var possibleRandomCubeList = new List<CubeType>();
            foreach (BoardData.CubeChance cubeChance in cubeChanceList) {
              for (var i = 0; i < cubeChance.GenerateChance; ++i) {
                possibleRandomCubeList.Add((CubeType)cubeChance.Type);
              }
            }


            foreach (var tmp_symbol in componentSymbol)
            {
                string symbol;
                // A component containing a dash is looked up by its text up to and including the
                // first dash, so "X-2" becomes the key "X-"; the full component, suffix included,
                // still goes to the portal factory below.
                if (tmp_symbol.Contains("-")){
                    symbol = tmp_symbol.Substring(0, tmp_symbol.IndexOf('-')+1);
                }else{
                    symbol = tmp_symbol;
                }
                

                // The indexer throws KeyNotFoundException for a symbol missing from the
                // dictionary, and that exception is not caught in this method.
                BoardObjectType object_type = BoardSymbolUtil.BoardSymbolDictionary[symbol];

                if (object_type != null)
                {
                    if (object_type.DataType == BoardObjectType.ObjectType.Cube)
                    {
                        try
                        {
                            CubeType cube_type;
                            // Any other cube name must match a CubeType member name exactly,
                            // because Enum.Parse is called without ignoreCase.
                            if (object_type.Name.ToLowerInvariant() == "randomcube") {
                                var possibleCubeLength = possibleRandomCubeList.Count;
                                var index = rand.Next(0, possibleCubeLength);
                                // If it is random number is generator will crease edge case (0, possibleCubeLength)
                                // then it will out of index bound exception.
                                // We need to prevent the value of index be the same as possible list index.
                                if (index >= possibleCubeLength) {
                                    index = possibleCubeLength-1;
                                }
                                cube_type = possibleRandomCubeList[index];
                            }else{
                                cube_type = (CubeType)System.Enum.Parse(typeof(CubeType), object_type.Name);

                                
                            }
                            CubeManager.inst.SpawnCubeInTile(cube_type, tile_data);
                        }
                        catch (System.ArgumentException)
                        {
                            // Reached on an ArgumentException from the parse or the spawn; the
                            // tile is kept without that cube, and the remaining components are
                            // still processed.
                            UnityEngine.Debug.LogError(object_type.Name + " is not a member of the enumeration.");
                        }
                    }
                    else if (object_type.DataType == BoardObjectType.ObjectType.Portal)
                    {
                        // The portal is created from the full component text, then given this
                        // tile's position and attached to the tile before it is registered.
                        GameScenes.Data.GameObject.Portal.GenericPortal portal_data = GameScenes.Utils.GameObject.GameObjectFactory.CreatePortalObjectFromName(object_type.Name, tmp_symbol);
                        portal_data.PositionInBoard = tile_data.PositionInBoard;
                        tile_data.PortalData = portal_data;
                        // Any portal that is not a PortalIn is registered as a portal out.
                        if (portal_data is GameScenes.Data.GameObject.Portal.PortalIn)
                        {
                            GameScenes.Utils.GameObject.PortalManager.AddPortalIn(portal_data);
                        }
                        else
                        {
                            GameScenes.Utils.GameObject.PortalManager.AddPortalOut(portal_data);
                        }
                    }
                    else if (object_type.DataType == BoardObjectType.ObjectType.Wall)
                    {
                        // Each case passes a side and a fixed number to WallManager, with
                        // CubeManager.inst.SpawnWall as the spawner. Left and right share one
                        // number and top and bottom another, and the 1 and 2 variants differ only
                        // in those numbers. Names not listed spawn nothing.
                        switch (object_type.Name.ToLowerInvariant())
                        {
                            case "wallleft1":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, tile_data.PositionInBoard, WallManager.WallSide.Left, 41);
                                break;
                            case "wallright1":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, tile_data.PositionInBoard, WallManager.WallSide.Right, 41);
                                break;
                            case "wallupper1":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, tile_data.PositionInBoard, WallManager.WallSide.Top, 40);
                                break;
                            case "walldown1":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, tile_data.PositionInBoard, WallManager.WallSide.Buttom, 40);
                                break;
                            case "wallleft2":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, tile_data.PositionInBoard, WallManager.WallSide.Left, 43);
                                break;
                            case "wallright2":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, tile_data.PositionInBoard, WallManager.WallSide.Right, 43);
                                break;
                            case "wallupper2":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, tile_data.PositionInBoard, WallManager.WallSide.Top, 42);
                                break;
                            case "walldown2":
                                WallManager.SpawnWallInGrid(CubeManager.inst.SpawnWall, tile_data.PositionInBoard, WallManager.WallSide.Buttom, 42);
                                break;
                        }
                    }
                }
            }
            return tile_data;
        }

        /// <summary>
        /// Mirrors GenerateNormalBoardTileComponent for cubes and portals but spawns no walls, so
        /// wall components on an objective cell have no effect. The ObjectiveBoardTile is returned
        /// through the NormalBoardTile return type, which compiles only because it derives from
        /// NormalBoardTile.
        /// </summary>
        private static NormalBoardTile GenerateObjecttiveTileComponent(string[] componentSymbol, int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
        {
            ObjectiveBoardTile tile_data = new ObjectiveBoardTile();
            tile_data.PositionInBoard = new Vector2(positionX, positionY);


            var possibleRandomCubeList = new List<CubeType>();
            foreach (BoardData.CubeChance cubeChance in cubeChanceList) {
              for (var i = 0; i < cubeChance.GenerateChance; ++i) {
                possibleRandomCubeList.Add((CubeType)cubeChance.Type);
              }
            }


            foreach (var tmp_symbol in componentSymbol)
            {
                string symbol;
                // Same dash trimming as in the normal builder: the lookup key ends at the first
                // dash, and the whole component goes to the portal factory.
                if (tmp_symbol.Contains("-")){
                    symbol = tmp_symbol.Substring(0, tmp_symbol.IndexOf('-')+1);
                }else{
                    symbol = tmp_symbol;
                }
                

                // As in the normal builder, an unknown trimmed symbol throws here and is not
                // caught.
                BoardObjectType object_type = BoardSymbolUtil.BoardSymbolDictionary[symbol];

                if (object_type != null)
                {
                    if (object_type.DataType == BoardObjectType.ObjectType.Cube)
                    {

                        try
                        {
                            CubeType cube_type;
                            if (object_type.Name.ToLowerInvariant() == "randomcube") {
                                var possibleCubeLength = possibleRandomCubeList.Count;
                                var index = rand.Next(0, possibleCubeLength);
                                // If it is random number is generator will crease edge case (0, possibleCubeLength)
                                // then it will out of index bound exception.
                                // We need to prevent the value of index be the same as possible list index.
                                if (index >= possibleCubeLength) {
                                    index = possibleCubeLength-1;
                                }
                                cube_type = possibleRandomCubeList[index];
                            }else{
                                cube_type = (CubeType)System.Enum.Parse(typeof(CubeType), object_type.Name);
                            }
                            CubeManager.inst.SpawnCubeInTile(cube_type, tile_data);
                        }
                        catch (System.ArgumentException)
                        {
                            UnityEngine.Debug.LogError(object_type.Name + " is not a member of the enumeration.");
                        }
                    }
                    else if (object_type.DataType == BoardObjectType.ObjectType.Portal)
                    {
                        GameScenes.Data.GameObject.Portal.GenericPortal portal_data = GameScenes.Utils.GameObject.GameObjectFactory.CreatePortalObjectFromName(object_type.Name, tmp_symbol);
                        portal_data.PositionInBoard = tile_data.PositionInBoard;
                        tile_data.PortalData = portal_data;
                        if (portal_data is GameScenes.Data.GameObject.Portal.PortalIn)
                        {
                            GameScenes.Utils.GameObject.PortalManager.AddPortalIn(portal_data);
                        }
                        else
                        {
                            GameScenes.Utils.GameObject.PortalManager.AddPortalOut(portal_data);
                        }
                    }
                }
            }
            return tile_data;

        }

        /// <summary>
        /// Empty tiles get only their position; the component symbols are ignored, so a cube listed
        /// on an empty cell is not spawned.
        /// </summary>
        private static EmptyBoardTile GenerateEmptyBoardTileComponent(string[] componentSymbol, int positionX, int positionY)
        {
            EmptyBoardTile tile_data = new EmptyBoardTile();
            tile_data.PositionInBoard = new Vector2(positionX, positionY);
            return tile_data;
        }

        /// <summary>
        /// Like the empty tile, only the position is set, and any cubes or portals listed for the
        /// cell are ignored.
        /// </summary>
        private static EmptyBlockBoardTile GenerateEmptyBlockBoardTileComponent(string[] componentSymbol, int positionX, int positionY)
        {
            EmptyBlockBoardTile tile_data = new EmptyBlockBoardTile();
            tile_data.PositionInBoard = new Vector2(positionX, positionY);
            return tile_data;
        }
    }
}
