/// <summary>
/// Defines the LargeBattery item: localized name, info and lore texts, the Stuff_LargeBattery icon,
/// a required tile selection, 225 stars to unlock, SfxId 20, the LargeBattery booster type and
/// LargeBatteryFlow as its flow.
/// </summary>
public class LargeBattery : GenericStuff<LargeBatteryFlow>
{
	public override string Name { get { return Localization.T("STUT5002_Name"); } }
    public override string Description { get { return Localization.T("STUT5002_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT5002_Lore"); } }
    public override string IconSprite { get { return "Stuff_LargeBattery"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int StarsToUnlock { get { return 225; } }
	public override int SfxId { get { return 20; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.LargeBattery; } }
}
