/*
 * Keeps the boosters chosen for each level ID in a static collection, stored in a user file as
 * XML. LoadData must run first, because the get and save methods use selectedBoosterData without a
 * null check. Each save updates or adds the level's entry, then serializes the whole collection to
 * the file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class SelectedBoosterUtil
{
    public static SelectedBriefBoosterDatas selectedBoosterData;
    const string SELECTEDBOOSTERDATA = "SelectedBoosterData.xml";
    public static void LoadData()
    {
        string data = FileManager.LoadUserFile(SELECTEDBOOSTERDATA);
        if (data != string.Empty)
        {
            selectedBoosterData = XML.DeserializeObject<SelectedBriefBoosterDatas>(data);
        }
        else
        {
            selectedBoosterData = new SelectedBriefBoosterDatas();
        }
    }
    public static List<BoosterTypeDef> GetSelectedBoosterFromLevelID(int levelID)
    {
        return selectedBoosterData.GetBriefBoosterFromLevelID(levelID);
    }
    public static void SaveSelectedBooster(int LevelID, List<BoosterTypeDef> types)
    {
        selectedBoosterData.AddSelectedBriefBoosterData(LevelID, types);
        string data = XML.SerializeObject(selectedBoosterData);
        FileManager.SaveUserFile(SELECTEDBOOSTERDATA, data);
    }
}
public class SelectedBriefBoosterData
{
    public int LevelID;
    public List<BoosterTypeDef> SelectedBoosterList;

    public SelectedBriefBoosterData()
    {
        SelectedBoosterList = new List<BoosterTypeDef>();
    }
    public void SetUpLevel(int level, List<BoosterTypeDef> BoosterList)
    {
        LevelID = level;
        // Copying before Clear matters when BoosterList is this same SelectedBoosterList, for
        // example a list from GetBriefBoosterFromLevelID passed back in. Clearing first would
        // empty the source and store nothing.
        var copy = new List<BoosterTypeDef>(BoosterList);
        SelectedBoosterList.Clear();
        SelectedBoosterList.AddRange(copy);
    }
}
public class SelectedBriefBoosterDatas
{
    public List<SelectedBriefBoosterData> SelectedBoosterDataList;

    public SelectedBriefBoosterDatas()
    {
        SelectedBoosterDataList = new List<SelectedBriefBoosterData>();
    }
    public void AddSelectedBriefBoosterData(int levelID, List<BoosterTypeDef> booster)
    {

        // Updates or adds by LevelID: an existing entry is overwritten in place, otherwise a new
        // one is appended. So this method never creates a second entry for a level.
        SelectedBriefBoosterData selected = SelectedBoosterDataList.FirstOrDefault(b => b.LevelID == levelID);
        if (selected != null)
        {
            selected.SetUpLevel(levelID, booster);
        }
        else
        {
            selected = new SelectedBriefBoosterData();
            selected.SetUpLevel(levelID, booster);
            SelectedBoosterDataList.Add(selected);
        }
    }
    public List<BoosterTypeDef> GetBriefBoosterFromLevelID(int level)
    {
        var selected = SelectedBoosterDataList.FirstOrDefault(b => b.LevelID == level);
        if (selected != null)
        {
            // Returns the stored list itself, so the caller's edits reach the file on the next
            // save. For a level with no entry, a new empty list is returned and not stored.
            return selected.SelectedBoosterList;
        }
        else
        {
            return new List<BoosterTypeDef>();
        }
    }    
}
