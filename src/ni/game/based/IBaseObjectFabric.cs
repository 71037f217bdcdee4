namespace ni.game.based
{
	/// <summary>
	/// Creates the object registered for a window file, so the file opens as its own class.
	/// </summary>
	public interface IBaseObjectFabric
	{
		BaseObject createInstance();

		/// <summary>
		/// False when the created object builds itself and the file must not be loaded into it.
		/// </summary>
		bool needLoadFromFile();
	}
}
