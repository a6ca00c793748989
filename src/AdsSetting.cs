/// <summary>
/// An entry of AdsLoaderSetting.adsSettings (XML data); no field of it is read by the game.
/// </summary>
public class AdsSetting
{
}
