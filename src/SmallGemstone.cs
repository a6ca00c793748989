/// <summary>
/// Defines the SmallGemstone item: localized name, info and lore texts, the Stuff_SmallGemstone
/// icon, unlocked at level 27, SfxId 8, the SmallGemstone booster type and SmallGemstoneFlow, with
/// its increment of 5.
/// </summary>
public class SmallGemstone : GenericStuff<SmallGemstoneFlow>
{
	public override string Name { get { return Localization.T("STUT2001_Name"); } }
    public override string Description { get { return Localization.T("STUT2001_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT2001_Lore"); } }
    public override string IconSprite { get { return "Stuff_SmallGemstone"; } }
	public override int LevelToUnlock { get { return 27; } }
    public override int SfxId { get { return 8; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.SmallGemstone; } }
}
