/*
 * Registers PlayerData under the id "PlayerData" with its model, two mergers and SyncMode.BOTH;
 * SetData replaces the stored record and then calls Save.
 */
using NorneRel.Data;

public class PlayerDataModule : DataModuleAbstract<PlayerData> {
	public const string ID = "PlayerData";

	public PlayerDataModule(IDataCenter dataCenter) : base(dataCenter, new PlayerDataModel(), new PlayerDataMerger("PlayerData"), SyncMode.BOTH, new PlayerDataMerger("PlayerData")) {
		
	}

	public override string GetID() {
		return ID;
	}

	public void SetData(PlayerData data) {
		Data = data;
		Save();
	}
}
