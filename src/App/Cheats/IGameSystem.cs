namespace App.Cheats
{
	/// <summary>
	/// A system of the AnimationPool, run once a frame with the game's frame time.
	/// </summary>
	public interface IGameSystem
	{
		void update(float dt);
	}
}
