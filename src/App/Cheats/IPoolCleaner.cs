namespace App.Cheats
{
	/// <summary>
	/// Clears an object as it goes back into its PoolBase.
	/// </summary>
	public interface IPoolCleaner
	{
		void Reset(object pooled);
	}
}
