/*
 * Script command that stays pending until an ActionEvent whose ACTION equals the configured name
 * is fired. Its first execute registers a listener and announces the wait with a
 * WaitForActionExpressionEvent. The execute that sees the flag set unregisters, announces the end
 * and clears the listener, so a later run starts a fresh wait.
 */
using App.Jobs;
using ni.events;
using ni.game.gameresources.events;
using ni.serialization;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Script function "waitForAction": done when an ActionEvent named "action" is fired, e.g.
	/// "gameplay:started" or "buttonClick:Any".
	/// </summary>
	public class WaitForAction : BinaryFunctionExpression
	{
		private string myAction = string.Empty;
		private IListenerHolder myListener;
		private bool myIsFired;

		public WaitForAction()
			: base("waitForAction")
		{
		}

		public override IManuscriptExpression create()
		{
			return new WaitForAction();
		}

		public override IManuscriptExpression clone()
		{
			WaitForAction expression = (WaitForAction)base.clone();
			expression.myAction = myAction;
			return expression;
		}

		public override void serialize(JsonSerializer json)
		{
			base.serialize(json);
			json.add("action", myAction);
		}

		public override void unSerialize(JsonSerializer json)
		{
			base.unSerialize(json);
			myAction = json.getString("action", string.Empty);
		}

		public override bool execute(Manuscript script, float deltaTime)
		{
			if (myListener == null)
			{
				// Reset here so a match from an earlier run cannot end this wait at once.
				myIsFired = false;
				myListener = GameContext.Events.registerListener<ActionEvent>(evt =>
				{
					// Only an exact, case-sensitive match counts.
					if (evt.ACTION == myAction)
					{
						myIsFired = true;
					}
				});
				GameContext.Events.fireEvent(new WaitForActionExpressionEvent(myAction, true));
			}
			if (!myIsFired)
			{
				return false;
			}
			myListener.unlisten();
			myListener = null;
			GameContext.Events.fireEvent(new WaitForActionExpressionEvent(myAction, false));
			return true;
		}
	}
}
