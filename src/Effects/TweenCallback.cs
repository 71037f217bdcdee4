/*
 * Declares the parameterless callback type that Tween.SetOnComplete takes.
 */
namespace Effects
{
	public delegate void TweenCallback();
}
