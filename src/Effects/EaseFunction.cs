namespace Effects
{
	/// <summary>
	/// An easing curve: the value at time of duration, going from start by change.
	/// </summary>
	public delegate float EaseFunction(float time, float duration, float start, float change);
}
