namespace App.Jobs
{
	/// <summary>
	/// Called by a JobProcessor on every tick with the seconds elapsed on its clock since the last tick.
	/// </summary>
	public delegate void ElapsedCallback(float elapsed);
}
