using UnityEngine;

namespace NorneRel.Data
{
	/// <summary>
	/// One unit of save data: its model holds the data, its mergers combine two copies (one for
	/// merges with the data center's copy, one for transfers). It registers, and so loads, with the
	/// data center when made. Saved locally as "&lt;AccountId&gt;/&lt;ID&gt;.json"; a module that
	/// syncs online is also queued for the next push.
	/// </summary>
	public abstract class DataModuleAbstract<T> : IDataModule
	{
		private class KeyValueOperation : IOperationRequest
		{
			private readonly string key;
			private readonly string value;

			public KeyValueOperation(string key, string value)
			{
				this.key = key;
				this.value = value;
			}

			public string GetKey() { return key; }
			public string GetValue() { return value; }
			public JSONObject ToJSONObject() { return new JSONObject(); }
		}

		private readonly IDataCenter dataCenter;
		private readonly DataModelAbstract<T> model;
		private readonly IDataMerger<T> merger;
		private readonly IDataMerger<T> transferMerger;
		private readonly SyncMode syncMode;

		protected DataModuleAbstract(IDataCenter dataCenter, DataModelAbstract<T> model, IDataMerger<T> merger, SyncMode syncMode, IDataMerger<T> transferMerger)
		{
			this.dataCenter = dataCenter;
			this.model = model;
			this.merger = merger;
			this.syncMode = syncMode;
			this.transferMerger = transferMerger;
			dataCenter.Register(this);
		}

		public T Data
		{
			get { return model.Data; }
			set { model.Data = value; }
		}

		public abstract string GetID();

		public string GetLocalPath()
		{
			return PPLSDK.AccountId + "/" + GetID() + ".json";
		}

		public SyncMode GetSyncMode()
		{
			return syncMode;
		}

		public void Save()
		{
			dataCenter.Save(this);
			if ((syncMode & SyncMode.ONLINE) != 0)
			{
				dataCenter.QueueForBatchPost(this);
			}
		}

		public void Load()
		{
			dataCenter.Load(this);
		}

		public void LoadFromKV()
		{
			string value = dataCenter.GetValue(GetID());
			if (!string.IsNullOrEmpty(value))
			{
				Deserialize(value);
			}
		}

		public void LoadFromFile()
		{
			dataCenter.Load(this);
		}

		public string Serialize()
		{
			return model.Serialize();
		}

		public void Deserialize(string rawData)
		{
			model.Deserialize(rawData);
		}

		public void GenerateDefaultData()
		{
			model.GenerateDefaultData();
		}

		public void Merge()
		{
			Data = merger.Merge(Data);
		}

		public void MergeTransfer()
		{
			MergeTransfer(Serialize(), dataCenter.GetValue(GetID()));
		}

		/// <summary>
		/// An empty side counts as no data.
		/// </summary>
		public void MergeTransfer(string localData, string remoteData)
		{
			T local = Parse(localData);
			T remote = Parse(remoteData);
			Data = transferMerger.Merge(local, remote);
		}

		private T Parse(string rawData)
		{
			if (string.IsNullOrEmpty(rawData))
			{
				return default(T);
			}
			T current = model.Data;
			model.Deserialize(rawData);
			T parsed = model.Data;
			model.Data = current;
			return parsed;
		}

		public IOperationRequest[] GenerateOperations()
		{
			return new IOperationRequest[] { new KeyValueOperation(GetID(), Serialize()) };
		}

		public void OnSaveComplete(bool success)
		{
			if (!success)
			{
				Debug.LogWarning("Data module " + GetID() + ": save failed.");
			}
		}

		public void OnLoadComplete(bool success)
		{
			if (!success)
			{
				Debug.LogWarning("Data module " + GetID() + ": load failed, default data used.");
			}
		}
	}
}
