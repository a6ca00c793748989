using System;
using GameScenes.Data.GameObject.Portal;

namespace GameScenes.Utils.GameObject
{
    /// <summary>
    /// Builds the board objects named in the board symbol table.
    /// </summary>
    public static class GameObjectFactory
    {
        /// <summary>
        /// objectName is the symbol table name ("PortalIn" or "PortalOut", any case); the pair id
        /// is the number after the '-' of the board symbol, e.g. "pi-3" is pair 3.
        /// </summary>
        public static GenericPortal CreatePortalObjectFromName(string objectName, string fullSymbol)
        {
            int pairId = 0;
            int dash = fullSymbol.IndexOf('-');
            if (dash >= 0)
            {
                int.TryParse(fullSymbol.Substring(dash + 1), out pairId);
            }

            switch (objectName.ToLowerInvariant())
            {
                case "portalin":
                    return new PortalIn(objectName, pairId);
                case "portalout":
                    return new PortalOut(objectName, pairId);
                default:
                    throw new ArgumentException(objectName + " is not a portal.");
            }
        }
    }
}
