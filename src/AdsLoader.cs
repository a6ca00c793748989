/// <summary>
/// An entry of AdsLoaderSetting.adsLoaderList (XML data); no field of it is read by the game.
/// </summary>
public class AdsLoader
{
}
