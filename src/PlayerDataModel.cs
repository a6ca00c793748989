/*
 * Creates a new PlayerData and fills it with the defaults from PlayerData.GenerateDefaultData.
 */
using NorneRel.Data;

public class PlayerDataModel : DataModelAbstract<PlayerData> {
	public override void GenerateDefaultData() {
		Data = new PlayerData();
		Data.GenerateDefaultData();
	}
}
