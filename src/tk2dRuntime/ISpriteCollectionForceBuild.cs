namespace tk2dRuntime
{
	/// <summary>
	/// Interface for all support for forceBuild / ForceBuild
	/// Fired OnEnable when forceBuild is true
	/// Fired from tk2dSpriteCollectionData.InvalidateMaterial
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Lets a rebuild skip objects that don't use the collection that changed.
		/// </summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		void ForceBuild();
	}
}
