/*
 * GateStarManager reads gate requirements from the LevelData/GateStarData JSON into a GateStar
 * list and looks them up by GateId. Init must run before GetGateStarById.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class GateStarData : List<GateStar>
{

}
public class GateStar
{ 
    [XmlAttribute("NumberOfStarsRequired")]
    public int NumberOfStarsRequired;

    [XmlAttribute("NumberOfStuffsRequired")]
    public int NumberOfStuffsRequired;

    [XmlAttribute("GateId")]
    public int GateId;
}

public class GateStarManager
{
    public static GateStarData gateStarData;

    public static void Init()
    {
        gateStarData = LoadGateStarData();
    }
    public static GateStarData LoadGateStarData()
    {
        var gateStarList = FileManager.LoadJson<GateStar[]>("LevelData/GateStarData");
        // A missing file logs an error and leaves gateStarData null.
        if (gateStarList == null)
        {
            Debug.LogError("GateStarData.json not found.");
            return null;
        }

        var gateStarData = new GateStarData();
        gateStarData.AddRange(gateStarList);

        return gateStarData;
    }

    public static GateStar GetGateStarById(int id)
    {
        // Returns the first gate with this id, or null when none matches.
        GateStar gateStarData = GateStarManager.gateStarData.Find(m => { return m.GateId == id; });
        return gateStarData;
    } 

   
}
