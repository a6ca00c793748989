namespace NorneRel.Data
{
	/// <summary>
	/// Merges two copies of a module's data. The one-argument Merge takes the copy the data center
	/// holds under rootName as the remote side.
	/// </summary>
	public abstract class DataMergerAbstract<T> : IDataMerger<T>
	{
		private readonly IDataCenter dataCenter;
		private readonly string rootName;

		protected DataMergerAbstract(IDataCenter dataCenter, string rootName)
		{
			this.dataCenter = dataCenter;
			this.rootName = rootName;
		}

		public T Merge(T localData)
		{
			string remote = dataCenter.GetValue(rootName);
			T remoteData = string.IsNullOrEmpty(remote) ? default(T) : JsonFx.Json.JsonReader.Deserialize<T>(remote);
			return ProcessMerge(localData, remoteData);
		}

		public T Merge(T localData, T remoteData)
		{
			return ProcessMerge(localData, remoteData);
		}

		protected abstract T ProcessMerge(T localData, T remoteData);
	}
}
