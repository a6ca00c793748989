namespace SettlersEngine
{
  /// <summary>
  /// An interface that stores an index.
  /// </summary>
  public interface IIndexedObject
  {
    /// <summary>
    /// The index of the object.
    /// </summary>
    int Index { get; set; }
  }
}
