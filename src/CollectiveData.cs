/*
 * Describes the collectible definitions: each CollectiveTypeData groups CollectEventData entries
 * under an Id and an event type. An event Id is found from its Value. IsHasId tells whether an
 * event Id parses as an integer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectiveData : ICollectiveData
{
    public List<CollectiveTypeData> CollectiveTypeList { get; set; }
}

public class CollectiveTypeData
{
    public string Id { get; set; }
    public string Name { get; set; }
    public CollectiveEventDefinition.EventDataType Type { get; set; }

    public List<CollectEventData> CollectEventDataList { get; set; }

    public string GetCollectEventIdByValue(string value)
    {
        // Returns an empty string when no event has this Value; otherwise the first matching
        // event's Id.
        if (CollectEventDataList.FindIndex(e => e.Value == value) == -1) return string.Empty;
        return CollectEventDataList.Find(e => e.Value == value).Id;
    }
}

public class CollectEventData
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Value { get; set; }

    /// <summary>
    /// Only integer-parsable Ids count, so "7" gives true and "A7" gives false.
    /// </summary>
    public bool IsHasId()
    {
        int id;
        bool canParse = int.TryParse(Id, out id);
        return canParse;
    }
}
