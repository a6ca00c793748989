/// <summary>
/// Defines the BoobyTrap item: localized name, info and lore texts, the Stuff_BoobyTrap icon, a
/// required tile selection, 195 stars to unlock, SfxId 16, the BoobyTrap booster type and
/// BoobyTrapFlow as its flow.
/// </summary>
public class BoobyTrap : GenericStuff<BoobyTrapFlow>
{
	public override string Name { get { return Localization.T("STUT4001_Name"); } }
    public override string Description { get { return Localization.T("STUT4001_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT4001_Lore"); } }
    public override string IconSprite { get { return "Stuff_BoobyTrap"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int StarsToUnlock { get { return 195; } }
    public override int SfxId { get { return 16; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.BoobyTrap; } }
}
