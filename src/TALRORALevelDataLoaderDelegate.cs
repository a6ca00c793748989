using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class TALRORALevelDataLoaderDelegate
{
    public static List<LevelData> LoadLevelDataPack()
    {
        string levelDataPack = FileManager.LoadAppFile("LevelData/LevelDataPack.xml");
        // An empty or missing pack, or a failed parse, returns null.
        if (levelDataPack != string.Empty)
        {
            // This lines is used when level xml defined in old version.
            // For backwark compatibilty, we need to add moveLimitationConfig 
            // which xml which defined in old version. Added code simply change moveLimitationConfig to 
            // default values when it will undefined
            List<TALRORALevelData> talroraLevelDatas = XML.DeserializeObject<List<TALRORALevelData>>(levelDataPack);
            if (talroraLevelDatas != null)
            {
                foreach (TALRORALevelData talroraLevelData in talroraLevelDatas)
                {
                    // Only values left at -1 are changed.
                    if (talroraLevelData.moveLimitationConfig == -1)
                    {
                        if (talroraLevelData.moveLimitation == TALRORALevelData.LIMITATION_CONSTRAINT.TileLimitation)
                        {
                            talroraLevelData.moveLimitationConfig = TALRORALevelData.DEFAULT_TILE_LIMITATION;
                        }
                        else if (talroraLevelData.moveLimitation == TALRORALevelData.LIMITATION_CONSTRAINT.AreaLimitation)
                        {
                            talroraLevelData.moveLimitationConfig = TALRORALevelData.DEFAULT_AREA_LIMITATION;
                        }
                        else if (talroraLevelData.moveLimitation == TALRORALevelData.LIMITATION_CONSTRAINT.TimeLimitation)
                        {
                            talroraLevelData.moveLimitationConfig = TALRORALevelData.DEFAULT_TIME_LIMITATION;
                        }
                    }
                }

                // Up-casts each entry so callers get the base LevelData list.
                return talroraLevelDatas.ConvertAll<LevelData>((m) =>
                {
                    return m as LevelData;
                });
            }
        }
        return null;
    }
}
