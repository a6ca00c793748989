/// <summary>
/// Defines the SleepingPowder item: localized name, info and lore texts, the Stuff_SleepingPowder
/// icon, a required tile selection, unlocked at level 10, SfxId 7, the SleepingPowder booster type
/// and SleepingPowderFlow as its flow.
/// </summary>
public class SleepingPowder : GenericStuff<SleepingPowderFlow>
{
    public override string Name { get { return Localization.T("STUT1008_Name"); } }
    public override string Description { get { return Localization.T("STUT1008_Info"); } }
    public override string LongDescription { get { return Localization.T("STUT1008_Lore"); } }
    public override string IconSprite { get { return "Stuff_SleepingPowder"; } }
	public override bool RequireTileSelect { get { return true; } }
	public override int LevelToUnlock { get { return 10; } }
	public override int SfxId { get { return 7; } }
	public override BoosterTypeDef BoosterType { get { return BoosterTypeDef.SleepingPowder; } }
}
