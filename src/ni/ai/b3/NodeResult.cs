namespace ni.ai.b3
{
	/// <summary>
	/// Outcome of one doJob call; Running keeps the node on the blackboard's call stack.
	/// </summary>
	public enum NodeResult
	{
		Running,
		Success,
		Failure
	}
}
