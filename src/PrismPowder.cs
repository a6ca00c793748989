/// <summary>
/// Defines the PrismPowder item: localized name, info and lore texts, the Stuff_PrismPowder icon, a
/// required tile selection, 150 stars to unlock, SfxId 15, the PrismPowder booster type and
/// PrismPowderFlow as its flow.
/// </summary>
public class PrismPowder : GenericStuff<PrismPowderFlow>
{
	public override string Name { get { return Localization.T("STUT3003_Name"); } }
    public override string Description { get { return Localization.T("STUT3003_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT3003_Lore"); } }
    public override string IconSprite { get { return "Stuff_PrismPowder"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int StarsToUnlock { get { return 150; } }
    public override int SfxId { get { return 15; } }
    public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.PrismPowder; } }
}
