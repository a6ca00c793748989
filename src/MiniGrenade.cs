/// <summary>
/// Defines the MiniGrenade item: localized name, info and lore texts, the Stuff_MiniGrenade icon,
/// unlocked at level 6, SfxId 3, the MiniGrenade booster type and MiniGrenadeFlow as its flow.
/// </summary>
public class MiniGrenade : GenericStuff<MiniGrenadeFlow>
{
    public override string Name { get { return Localization.T("STUT1004_Name"); } }
    public override string Description { get { return Localization.T("STUT1004_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT1004_Lore"); } }
    public override string IconSprite { get { return "Stuff_MiniGrenade"; } }
    public override int LevelToUnlock { get { return 6; } }
    public override int SfxId { get { return 3; } }
    public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.MiniGrenade; } }
}
