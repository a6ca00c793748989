/// <summary>
/// Defines the SmallBattery item: localized name, info and lore texts, the Stuff_SmallBattery icon,
/// a required tile selection, 60 stars to unlock, SfxId 10, the SmallBattery booster type and
/// BatteryFlow, with its 2 charges.
/// </summary>
public class SmallBattery : GenericStuff<BatteryFlow>
{
	public override string Name { get { return Localization.T("STUT2003_Name"); } }
    public override string Description { get { return Localization.T("STUT2003_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT2003_Lore"); } }
    public override string IconSprite { get { return "Stuff_SmallBattery"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int StarsToUnlock { get { return 60; } }
    public override int SfxId { get { return 10; } }
    public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.SmallBattery; } }
}
