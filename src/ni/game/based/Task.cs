using System;
using System.Collections.Generic;
using App.Jobs;
using ni.events;
using ni.game.logic;
using ni.serialization;
using ni.utils.calc;

namespace ni.game.based
{
	/// <summary>
	/// A level task: a name, the text key shown for it, and a one-off trigger whose condition
	/// completes it. Keys: "name", "text" (default "%name%") and the trigger's keys ("op",
	/// "var", "value" or "conditions", optional "action").
	/// </summary>
	public class Task
	{
		private string myName = string.Empty;
		private string myLocalizedName = string.Empty;
		private Trigger myTrigger;
		private bool myIsComplete;
		private readonly List<Action<TriggerEvent>> myTriggerEventDelegates = new List<Action<TriggerEvent>>();
		private readonly List<Action<bool>> myOnChangeStateDelegates = new List<Action<bool>>();
		private IListenerHolder myTriggerEventListener;
		private IListenerHolder myTriggerCompletedListener;

		public string getTaskName()
		{
			return myName;
		}

		public string getLocalizedName()
		{
			return myLocalizedName;
		}

		public bool isComplete()
		{
			return myIsComplete;
		}

		public ICalcCondition getSubCondition(int index)
		{
			return myTrigger.getCondition().getSubCondition(index);
		}

		/// <summary>
		/// Called on every change of a variable of the task's condition while the task listens.
		/// </summary>
		public void addTriggerEventDelegate(Action<TriggerEvent> triggerEventDelegate)
		{
			myTriggerEventDelegates.Add(triggerEventDelegate);
		}

		/// <summary>
		/// Called with true when the task is completed.
		/// </summary>
		public void addOnChangeStateDelegate(Action<bool> onChangeState)
		{
			myOnChangeStateDelegates.Add(onChangeState);
		}

		public void startListen()
		{
			if (myTriggerEventListener != null)
			{
				return;
			}
			myTriggerEventListener = GameContext.Events.registerListener<TriggerEvent>(delegate (TriggerEvent evt)
			{
				if (evt.TRIGGER_CONDITION != myTrigger.getCondition())
				{
					return;
				}
				Action<TriggerEvent>[] delegates = myTriggerEventDelegates.ToArray();
				for (int i = 0; i < delegates.Length; i++)
				{
					delegates[i](evt);
				}
			});
			myTriggerCompletedListener = GameContext.Events.registerListener<TriggerCompletedEvent>(delegate (TriggerCompletedEvent evt)
			{
				if (evt.myParameter == this && !myIsComplete)
				{
					setComplete(true);
				}
			});
			myTrigger.startListen();
		}

		public void stopListen()
		{
			if (myTriggerEventListener == null)
			{
				return;
			}
			myTrigger.stopListen();
			myTriggerEventListener.unlisten();
			myTriggerCompletedListener.unlisten();
			myTriggerEventListener = null;
			myTriggerCompletedListener = null;
		}

		private void setComplete(bool isComplete)
		{
			myIsComplete = isComplete;
			Action<bool>[] delegates = myOnChangeStateDelegates.ToArray();
			for (int i = 0; i < delegates.Length; i++)
			{
				delegates[i](isComplete);
			}
		}

		public void serialize(JsonSerializer serializer)
		{
			serializer.add("name", myName);
			serializer.add("text", myLocalizedName);
			myTrigger.serialize(serializer);
		}

		/// <summary>
		/// Throws LogicManager.VariableNotFoundException when the condition names an unknown
		/// variable.
		/// </summary>
		public void unSerialize(JsonSerializer serializer)
		{
			myName = serializer.getString("name", string.Empty);
			myLocalizedName = serializer.getString("text", "%" + myName + "%");
			myTrigger = new Trigger(GameContext.GameLogic, true);
			myTrigger.unSerialize(serializer);
			// Set after loading, which reads a "parameter" key; the completed event names the task.
			myTrigger.setParameter(this);
		}
	}
}
