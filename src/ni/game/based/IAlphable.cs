namespace ni.game.based
{
	/// <summary>
	/// Anything whose transparency can be set, so alpha tweens can drive it.
	/// </summary>
	public interface IAlphable
	{
		void setAlpha(float value);
	}
}
