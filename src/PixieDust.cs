/// <summary>
/// Defines the PixieDust item: localized name, info and lore texts, the Stuff_PixieDust icon, a
/// required tile selection, unlocked at level 44, SfxId 4, the PixieDust booster type and
/// PixieDustFlow as its flow.
/// </summary>
public class PixieDust : GenericStuff<PixieDustFlow>
{
    public override string Name { get { return Localization.T("STUT1005_Name"); } }
    public override string Description { get { return Localization.T("STUT1005_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT1005_Lore"); } }
    public override string IconSprite { get { return "Stuff_PixieDust"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int LevelToUnlock { get { return 44; } }
	public override int SfxId { get { return 4; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.PixieDust; } }
}
