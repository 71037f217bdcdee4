namespace App.Cheats
{
	/// <summary>
	/// Marks a pool owner that can size its pool; the pools of this game pass none to PoolBase
	/// and keep the fixed size they are set up with.
	/// </summary>
	public interface IPoolSizer
	{
	}
}
