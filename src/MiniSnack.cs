/// <summary>
/// Defines the MiniSnack item: localized name, info and lore texts, the Stuff_MiniSnack icon, a
/// required tile selection, 10 stars to unlock, SfxId 9, the MiniSnack booster type and
/// MiniSnackFlow as its flow.
/// </summary>
public class MiniSnack : GenericStuff<MiniSnackFlow>
{
	public override string Name { get { return Localization.T("STUT2002_Name"); } }
    public override string Description { get { return Localization.T("STUT2002_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT2002_Lore"); } }
    public override string IconSprite { get { return "Stuff_MiniSnack"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int StarsToUnlock { get { return 10; } }
    public override int SfxId { get { return 9; } }
    public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.MiniSnack; } }
}
