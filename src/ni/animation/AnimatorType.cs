namespace ni.animation
{
	/// <summary>
	/// The kind of animator an animator file describes; its name is the file's "format".
	/// </summary>
	public enum AnimatorType
	{
		meshAnimator,
		splineAnimator
	}
}
