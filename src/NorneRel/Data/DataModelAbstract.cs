namespace NorneRel.Data
{
	/// <summary>
	/// Holds a module's data and writes it as JSON.
	/// </summary>
	public abstract class DataModelAbstract<T> : IDataModel
	{
		public T Data { get; set; }

		public string Serialize()
		{
			return JsonFx.Json.JsonWriter.Serialize(Data);
		}

		/// <summary>
		/// An empty string gives no data.
		/// </summary>
		public void Deserialize(string dataString)
		{
			Data = new JsonFx.Json.JsonReader(dataString).Deserialize<T>();
		}

		public abstract void GenerateDefaultData();
	}
}
