using System;

namespace ni.animation
{
	/// <summary>
	/// Runs the action on the renderer holder of every part of an animator.
	/// </summary>
	public delegate void ForeachPartDelegate(Action<RendererHolder> action);
}
