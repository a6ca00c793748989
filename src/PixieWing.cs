/// <summary>
/// Defines the PixieWing item: localized name, info and lore texts, the Stuff_PixieWing icon, a
/// required tile selection, unlocked at level 56, SfxId 12, the PixieWing booster type and
/// PixieWingFlow as its flow.
/// </summary>
public class PixieWing : GenericStuff<PixieWingFlow>
{
	public override string Name { get { return Localization.T("STUT2005_Name"); } }
    public override string Description { get { return Localization.T("STUT2005_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT2005_Lore"); } }
    public override string IconSprite { get { return "Stuff_PixieWing"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int LevelToUnlock { get { return 56; } }
	public override int SfxId { get { return 12; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.PixieWing; } }
}
