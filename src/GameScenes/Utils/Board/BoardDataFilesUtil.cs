/*
 * Loads a board level from an XML file in the app bundle and turns it into a BoardData. The result
 * holds a grid of tile data, the raw symbol grid, cube chance lists and time bomb settings.
 * LoadBoardDataFromFile resets the portal manager, loads the document, passes it to
 * ConvertXmlDocToBoardData and then builds the cube pool. Conversion reads the root's first three
 * children by position and the optional elements by name. It cuts the grid text into at most 9
 * rows of at most 9 lowercased symbols and asks BoardTileFactory for a tile per symbol. Both
 * public methods catch any exception, return null and leave its message in ErrorMessage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Globalization;
using GameScenes.Data.Board;
using GameScenes.Utils.GameObject;

namespace GameScenes.Utils.Board
{
	public static class BoardDataFilesUtil
	{
	    /**************************
        * Members
        **************************/
		
		public static string ErrorMessage { get; private set; }

        /**************************
         * Public API
         **************************/
        public static BoardData LoadBoardDataFromFile(string boardName, out List<List<string>> boardSymbolList)
        {
            // Assigned first so the out parameter has a value even when the method returns early
            // through the catch block.
            boardSymbolList = null;
            BoardData boardData = new BoardData();

            // Runs on every call before any tile is built from symbols, even when the file then
            // fails to load.
            PortalManager.InitPortalManager();

            try
            {
                // For a boardName of "Level1" this asks for "BoardData/Level1.xml" from the app
                // bundle.
                string filePath = "BoardData/" + boardName + ".xml";
                XmlDocument xmlDoc = XML.LoadAppBundleXmlDocument(filePath);

                // A missing document is not an error here: the method returns the empty BoardData
                // created above, without a cube pool, rather than null.
                if (xmlDoc != null)
                {
                    // A conversion failure returns null, and GenerateCubePool is then called on
                    // null; the resulting exception lands in the catch below.
                    boardData = BoardDataFilesUtil.ConvertXmlDocToBoardData(xmlDoc, out boardSymbolList);

                    // generate the cube pool
                    boardData.GenerateCubePool();
                }

                return boardData;
            }
            catch (System.Exception e)
            {
                ErrorMessage = e.Message;
                return null;
            } // try
        } // LoadBoardDataFromFile()

        public static BoardData ConvertXmlDocToBoardData(XmlDocument xmlDoc, out List<List<string>> boardSymbolList)
        {
            boardSymbolList = null;
            BoardData boardData = new BoardData();

            try
            {
                // The root is taken as the document's second top-level node, so the file needs a
                // node such as the XML declaration before it. Id and name are the root's first and
                // second children by position, so reordering the elements breaks parsing.
                boardData.BoardId = System.Convert.ToInt32(xmlDoc.ChildNodes[1].ChildNodes[0].InnerXml);
                boardData.BoardName = xmlDoc.ChildNodes[1].ChildNodes[1].InnerXml;

                XmlElement randomCubeNode = xmlDoc.ChildNodes[1]["RandomCubeType"];
                XmlElement dropCubeNode = xmlDoc.ChildNodes[1]["DropCubeType"];
                // TimeBombChange is optional; without it the board gets an empty list rather than
                // null.
                if (xmlDoc.ChildNodes[1]["TimeBombChange"] != null)
                {
                    XmlElement timeBombChangeNode = xmlDoc.ChildNodes[1]["TimeBombChange"];
                    boardData.TimeBombChange = ConvertTimeBombChangeToList(timeBombChangeNode);
                }
                else
                {
                    boardData.TimeBombChange = new List<float>();
                }

                // The raw grid must be the root's third child; its inner text is cut into rows and
                // symbols below.
                string rawBoardData = xmlDoc.ChildNodes[1].ChildNodes[2].InnerXml;

                boardSymbolList = ConvertRawBoardDataToList(rawBoardData);
                List<List<GenericBoardTileData>> tileList = new List<List<GenericBoardTileData>>();

                // A missing RandomCubeType or DropCubeType element gives null here, which the
                // helpers turn into default lists for cube types 0 to 6.
                boardData.RandomCubeChanceList = ConvertRandomCubeChanceToList(randomCubeNode);
                boardData.DropCubeChanceList = ConvertDropCubeChanceToList(dropCubeNode);

                if (xmlDoc.ChildNodes[1]["TimeBombCountDown"] != null)
                {
                    boardData.TimeBombCountDown = System.Convert.ToInt32(xmlDoc.ChildNodes[1]["TimeBombCountDown"].InnerXml);
                    // The countdown is also pushed into the CubeManager singleton, so
                    // CubeManager.inst must exist before conversion.
                    CubeManager.inst.TimeBombCountDown = boardData.TimeBombCountDown;
                }
                else
                {
                    // Without the element the singleton is reset to 0 so a value from a previous
                    // board does not carry over, while boardData keeps its own default.
                    CubeManager.inst.TimeBombCountDown = 0;
                }

                if (xmlDoc.ChildNodes[1]["BombSpawnMultiple"] != null)
                {
                    // Parsed in the invariant culture so "1.5" reads the same on any device
                    // locale; a missing element means a multiple of 1.
                    boardData.BombSpawnMultiple = System.Convert.ToSingle(xmlDoc.ChildNodes[1]["BombSpawnMultiple"].InnerXml, CultureInfo.InvariantCulture);
                }
                else
                {
                    boardData.BombSpawnMultiple = 1;
                }

                // Row index i is passed as the y coordinate and column index j as x, so the symbol
                // at row 2, column 5 becomes tile (5, 2).
                for (int i = 0; i < boardSymbolList.Count; i++)
                {
                    Debug.LogWarning("Line " + i + " : ");
                    List<GenericBoardTileData> tileDataList = new List<GenericBoardTileData>();
                    for (int j = 0; j < boardSymbolList[i].Count; j++)
                    {
                        GenericBoardTileData tileData = BoardTileFactory.InitBoardTileFromSymbol(boardSymbolList[i][j], j, i, boardData.RandomCubeChanceList);
                        // Symbols for which the factory returns null are skipped, so a tile row
                        // can be shorter than its symbol row and list index need not equal column.
                        if (tileData != null)
                            tileDataList.Add(tileData);
                    } // for j
                    tileList.Add(tileDataList);
                } // for i

                boardData.TileList = tileList;

                return boardData;
            }
            catch (System.Exception e)
            {
                // Any exception, including a malformed number or a CubeType name that Enum.Parse
                // cannot match, ends here and yields null.
                ErrorMessage = e.Message;
                Debug.LogError(e.StackTrace);
                return null;
            } // try
        } // ConvertXmlDocToBoardData()

        /**************************
         * Utils & Helper API
         **************************/
        /**
         * Convert raw board string to a list of symbol rows.
         */
        private static List<List<string>> ConvertRawBoardDataToList(string data)
        {
            List<List<string>> boardSymbolList = new List<List<string>>();

            // must replace tab, avoid tab inside xml
            data = data.Replace("\t", string.Empty);

            // RemoveEmptyEntries drops blank lines, such as the line break right after the opening
            // tag, so row 0 is the first line with content.
            string[] symbolList = data.Split(new string[] { "\n", "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < symbolList.Length; i++)
            {
                // Lines after the ninth are ignored, capping the grid at 9 rows.
                if (i < 9)
                {
                    string symbols = symbolList[i];
                    List<string> symbolDataList = new List<string>();

                    string[] symbol = symbols.Split('|');
                    if (symbol.Length > 0)
                    {
                        for (int j = 0; j < symbol.Length; j++)
                        {
                            // Symbols after the ninth in a row are dropped; "A|b|c" becomes "a",
                            // "b", "c" after lowercasing.
                            if (j < 9)
                            {
                                symbolDataList.Add(symbol[j].ToLowerInvariant());
                            }
                        } // for j
                    }

                    boardSymbolList.Add(symbolDataList);
                }
            }
            return boardSymbolList;
        } // ConvertRawBoardDataToList()

        /// <summary>
        /// Each child's text is one symbol. Known symbols map through the symbol dictionary's Name
        /// to a CubeType with chance 1. Unknown symbols are still added with their default Type and
        /// GenerateChance. With no element, seven entries for types 0 to 6 each get chance 1.
        /// </summary>
        private static List<BoardData.CubeChance> ConvertRandomCubeChanceToList(XmlElement nodeList)
        {
            List<BoardData.CubeChance> randomCubeChanceList = new List<BoardData.CubeChance>();

            if (nodeList != null)
            {
                foreach (XmlElement node in nodeList.ChildNodes)
                {
                    BoardData.CubeChance randomCubeChance = new BoardData.CubeChance();
                    randomCubeChance.Symbol = node.InnerText;
                    if (BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(randomCubeChance.Symbol))
                    {
                        CubeType cubeType = (CubeType)Enum.Parse(typeof(CubeType), BoardSymbolUtil.BoardSymbolDictionary[randomCubeChance.Symbol].Name);
                        randomCubeChance.Type = (int)cubeType;

                        // set all random cube have chance of generate by 1
                        randomCubeChance.GenerateChance = 1;
                    }
                    randomCubeChanceList.Add(randomCubeChance);
                }
            }
            else
            {
                for (int i = 0; i <= 6; i++)
                {
                    BoardData.CubeChance randomCubeChance = new BoardData.CubeChance();

                    CubeType cubeType = (CubeType)i;

                    string symbol = BoardSymbolUtil.GetSymbolFromObjectname(cubeType.ToString());
                    randomCubeChance.Symbol = symbol;
                    randomCubeChance.Type = i;
                    randomCubeChance.GenerateChance = 1;

                    randomCubeChanceList.Add(randomCubeChance);
                }
            }

            return randomCubeChanceList;
        } // ConvertRandomCubeChanceToList()

        /// <summary>
        /// Each child holds a symbol as its first child and an integer chance as its second, by
        /// position. With no element, types 0 to 6 each get chance 14, so seven equal shares.
        /// </summary>
        private static List<BoardData.CubeChance> ConvertDropCubeChanceToList(XmlElement nodeList)
        {
            List<BoardData.CubeChance> dropCubeChanceList = new List<BoardData.CubeChance>();

            if (nodeList != null)
            {
                foreach (XmlElement node in nodeList.ChildNodes)
                {
                    BoardData.CubeChance dropCubeChance = new BoardData.CubeChance();
                    dropCubeChance.Symbol = node.ChildNodes[0].InnerText;
                    // A non-integer chance throws here and makes the whole board conversion return
                    // null.
                    dropCubeChance.GenerateChance = System.Convert.ToInt32(node.ChildNodes[1].InnerText);
                    if (BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(dropCubeChance.Symbol))
                    {
                        CubeType cubeType = (CubeType)Enum.Parse(typeof(CubeType), BoardSymbolUtil.BoardSymbolDictionary[dropCubeChance.Symbol].Name);
                        dropCubeChance.Type = (int)cubeType;
                    }
                    dropCubeChanceList.Add(dropCubeChance);
                } // foreach node
            }
            else
            {
                for (int i = 0; i <= 6; i++)
                {
                    BoardData.CubeChance dropCubeChance = new BoardData.CubeChance();

                    CubeType cubeType = (CubeType)i;

                    string symbol = BoardSymbolUtil.GetSymbolFromObjectname(cubeType.ToString());

                    dropCubeChance.Symbol = symbol;
                    dropCubeChance.Type = i;
                    dropCubeChance.GenerateChance = 14;

                    dropCubeChanceList.Add(dropCubeChance);

                }
            }

            return dropCubeChanceList;
        } // ConvertDropCubeChanceToList()

        /// <summary>
        /// Each child's text is parsed as a float in the invariant culture, so a decimal point
        /// is expected whatever the device locale.
        /// </summary>
        private static List<float> ConvertTimeBombChangeToList(XmlElement nodeList)
        {
            // An absent node or one with no children gives an empty list.
            List<float> timeBombChange = new List<float>();
            if (nodeList != null)
            {
                foreach (XmlElement node in nodeList.ChildNodes)
                {
                    timeBombChange.Add(Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture));
                }
            }
            return timeBombChange;
        }
	}
}
