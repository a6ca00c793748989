/*
 * Builds a static lookup from board symbols to BoardObjectType entries, read from the bundled
 * BoardSymbolReference.xml. InitialBoardSymbolData must run before BoardTileFactory reads
 * BoardSymbolDictionary. GetSymbolFromObjectname maps an object name back to its symbol by
 * scanning the stored values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

using GameScenes.Data;

namespace GameScenes.Utils.Board
{
    public static class BoardSymbolUtil
    {
        private static bool _isInit = false;
        public static bool IsInstantiate
        {
            get
            {
                return _isInit;
            }
            private set
            {
                _isInit = value;
            }
        }
        public static Dictionary<string, BoardObjectType> BoardSymbolDictionary { get; private set; }

        public static bool InitialBoardSymbolData()
        {
            // The dictionary is replaced at the start, so a reload drops earlier entries, and
            // IsInstantiate stays false until the whole document has been read.
            IsInstantiate = false;
            BoardSymbolDictionary = new Dictionary<string, BoardObjectType>();
            try
            {
                XmlDocument doc = XML.LoadAppBundleXmlDocument("BoardSymbolReference.xml");
                if (doc != null)
                {
                    // ChildNodes[1] takes the document's second top-level node as the item list.
                    XmlNode items = doc.ChildNodes[1];
                    foreach (XmlNode i in items.ChildNodes)
                    {
                        if (i["Name"] != null)
                        {
                            string tmp_name = i["Name"].InnerXml;
                            // Entries are keyed by their Symbol text. An entry is skipped when its
                            // Name text already exists as a key, and a repeated Symbol makes Add
                            // throw.
                            if (!BoardSymbolDictionary.ContainsKey(tmp_name))
                            {
                                string tmp_symbol = i["Symbol"].InnerXml;
                                string tmp_type = i.Attributes["TypeName"].Value;
                                BoardObjectType new_content = new BoardObjectType();
                                // Matching is case-insensitive; a TypeName outside these five
                                // leaves DataType at its default value.
                                switch (tmp_type.ToLowerInvariant())
                                {
                                    case "boardtile":
                                        new_content.DataType = BoardObjectType.ObjectType.Tile;
                                        break;
                                    case "cube":
                                        new_content.DataType = BoardObjectType.ObjectType.Cube;
                                        break;
                                    case "obstacle":
                                        new_content.DataType = BoardObjectType.ObjectType.Obstacle;
                                        break;
                                    case "portal":
                                        new_content.DataType = BoardObjectType.ObjectType.Portal;
                                        break;
                                    case "wall":
                                        new_content.DataType = BoardObjectType.ObjectType.Wall;
                                        break;
                                }
                                new_content.Name = tmp_name;
                                new_content.Symbol = tmp_symbol;
                                BoardSymbolDictionary.Add(tmp_symbol, new_content);
                            }
                        }
                    }
                }
                // A null document still counts as success and leaves the dictionary empty.
                IsInstantiate = true;
                return true;
            }
            catch
            {
                // Any exception, such as a missing Symbol element or TypeName attribute, returns
                // false with IsInstantiate still false and the dictionary holding only the entries
                // read so far.
                return false;
            }
        }

        /// <summary>
        /// If not found return empty string
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetSymbolFromObjectname(string name)
        {
            // Names are compared case-insensitively, and the first match in dictionary order wins.
            string result = String.Empty;
            foreach (string key in BoardSymbolDictionary.Keys)
            {
                BoardObjectType symbol_content = BoardSymbolDictionary[key];
                if (symbol_content.Name.ToLowerInvariant() == name.ToLowerInvariant())
                {
                    return symbol_content.Symbol;
                }
            }
            return result;
        }
    }
}
