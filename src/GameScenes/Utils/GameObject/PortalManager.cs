using System.Collections.Generic;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Portal;
using UnityEngine;

namespace GameScenes.Utils.GameObject
{
    /// <summary>
    /// Keeps the portal pairs of the loaded board, keyed by pair id, and writes the board message
    /// that moves a cube from a portal entry to its exit.
    /// </summary>
    public static class PortalManager
    {
        private static Dictionary<int, GenericPortal> portalInList = new Dictionary<int, GenericPortal>();
        private static Dictionary<int, GenericPortal> portalOutList = new Dictionary<int, GenericPortal>();

        /// <summary>
        /// Warp messages for the board: From is PORTAL_MANAGER, EventType is WarpIn and Data is
        /// [exit position, (int)cube type, pair id].
        /// </summary>
        public static List<MessageData> OutputMessageList { get; private set; }

        static PortalManager()
        {
            OutputMessageList = new List<MessageData>();
        }

        public static void InitPortalManager()
        {
            portalInList = new Dictionary<int, GenericPortal>();
            portalOutList = new Dictionary<int, GenericPortal>();
            OutputMessageList = new List<MessageData>();
        }

        public static void AddPortalIn(GenericPortal portal)
        {
            portalInList[portal.PortalPairId] = portal;
        }

        public static void AddPortalOut(GenericPortal portal)
        {
            portalOutList[portal.PortalPairId] = portal;
        }

        public static Vector2? GetPortalOutPosition(int pairId)
        {
            GenericPortal portal;
            if (portalOutList.TryGetValue(pairId, out portal))
            {
                return portal.PositionInBoard;
            }
            return null;
        }

        public static Vector2? GetPortalInPosition(int pairId)
        {
            GenericPortal portal;
            if (portalInList.TryGetValue(pairId, out portal))
            {
                return portal.PositionInBoard;
            }
            return null;
        }

        /// <summary>
        /// Queues the warp of a cube of the given type to the exit of the pair. False, with nothing
        /// queued, when the pair has no exit or the exit tile cannot take a cube now.
        /// </summary>
        public static bool WarpCubeOut(List<List<GenericBoardTileData>> tileList, int pairId, CubeType type)
        {
            Vector2? exit = GetPortalOutPosition(pairId);
            if (!exit.HasValue)
            {
                return false;
            }
            int x = (int)exit.Value.x;
            int y = (int)exit.Value.y;
            if (y < 0 || y >= tileList.Count || x < 0 || x >= tileList[y].Count)
            {
                return false;
            }
            NormalBoardTile exitTile = tileList[y][x] as NormalBoardTile;
            if (exitTile == null || exitTile.GetCubeData(TileLayer.Mid) != null)
            {
                return false;
            }

            MessageData message = new MessageData();
            message.From = MessageDefinition.PORTAL_MANAGER;
            message.To = MessageDefinition.BOARD_MANAGER;
            message.EventType = (int)GenericPortal.PortalEventType.WarpIn;
            message.Data = new List<object> { exit.Value, (int)type, pairId };
            OutputMessageList.Add(message);
            return true;
        }

        public static void ClearMessageData()
        {
            OutputMessageList.Clear();
        }
    }
}
