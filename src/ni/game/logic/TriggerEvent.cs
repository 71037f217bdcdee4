/*
 * Event carrying a trigger action name along with its main condition and sub-condition, all set in
 * the constructor.
 */
using ni.events;
using ni.utils.calc;

namespace ni.game.logic
{
	public class TriggerEvent : AbstractEvent
	{
		public string TRIGGER_ACTION;
		public ICalcCondition TRIGGER_SUB_CONDITION;
		public ICalcCondition TRIGGER_CONDITION;

		public TriggerEvent(string triggerAction, ICalcCondition subCondition, ICalcCondition condition)
		{
			TRIGGER_ACTION = triggerAction;
			TRIGGER_SUB_CONDITION = subCondition;
			TRIGGER_CONDITION = condition;
		}
	}
}
