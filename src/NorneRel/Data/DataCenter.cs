using System;
using System.Collections.Generic;
using System.Linq;
using NorneRel.Utilities.Mono;
using UnityEngine;

namespace NorneRel.Data
{
	/// <summary>
	/// Keeps the registered save modules. Each module is saved to, and loaded from, its local file
	/// (FileManager user files), and the data center holds the last saved or loaded text of each
	/// under the module's id. Push and Pull go through a sync controller; without one (offline)
	/// they finish at once as failed and the local files are the only copy.
	/// </summary>
	public class DataCenter : IDataCenter, IDataCenterExtensionMethods
	{
		private static DataCenter inst;

		public static DataCenter Inst
		{
			get
			{
				if (inst == null)
				{
					inst = new DataCenter();
				}
				return inst;
			}
		}

		public event Action<bool> OnPullFinishEvent;
		public event Action<bool> OnPushFinishEvent;

		private readonly List<IDataModule> modules = new List<IDataModule>();
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();
		private readonly List<IDataModule> batch = new List<IDataModule>();
		private ISyncController syncController;
		private MonoUtility monoEngine;
		private int revision;

		public bool HasInitialized { get; private set; }

		/// <summary>
		/// Set while a pull runs; the modules' data may change until it is cleared.
		/// </summary>
		public bool PullOperationsLocked { get; private set; }

		/// <summary>
		/// Marks the data center ready for use. Modules load as they register, so nothing is read
		/// again here and data not saved yet is kept.
		/// </summary>
		public IDataCenterExtensionMethods Initialize()
		{
			HasInitialized = true;
			return this;
		}

		public IDataCenterExtensionMethods WithSyncController(ISyncController value)
		{
			if (syncController != null)
			{
				syncController.SyncedToServer -= PushFinished;
				syncController.SyncedFromServer -= PullFinished;
			}
			syncController = value;
			if (syncController != null)
			{
				syncController.SetDataCenterReference(this);
				syncController.SyncedToServer += PushFinished;
				syncController.SyncedFromServer += PullFinished;
				AddToEngine();
			}
			return this;
		}

		public IDataCenterExtensionMethods WithMonoEngine(MonoUtility value)
		{
			monoEngine = value;
			AddToEngine();
			return this;
		}

		// A sync controller that needs a frame loop gets the engine's.
		private void AddToEngine()
		{
			IMonoUtilityService service = syncController as IMonoUtilityService;
			if (monoEngine != null && service != null)
			{
				monoEngine.AddService(service);
			}
		}

		public void Dispose()
		{
			WithSyncController(null);
			modules.Clear();
			values.Clear();
			batch.Clear();
			HasInitialized = false;
			PullOperationsLocked = false;
		}

		/// <summary>
		/// A module replaces a registered one of the same id, and is loaded at once.
		/// </summary>
		public void Register(IDataModule module)
		{
			modules.RemoveAll(m => m.GetID() == module.GetID());
			batch.RemoveAll(m => m.GetID() == module.GetID());
			modules.Add(module);
			Load(module);
		}

		public void Save(IDataModule module)
		{
			string text = module.Serialize();
			values[module.GetID()] = text;
			revision++;
			bool written = false;
			FileManager.SaveUserFile(module.GetLocalPath(), text, false, string.Empty, success => written = success);
			module.OnSaveComplete(written);
		}

		/// <summary>
		/// No file gives the module's default data; a file that cannot be read does too.
		/// </summary>
		public void Load(IDataModule module)
		{
			string text = FileManager.LoadUserFile(module.GetLocalPath());
			bool success = true;
			if (string.IsNullOrEmpty(text))
			{
				module.GenerateDefaultData();
			}
			else
			{
				try
				{
					module.Deserialize(text);
				}
				catch (Exception e)
				{
					Debug.LogWarning("DataCenter: " + module.GetLocalPath() + " cannot be read: " + e.Message);
					module.GenerateDefaultData();
					success = false;
				}
			}
			values[module.GetID()] = module.Serialize();
			module.OnLoadComplete(success);
		}

		public void SaveAll()
		{
			foreach (IDataModule module in modules.ToArray())
			{
				Save(module);
			}
		}

		public void LoadAll()
		{
			foreach (IDataModule module in modules.ToArray())
			{
				Load(module);
			}
		}

		public void LoadFromFile()
		{
			foreach (IDataModule module in modules.ToArray())
			{
				module.LoadFromFile();
			}
		}

		/// <summary>
		/// Sends the queued modules' operations as one JSON object of key and value.
		/// </summary>
		public void Push()
		{
			if (syncController == null)
			{
				if (OnPushFinishEvent != null)
				{
					OnPushFinishEvent(false);
				}
				return;
			}
			var operations = new Dictionary<string, string>();
			foreach (IDataModule module in batch)
			{
				foreach (IOperationRequest operation in module.GenerateOperations())
				{
					operations[operation.GetKey()] = operation.GetValue();
				}
			}
			syncController.SyncToServer(JsonFx.Json.JsonWriter.Serialize(operations));
		}

		public void Pull()
		{
			if (syncController == null)
			{
				if (OnPullFinishEvent != null)
				{
					OnPullFinishEvent(false);
				}
				return;
			}
			PullOperationsLocked = true;
			syncController.SyncFromServer();
		}

		private void PushFinished(ISyncRequest request)
		{
			if (request.Successful)
			{
				batch.Clear();
			}
			if (OnPushFinishEvent != null)
			{
				OnPushFinishEvent(request.Successful);
			}
		}

		// The server's copy of a module is merged into the local one and saved.
		private void PullFinished(ISyncRequest request)
		{
			if (request.Successful)
			{
				IDataModule module = GetDataModule(request.ModuleID);
				if (module != null)
				{
					module.MergeTransfer(module.Serialize(), request.Result);
					Save(module);
				}
			}
			PullOperationsLocked = false;
			if (OnPullFinishEvent != null)
			{
				OnPullFinishEvent(request.Successful);
			}
		}

		public void QueueForBatchPost(IDataModule module)
		{
			if (!batch.Contains(module))
			{
				batch.Add(module);
			}
		}

		public void UpdateKV(IDataModule module)
		{
			values[module.GetID()] = module.Serialize();
		}

		/// <summary>
		/// Empty for a key the data center does not hold.
		/// </summary>
		public string GetValue(string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : string.Empty;
		}

		public IDataModule GetDataModule(string moduleID)
		{
			return modules.FirstOrDefault(m => m.GetID() == moduleID);
		}

		public IEnumerable<IDataModule> GetRegisteredModules()
		{
			return modules;
		}

		/// <summary>
		/// Counts the saves made in this session.
		/// </summary>
		public int GetRevision()
		{
			return revision;
		}

		/// <summary>
		/// Modules waiting for the next push.
		/// </summary>
		public int GetOperationCount()
		{
			return batch.Count;
		}

		/// <summary>
		/// Merges another account's saved modules into this account's saved ones (none: the other's
		/// alone) and saves them.
		/// </summary>
		public void Transfer(string fromId)
		{
			foreach (IDataModule module in modules.ToArray())
			{
				string other = FileManager.LoadUserFile(fromId + "/" + module.GetID() + ".json");
				if (!string.IsNullOrEmpty(other))
				{
					module.MergeTransfer(other, FileManager.LoadUserFile(module.GetLocalPath()));
					Save(module);
				}
			}
		}
	}
}
