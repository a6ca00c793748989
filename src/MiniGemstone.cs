/// <summary>
/// Defines the MiniGemstone item: localized name, info and lore texts, the Stuff_MiniGemstone icon,
/// SfxId 0, the MiniGemstone booster type and GemstoneFlow, with its increment of 2.
/// </summary>
public class MiniGemstone : GenericStuff<GemstoneFlow>
{
	public override string Name { get { return Localization.T("STUT1001_Name"); } }
    public override string Description { get { return Localization.T("STUT1001_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT1001_Lore"); } }
    public override string IconSprite { get { return "Stuff_MiniGemstone"; } }
    public override int SfxId { get { return 0; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.MiniGemstone; } }
}
