/// <summary>
/// One row of DisplayAssetSequenceData.xml: the UI element AssetName under AssetParentName first
/// appears when ShowAssetAtLevel is the furthest level unlocked; TypeOfAsset says how it is shown.
/// </summary>
public class DisplayAssetSequenceData
{
	public enum AssetType
	{
		Button,
		CloseButton,
		HeartBarPanel,
		FacebookBar,
		HeartBar,
		GUI,
		QuiteButtonInPause,
		StickButton
	}

	public string AssetParentName;
	public string AssetName;
	public int ShowAssetAtLevel;
	public AssetType TypeOfAsset;
}
