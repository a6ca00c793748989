// Stand-in for the maker's in-house SDK: a player's data kept in one XML user file of the account's folder.
using System;

/// <summary>
/// The data of the user file "&lt;AccountId&gt;/&lt;name&gt;", read on first use and again when the account or
/// the data folder changes; a missing file gives new data, which onLoad may set up.
/// </summary>
public class AccountFile<T> where T : new()
{
    readonly string name;
    readonly Action<T> onLoad;
    T data;
    string loadedFrom;

    public AccountFile(string name, Action<T> onLoad = null)
    {
        this.name = name;
        this.onLoad = onLoad;
    }

    string Path { get { return PPLSDK.AccountId + "/" + name; } }

    public T Data
    {
        get
        {
            string file = UnityEngine.Application.persistentDataPath + "/" + Path;
            if (loadedFrom != file)
            {
                loadedFrom = file;
                string xml = FileManager.LoadUserFile(Path);
                data = string.IsNullOrEmpty(xml) ? new T() : XML.DeserializeObject<T>(xml);
                if (onLoad != null)
                    onLoad(data);
            }
            return data;
        }
    }

    public void Save()
    {
        FileManager.SaveUserFile(Path, XML.SerializeObject(Data));
    }
}
