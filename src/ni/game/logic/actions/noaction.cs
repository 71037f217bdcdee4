/*
 * Ignores its JSON and conditions and calls complete straight away, so it never delays the chain.
 */
namespace ni.game.logic.actions
{
	using ni.game.logic.features;
	using App.Editor.Events;
	using App.Jobs;

	public class NoAction : ActionBase
	{

		public NoAction () : base()
		{
		}

		public override ActionBase createInstance ()
		{
			return new NoAction ();
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			complete ();
		}

	}
}
