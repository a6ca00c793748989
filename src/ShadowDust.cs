/// <summary>
/// Defines the ShadowDust item: localized name, info and lore texts, the Stuff_ShadowDust icon, a
/// required tile selection, unlocked at level 51, SfxId 6, the ShadowDust booster type and
/// ShadowDustFlow as its flow.
/// </summary>
public class ShadowDust : GenericStuff<ShadowDustFlow>
{
	public override string Name { get { return Localization.T("STUT1007_Name"); } }
    public override string Description { get { return Localization.T("STUT1007_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT1007_Lore"); } }
    public override string IconSprite { get { return "Stuff_ShadowDust"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int LevelToUnlock { get { return 51; } }
    public override int SfxId { get { return 6; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.ShadowDust; } }
}
