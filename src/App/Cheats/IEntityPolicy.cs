namespace App.Cheats
{
	/// <summary>
	/// Something done to an entity, chained in an EffectChain (for example what happens to it
	/// when it is destroyed).
	/// </summary>
	public abstract class IEntityPolicy
	{
		public abstract void apply(App.Editor.Events.Entity entity);
	}
}
