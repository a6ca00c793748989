/*
 * Serializable table of per-level recommendations, each naming one stick id and a list of stuff
 * ids.
 */
using System.Collections.Generic;

[System.Serializable]
public class ItemsRecommendation
{
    [System.Serializable]
    public class RecommendedItems
    {
        public int Level;
        public string RecommendedStick;
        public List<string> RecommendedStuff;
    }

    public List<RecommendedItems> Recommendations;
}
