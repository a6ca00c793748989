/*
 * Defines the data-synchronisation contracts. An IDataCenter registers IDataModule instances,
 * saves and loads them locally, and pushes or pulls through an ISyncController. That controller
 * raises SyncedToServer and SyncedFromServer with ISyncRequest results. Modules turn their data
 * into IOperationRequest key-value pairs and declare through SyncMode whether they sync offline,
 * online or both. IKeyValueStorage and IDataMerger cover key-value storage and merging of local
 * with remote data.
 */
using System;
using System.Collections.Generic;

namespace NorneRel.Data
{
	public interface IDataCenter
	{
		event Action<bool> OnPullFinishEvent;
		event Action<bool> OnPushFinishEvent;

		bool HasInitialized { get; }

		/// <summary>
		/// Returning IDataCenterExtensionMethods lets a caller chain
		/// Initialize().WithSyncController(x).WithMonoEngine(y), because each With method returns
		/// that same interface type.
		/// </summary>
		IDataCenterExtensionMethods Initialize();
		void Dispose();
		void Register(IDataModule module);
		void Save(IDataModule module);
		void Load(IDataModule module);
		void SaveAll();
		void LoadAll();
		void LoadFromFile();
		void Push();
		void Pull();
		void QueueForBatchPost(IDataModule module);
		void UpdateKV(IDataModule module);
		string GetValue(string key);
		IDataModule GetDataModule(string moduleID);
		IEnumerable<IDataModule> GetRegisteredModules();
		int GetRevision();
		int GetOperationCount();
		void Transfer(string fromId);
	}

	public interface IDataCenterExtensionMethods
	{
		IDataCenterExtensionMethods WithSyncController(ISyncController value);
		IDataCenterExtensionMethods WithMonoEngine(NorneRel.Utilities.Mono.MonoUtility value);
	}

	public interface IDataMerger<T>
	{
		T Merge(T localData);
		/// <summary>
		/// One overload takes only local data, the other local and remote data, each returning a
		/// merged T.
		/// </summary>
		T Merge(T localData, T remoteData);
	}

	public interface IDataModel
	{
		string Serialize();
		void Deserialize(string dataString);
		void GenerateDefaultData();
	}

	public interface IDataModule
	{
		void Save();
		void Load();
		void LoadFromKV();
		void LoadFromFile();
		string Serialize();
		void Deserialize(string rawData);
		void GenerateDefaultData();
		void Merge();
		void MergeTransfer();
		void MergeTransfer(string localData, string remoteData);
		string GetID();
		string GetLocalPath();
		SyncMode GetSyncMode();
		IOperationRequest[] GenerateOperations();
		void OnSaveComplete(bool success);
		void OnLoadComplete(bool success);
	}

	public interface IKeyValueStorage
	{
		void Dispose();
		bool Add(string key, string value);
		string Get(string key);
		bool Set(string key, string value);
		bool Contains(string key);
		bool Deserialize(Dictionary<string, string> data);
		IEnumerable<string> GetKeys();
	}

	public interface IOperationRequest
	{
		string GetKey();
		string GetValue();
		JSONObject ToJSONObject();
	}

	public interface ISyncController
	{
		event Action<ISyncRequest> SyncedToServer;
		event Action<ISyncRequest> SyncedFromServer;

		/// <summary>
		/// Save and load requests are made per module, while SyncToServer takes operations already
		/// packed into one string.
		/// </summary>
		void MakeSaveRequest(IDataModule module);
		void MakeLoadRequest(IDataModule module);
		void SyncFromServer();
		void SyncToServer(string operations);
		void Dispose();
		void SetDataCenterReference(IDataCenter dataCenter);
	}

	public interface ISyncRequest
	{
		bool Successful { get; }
		string Result { get; }
		string ModuleID { get; }
		Action<ISyncRequest> OnComplete { get; }

		void Sync();
	}

	// These values represent RESTful error codes
	public enum ResponseError                     
	{
		/// <summary>
		/// Values are set by position, from MissingToken at 0 to UnknownError at 8, so reordering
		/// members changes every number.
		/// </summary>
		MissingToken,
		InvalidToken,
		UnknownGame,
		MissingOperations,
		InvalidOperation,
		MissingRevision,
		InvalidRevision,
		StaleRevision,
		UnknownError,
	};

	[Flags]
	public enum SyncMode
	{
		/// <summary>
		/// NONE is 0, so HasFlag(SyncMode.NONE) is true for every value and can't be used to detect
		/// NONE; compare with equality instead.
		/// </summary>
		NONE =    0,
		OFFLINE = 1 << 0,
		ONLINE =  1 << 1,
		/// <summary>
		/// BOTH is OFFLINE | ONLINE = 1 | 2 = 3, so (mode &amp; SyncMode.ONLINE) != 0 is true for
		/// both ONLINE and BOTH.
		/// </summary>
		BOTH = (1 << 0) | (1 << 1)
	}
}
