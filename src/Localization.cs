/*
 * A component that sets itself as inst on Start and loads the en-US text resources. It then
 * exposes static text lookup, the culture and the font chosen from fontList with its matching size
 * multiplier.
 */
using System;
using System.Globalization;
using UnityEngine;

[AddComponentMenu("Data/Localization")]
public class Localization : MonoBehaviour {
    static public Localization inst;
   
    /// <summary>
    /// Localization file to load.
    /// </summary>

    static public string code = "default";
    public static bool forceCopy = true;

    /// <summary>
    /// All the localized text.
    /// </summary>

    static LocalizationResources _res;
    static public LocalizationResources res { get { return _res; } }
    /// <summary>
    /// Returns null until resources have been loaded.
    /// </summary>
    static public String T(string key) { return _res!=null? _res.GetTextByName(key): null;}

    static public bool CheckFieldName(string key) { return _res != null ? _res.IsFieldExist(key) : false; }

    public Font[] fontList;
	public float[] fontSizeMultipliers;
	public static CultureInfo ci;
    /// <summary>
    /// Currently used font.
    /// </summary>

    static public Font font;
    static public float fontSizeMultiplier;

	public void Start()
    {
		inst = this;

		Init("en-US");
	}
	
	public void Init(string code = "en-US") 
    {
        // GetDefaultLanguageCode has only a default case, so "default" always becomes "en-US".
        if (code == "default")
            code = GetDefaultLanguageCode(Application.systemLanguage.ToString());

		string res = FileManager.LoadAppFile("LocalizationResources/" + code + ".xml");
		// A missing file gives empty resources and code "en-US". The culture below is still built
		// from the requested code.
		if (res != string.Empty) 
        {
			Localization.code = code;
			_res = XML.DeserializeObject<LocalizationResources>(res);
		} 
        else 
        {
			_res = new LocalizationResources();
            Localization.code = "en-US";
		}

		ci = CultureInfo.CreateSpecificCulture(code);

		font = null;
		if (!string.IsNullOrEmpty(_res.FontName)) 
        {
			// The multiplier is read at the same index as the matching font, so
			// fontSizeMultipliers must be at least as long as fontList.
			font = Array.Find(fontList, delegate(Font f) 
            {
			    return f.name == _res.FontName;
			});

			if (font) 
            {
				int index = Array.IndexOf(fontList, font);
				fontSizeMultiplier = fontSizeMultipliers[index];
            }
        }

		// Falls back to the first font, so fontList must not be empty.
		if (font == null)
        {
            font = fontList[0];
			fontSizeMultiplier = fontSizeMultipliers[0];
		}
    }

	/// <summary>
	/// Writes the resources to a user file and makes them current; font, multiplier and culture are
	/// not recomputed.
	/// </summary>
	public static void SaveResource(string code = "en-US", LocalizationResources r = null)
	{
		if(r == null)
			r = new LocalizationResources();

		string data = XML.SerializeObject(r);
        FileManager.SaveUserFile("LocalizationResources/" + code + ".xml", data);

		_res = r;
	}
	
	static private string GetDefaultLanguageCode(string defaultLanguage) 
    {
		switch(defaultLanguage.ToLower()) 
        {
            default: return "en-US";
		}
	}
}
