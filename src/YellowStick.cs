/// <summary>
/// Defines the Yellow stick: localized name, info and lore texts, the Stick_Yellow icon, 2 charges
/// required to activate, SfxId 23 and YellowStickFlow as its flow.
/// </summary>
public class YellowStick : GenericStick<YellowStickFlow>
{
	public override string Name { get { return Localization.T("STID0004_Name"); } }
    public override string Description { get { return Localization.T("STID0004_Info"); } }
    public override string LongDescription { get { return Localization.T("STID0004_Lore"); } }
    public override string IconSprite { get { return "Stick_Yellow"; } }
    public override int RequiredChargesToActivate { get { return 2; } }
    public override int SfxId { get { return 23; } }
}
