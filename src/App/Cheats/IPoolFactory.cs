namespace App.Cheats
{
	/// <summary>
	/// Makes the objects of a PoolBase: CreateNamed for a pool with a key, Create for one without.
	/// </summary>
	public interface IPoolFactory
	{
		object CreateNamed(string name);

		object Create();
	}
}
