namespace Effects
{
	/// <summary>
	/// Receives each value a tween computes (a boxed float for FloatTween).
	/// </summary>
	public delegate void TweenValueCallback(object value);
}
