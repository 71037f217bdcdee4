/*
 * Script command that turns darken mode off through the inherited setDarkenMode and reports itself
 * done in the same execute call.
 */
namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Script function "removeDarkenAllObjects": the reverse of darkenAllObjects.
	/// </summary>
	public class RemoveDarkenAllObjects : DarkenAllObjects
	{
		public RemoveDarkenAllObjects()
			: base("removeDarkenAllObjects")
		{
		}

		public override IManuscriptExpression create()
		{
			return new RemoveDarkenAllObjects();
		}

		public override bool execute(Manuscript script, float deltaTime)
		{
			setDarkenMode(false);
			return true;
		}
	}
}
