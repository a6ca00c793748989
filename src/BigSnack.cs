/// <summary>
/// Defines the BigSnack item: localized name, info and lore texts, the Stuff_BigSnack icon, a
/// required tile selection, 42 stars to unlock, SfxId 19, the BigSnack booster type and
/// BigSnackFlow as its flow.
/// </summary>
public class BigSnack : GenericStuff<BigSnackFlow>
{
	public override string Name { get { return Localization.T("STUT5001_Name"); } }
    public override string Description { get { return Localization.T("STUT5001_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT5001_Lore"); } }
    public override string IconSprite { get { return "Stuff_BigSnack"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int StarsToUnlock { get { return 42; } }
    public override int SfxId { get { return 19; } }
    public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.BigSnack; } }
}
