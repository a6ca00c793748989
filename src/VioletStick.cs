/// <summary>
/// Defines the Violet stick: localized name, info and lore texts, the Stick_Violet icon, 3 charges
/// required to activate, SfxId 23 and VioletStickFlow as its flow.
/// </summary>
public class VioletStick : GenericStick<VioletStickFlow>
{
    public override string Name { get { return Localization.T("STID0003_Name"); } }
    public override string Description { get { return Localization.T("STID0003_Info"); } }
    public override string LongDescription { get { return Localization.T("STID0003_Lore"); } }
    public override string IconSprite { get { return "Stick_Violet"; } }
    public override int RequiredChargesToActivate { get { return 3; } }
    public override int SfxId { get { return 23; } }
}
