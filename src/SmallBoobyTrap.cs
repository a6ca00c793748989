/// <summary>
/// Defines the SmallBoobyTrap item: localized name, info and lore texts, the Stuff_SmallBoobyTrap
/// icon, a required tile selection, 135 stars to unlock, SfxId 13, the SmallBoobyTrap booster type
/// and SmallBoobyTrapFlow as its flow.
/// </summary>
public class SmallBoobyTrap : GenericStuff<SmallBoobyTrapFlow>
{
	public override string Name { get { return Localization.T("STUT3001_Name"); } }
    public override string Description { get { return Localization.T("STUT3001_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT3001_Lore"); } }
    public override string IconSprite { get { return "Stuff_SmallBoobyTrap"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int StarsToUnlock { get { return 135; } }
    public override int SfxId { get { return 13; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.SmallBoobyTrap; } }
}
