namespace App.Editor.Events
{
	/// <summary>
	/// The entity kind the pool creates; everything it does is in App.Cheats.EntityBase.
	/// </summary>
	public class Entity : App.Cheats.EntityBase
	{
	}
}
