/// <summary>
/// A timed bundle offer: the gold pack ItemVirtualId (store product ProductId) shown in the popup
/// PopupName. It opens when the player reaches StartLevel and runs for DurationHours.
/// </summary>
public class BundleEventData
{
	public enum BundleType
	{
		StarterPack
	}

	public BundleType BundlePackageType;
	public string PopupName;
	public string ItemVirtualId;
	public string ProductId;
	public int StartLevel;
	public int DurationHours;
}
