namespace ni.ai.b3
{
	/// <summary>
	/// The world a blackboard's behaviour tree runs in, handed to the blackboard at creation.
	/// </summary>
	public interface IEnvironment
	{
	}
}
