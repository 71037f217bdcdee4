using System.Collections.Generic;
using App.Editor.Events;
using App.Jobs;
using ni.events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Script function "waitForClickOnEntity": done when an entity of "role" is clicked (an
	/// EntityClickEvent, or the features menu opening for it).
	/// </summary>
	public class WaitForClickOnEntity : BinaryFunctionExpression
	{
		private Str myRole = Str.Empty;
		private IListenerHolder myClickListener;
		private IListenerHolder myMenuListener;
		private bool myIsClicked;
		/// <summary>
		/// Set by a press made while the command waits: a click whose press came before, such as
		/// the one that ended the previous command, does not count when it is released.
		/// </summary>
		private bool myIsPressed;

		public WaitForClickOnEntity()
			: base("waitForClickOnEntity")
		{
		}

		public override IManuscriptExpression create()
		{
			return new WaitForClickOnEntity();
		}

		public override IManuscriptExpression clone()
		{
			WaitForClickOnEntity expression = (WaitForClickOnEntity)base.clone();
			expression.myRole = myRole;
			return expression;
		}

		public override void serialize(JsonSerializer json)
		{
			base.serialize(json);
			json.add("role", myRole);
		}

		public override void unSerialize(JsonSerializer json)
		{
			base.unSerialize(json);
			myRole = json.getStr("role", Str.Empty);
		}

		public override bool execute(Manuscript script, float deltaTime)
		{
			if (myClickListener == null)
			{
				myIsClicked = false;
				myIsPressed = false;
				myClickListener = GameContext.Events.registerListener<EntityClickEvent>(evt => onClick(evt.myEntity));
				myMenuListener = GameContext.Events.registerListener<FeaturesMenuEvent>(evt =>
				{
					if (evt.myIsShow)
					{
						onClick(evt.myEntity);
					}
				});
				GameContext.Events.fireEvent(new WaitForClickOnEntityExpressionEvent(myRole, true));
			}
			else if (GameContext.Windows.isLBClicked())
			{
				myIsPressed = true;
			}
			if (!myIsClicked)
			{
				return false;
			}
			myClickListener.unlisten();
			myMenuListener.unlisten();
			myClickListener = null;
			myMenuListener = null;
			GameContext.Events.fireEvent(new WaitForClickOnEntityExpressionEvent(myRole, false));
			return true;
		}

		private void onClick(Entity entity)
		{
			List<Entity> entities = GameContext.ObjectDescriptors.getEntitiesWithRole(myRole);
			if (myIsPressed && entities != null && entities.Contains(entity))
			{
				myIsClicked = true;
			}
		}
	}
}
