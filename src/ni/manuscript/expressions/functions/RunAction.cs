using ni.game.logic.actions;
using ni.serialization;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Script function "action": runs the game action described by the "action" object, in the
	/// form ActionFabric reads, e.g. {"action": "changeVariables", "variables":
	/// "isTutorialActive=1"}, with no feature and no entity. Done when the action completes.
	/// </summary>
	public class RunAction : BinaryFunctionExpression
	{
		private JsonSerializer myActionJson;
		private ActionBase myAction;
		private bool myIsStarted;
		private bool myIsCompleted;

		public RunAction()
			: base("action")
		{
		}

		public override IManuscriptExpression create()
		{
			return new RunAction();
		}

		public override IManuscriptExpression clone()
		{
			RunAction expression = (RunAction)base.clone();
			expression.load(myActionJson);
			return expression;
		}

		public override void serialize(JsonSerializer json)
		{
			base.serialize(json);
			json.addObject("action", myActionJson);
		}

		public override void unSerialize(JsonSerializer json)
		{
			base.unSerialize(json);
			load(json.getObject("action"));
		}

		private void load(JsonSerializer actionJson)
		{
			myActionJson = actionJson;
			myAction = ActionFabric.loadFromJson(actionJson);
		}

		public override bool execute(Manuscript script, float deltaTime)
		{
			if (!myIsStarted)
			{
				myIsStarted = true;
				myIsCompleted = false;
				myAction.process(null, null, delegate
				{
					myIsCompleted = true;
				});
			}
			if (!myIsCompleted)
			{
				return false;
			}
			myIsStarted = false;
			return true;
		}
	}
}
