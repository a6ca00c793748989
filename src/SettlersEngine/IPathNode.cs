namespace SettlersEngine
{
  /// <summary>
  /// An interface for a path node.  A node is a data object in the map that represents a single tile.
  /// </summary>
  /// <typeparam name="TUserContext">Type of user context to pass along to the method which determines if a node is walkable.</typeparam>
  public interface IPathNode<TUserContext>
  {
    /// <summary>
    /// Determines if the specified node is traversable for the given context.
    /// </summary>
    /// <param name="inContext">Context.</param>
    bool IsWalkable( TUserContext inContext );
  }
}
