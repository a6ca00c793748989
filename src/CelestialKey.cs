/// <summary>
/// Defines the CelestialKey item: localized name, info and lore texts, the Stuff_CelestialKey icon,
/// no tile selection, not equipable, the CelestialKey booster type and CelestialKeyFlow as its
/// flow.
/// </summary>
public class CelestialKey : GenericStuff<CelestialKeyFlow>
{
	public override string Name { get { return Localization.T("STUT4003_Name"); } }
    public override string Description { get { return Localization.T("STUT4003_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT4003_Lore"); } }
    public override string IconSprite { get { return "Stuff_CelestialKey"; } }
	public override bool RequireTileSelect { get { return false; } }
	public override bool IsEquipable { get { return false; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.CelestialKey; } }
}
