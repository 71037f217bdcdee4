using ni.game.tutorial;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Script function "closeFogScreen": closes the tutorial fog with its box and lit objects.
	/// </summary>
	public class CloseFogScreen : BinaryFunctionExpression
	{
		public CloseFogScreen()
			: base("closeFogScreen")
		{
		}

		public override IManuscriptExpression create()
		{
			return new CloseFogScreen();
		}

		public override bool execute(Manuscript script, float deltaTime)
		{
			TutorialManager.closeFogScreen();
			return true;
		}
	}
}
