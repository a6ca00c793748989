namespace tk2dRuntime
{
	/// <summary>
	/// ISpriteCollectionForceBuild: Interface for "fake" sprite collections, used by tiled sprites
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Returns true if the asset is using the supplied sprite collection
		/// </summary>
		/// <param name="spriteCollection">
		/// A <see cref="tk2dSpriteCollectionData"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		
		/// <summary>
		/// Assets are normally rebuilt lazily, this forces the asset to be built
		/// </summary>
		void ForceBuild();
	}
	
}
