/*
 * Turns a semicolon-separated list of name+value pairs into calculation variables and fires a
 * ResourcesAddedEvent that carries them and the entity's position. loadFromJson only splits the
 * text. The pairs are parsed again on every process call, so values taken from game logic
 * variables are read when the event fires.
 */
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using System.Collections.Generic;
using App.Jobs;
using App.Editor.Events;

namespace ni.game.logic;

public class FireResourceAddedEvent : ActionBase
{
	private Str[] myOperations;

	public List<CalcVarBase> myLogicManagerVariables = new List<CalcVarBase>();

	public List<CalcVarBase> myVariables = new List<CalcVarBase>();

	public FireResourceAddedEvent()
	{
	}

	public override ActionBase createInstance()
	{
		return new FireResourceAddedEvent();
	}

	public override void loadFromJson(JsonSerializer json)
	{
		base.loadFromJson(json);
		var str = json.getStr("variables");
		myOperations = str.split(';');
	}

	/// <summary>
	/// Entries without '+' are skipped, and text after a second '+' is ignored. Example:
	/// "coins+10;xp+$bonus" gives coins from the literal 10 and xp as the float value of the game
	/// variable named bonus.
	/// </summary>
	private void createMyVariables()
	{
		myVariables.Clear();
		for (var i = 0; i < myOperations.Length; i++)
		{
			var str = myOperations[i];
			if (!str.String.Contains("+"))
			{
				continue;
			}
			CalcVarBase varItem;
			var array = str.split('+');
			if (array[1].String.StartsWith("$"))
			{
				var variable = GameContext.GameLogic.getVariable(Str.create(array[1].String.Substring(1)));
				varItem = new CalcVarFloat(array[0], TypeConvert.asFloat(variable.getValue()));
			}
			else
			{
				varItem = CalcVarBase.createFromStringValue(array[0], array[1].String);
			}
			myVariables.Add(varItem);
		}
	}

	public override void process(FeatureBase feature, Entity entity, Callback complete)
	{
		base.process(feature, entity, complete);
		if (entity.isAlive())
		{
			createMyVariables();
			if (myVariables.Count > 0)
			{
				GameContext.Events.fireEvent(new ResourcesAddedEvent(myVariables, entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject().transform.position));
			}
		}
		complete();
	}
}
