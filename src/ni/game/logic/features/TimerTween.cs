/*
 * Runs an eased tween from 0 to 1 over a duration given in milliseconds, reporting each value to
 * an external delegate and firing checkpoint callbacks once the value passes their keys. Fired
 * checkpoints move to a backup set and are restored when the run completes, so each fires once per
 * run. A repeatable timer then rebuilds and restarts the tween. start and stop add the tween to
 * TweenManager or remove it.
 */
using App.Jobs;
using Effects;
using ScreenEvents;
using System.Collections.Generic;

namespace ni.game.logic.features;

public class TimerTween
{
	public delegate void ExternalDelegate(float value);

	private FloatTween myTween;

	private float myCurrentValue;

	/// <summary>
	/// This is the value at or above which executeCheckpoints runs next. It starts at 0, so the
	/// first update checks, and it becomes 1 once nothing is left to fire.
	/// </summary>
	private float myNextCheckpointValue;

	private bool isRunning = false;

	private float myTime;

	private ExternalDelegate myTweenExternalDelegate;

	private Callback myTweenCompletedDelegate;

	private bool myTimerRepeatable;

	private SortedDictionary<float, Callback> myCheckPointActions;

	private SortedDictionary<float, Callback> myCheckPointActionsBackup = new SortedDictionary<float, Callback>();

	private List<float> myItemsToRemove = new List<float>();

	public TimerTween(float time, ExternalDelegate externalActionDelegate, Callback tweenCompletedDelegate, bool isTimerRepeatable, SortedDictionary<float, Callback> checkPointActions = null)
	{
		myTime = time / 1000f;
		myTweenExternalDelegate = externalActionDelegate;
		myTweenCompletedDelegate = tweenCompletedDelegate;
		myTimerRepeatable = isTimerRepeatable;
		myCheckPointActions = checkPointActions;
		initTween();
	}

	public float getCurrentValue()
	{
		return myCurrentValue;
	}

	public void setExternalDelegate(ExternalDelegate externalDelegate)
	{
		myTweenExternalDelegate = externalDelegate;
	}

	private void initTween(float initialValue = 0f)
	{
		myTween = new FloatTween(myTime, initialValue, 1f, EaseCurves3.Calculate, delegate(object value)
		{
			myCurrentValue = (float)value;
			if ((float)value >= myNextCheckpointValue)
			{
				executeCheckpoints((float)value);
			}
			if (myTweenExternalDelegate != null)
			{
				myTweenExternalDelegate(myCurrentValue);
			}
		}, true);
		myTween.SetOnComplete(delegate
		{
			onTweenCompleted();
		});
	}

	private void onTweenCompleted()
	{
		myTweenCompletedDelegate();
		myNextCheckpointValue = 0f;
		// Only fired checkpoints are in the backup, so any still unfired at completion are not
		// kept for the next run.
		myCheckPointActions = new SortedDictionary<float, Callback>(myCheckPointActionsBackup);
		myCheckPointActionsBackup.Clear();
		if (myTimerRepeatable)
		{
			initTween();
			start();
		}
	}

	private void executeCheckpoints(float value)
	{
		if (myCheckPointActions == null)
		{
			myNextCheckpointValue = 1f;
			return;
		}
		// Keys are sorted, so callbacks fire in ascending order. Example: with keys 0.25, 0.5 and
		// 0.8 and the value jumping to 0.6, 0.25 and 0.5 fire, then the loop stops at 0.8 and
		// makes it the next threshold.
		foreach (KeyValuePair<float, Callback> myCheckPointAction in myCheckPointActions)
		{
			if (myCheckPointAction.Key >= myNextCheckpointValue)
			{
				if (myCheckPointAction.Key > value)
				{
					myNextCheckpointValue = myCheckPointAction.Key;
					break;
				}
				myCheckPointAction.Value();
				myItemsToRemove.Add(myCheckPointAction.Key);
			}
		}
		// Removal happens after the loop because the dictionary cannot change while it is being
		// enumerated.
		for (var i = 0; i < myItemsToRemove.Count; i++)
		{
			myCheckPointActionsBackup.Add(myItemsToRemove[i], myCheckPointActions[myItemsToRemove[i]]);
			myCheckPointActions.Remove(myItemsToRemove[i]);
		}
		if (myCheckPointActions.Count == 0)
		{
			myNextCheckpointValue = 1f;
		}
		myItemsToRemove.Clear();
	}

	public void addCheckpoint(float percentage, Callback voidDelegate)
	{
		if (myCheckPointActions == null)
		{
			myCheckPointActions = new SortedDictionary<float, Callback>();
		}
		// SortedDictionary.Add throws on a key already present, so two checkpoints cannot share
		// one percentage.
		myCheckPointActions.Add(percentage, voidDelegate);
	}

	public void setCoeffForRemainingTime(float coeff)
	{
		var num = myTween.dcy();
		TweenManager.Remove(myTween);
		// Example: a dcy() result of 4 with coeff 2 gives a 2-second tween that continues from the
		// current value.
		myTime = num / coeff;
		initTween(myCurrentValue);
		if (isRunning)
		{
			TweenManager.Add(myTween);
		}
	}

	public void setTweenCompletedDelegate(Callback tweenCompletedDelegate)
	{
		myTweenCompletedDelegate = tweenCompletedDelegate;
	}

	public void start()
	{
		TweenManager.Add(myTween);
		isRunning = true;
	}

	public void stop()
	{
		TweenManager.Remove(myTween);
		isRunning = false;
	}
}
