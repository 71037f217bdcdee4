/*
 * Builds the root object of one game level from a JSON description and serves its data to the rest
 * of the game. _unSerializeImpl applies the level's start values as resource events and rebuilds
 * the children into three z-spaced layers. It also reads a string table, creates triggers that
 * listen until the object is destroyed, and derives the three-star time. The two- and one-star
 * limits and the maximum time are multiples of that time, using config ratios. A static field
 * keeps the most recently created instance for getLevelObject.
 */
namespace ni.game.based
{
	using logic;
	using utils;
	using utils.calc;
	using serialization;
	using utils.str;
	using achievements;
	using utils.math;
	using gameresources.events;
	using UnityEngine;
	using System;
	using tutorial;
	using events;
	using Alignments;
	using App.Jobs;
	using App.Cheats;

	/// <summary>
	/// Корневой DisplayObject, который описывает уровень игры
	/// </summary>
	public class LevelObject : SceneBaseObject
	{
		private int myLevelNum;
		private string myLevelName;
		private float myLevel3StarsTime;
		/// <summary>
		/// Distance in z between adjacent layers; the default 0.2 places them at 0, -0.2 and -0.4.
		/// </summary>
		private float myScaleForZ = 0.2f;
		private bool myCompleted;
		private Trigger[] myTriggers;
		private LookupMap<Str, Str> myLevelStrings;
		private VariablesList myStartValues;
		private JsonSerializer mySerializer;

		/// <summary>
		/// Set by createLevelObject and not cleared here, so it points at the newest level root,
		/// which may already be gone.
		/// </summary>
		private static LevelObject levelObject;

		public LevelObject()
		{
		}

		public Trigger[] getTriggers()
		{
			return myTriggers;
		}
		
		public void setScaleForZ(float scaleForZ)
		{
		    myScaleForZ = scaleForZ;
		    // Needs the layers made by prepareStructure. LevelManager calls it after loading to
		    // respace an already built level.
		    BackgroundLayer.TransformDataComponent.setPosition(new Vector3(0, 0, 0 * myScaleForZ));
		    GridgroundLayer.TransformDataComponent.setPosition(new Vector3(0, 0, -1 * myScaleForZ));
		    ForegroundLayer.TransformDataComponent.setPosition(new Vector3(0, 0, -2 * myScaleForZ));
		}

		public void setCompleted(bool isCompleted)
		{
			myCompleted = isCompleted;
		}

		public bool isCompleted()
		{
			return myCompleted;
		}

		public VariablesList getStartValues()
		{
			return myStartValues;
		}

		public Str getLevelString(Str levelString)
		{
			// Returns Str.Empty both when the level file had no levelStrings object and when the
			// key is absent.
			if (myLevelStrings != null && myLevelStrings.ContainsKey(levelString))
			{
				return myLevelStrings.Get(levelString);
			}
			return Str.Empty;
		}

		public int getLevelNum()
		{
			return myLevelNum;
		}

		public void setLevelNum(int num)
		{
			// Numbers of zero or below are refused with an exception; LevelManager only passes
			// positive ones.
			if (num <= 0)
				throw new NullArgumentException("Trying to set zero or negative level num: " + num);
			
			myLevelNum = num;
		}

		public String getLevelName()
		{
			return myLevelName;
		}

		public void setLevelName(String levelName)
		{
			myLevelName = levelName;
		}

		public float getLevelMaxTime()
		{
			return (AppConfig2.GetTwoStarsTimeRatio() + AppConfig2.GetOneStarTimeRatio() + 1) * getLevel3StarsTime();
		}

		public virtual float getLevel3StarsTime()
		{
			return myLevel3StarsTime;
		}

		public float getLevel2StarsTime()
		{
			// Example: with a two-star ratio of 0.5, a one-star ratio of 0.25 and a three-star
			// time of 60, this gives 90, and getLevel1StarsTime gives 105.
			return (AppConfig2.GetTwoStarsTimeRatio() + 1) * getLevel3StarsTime();
		}

		public float getLevel1StarsTime()
		{
			return (AppConfig2.GetOneStarTimeRatio() + AppConfig2.GetTwoStarsTimeRatio() + 1) * getLevel3StarsTime();
		}

		public JsonSerializer getSerializer()
		{
			return mySerializer;
		}

		protected override void onSetActive(bool isActive)
		{
			base.onSetActive(isActive);
			GameContext.Events.fireEvent(new LevelSetActiveEvent(this, isActive));
		}

		void OnApplicationFocus(bool hasFocus)
		{
			// No auto-pause when focus is lost while an editor is running.
			if (GameContext.IsEditorRunning())
			{
				return;
			}

		    // Loss of focus pauses only an unfinished level with no tutorial showing.
		    if (!hasFocus && !isCompleted() && !TutorialManager.isTutorialActive())
		    {
		    	GameContext.Events.fireEvent(new ActionEvent("PAUSE_GAME"));
		    }
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			mySerializer = serializer;

			// The name falls back to the level number, which LevelManager sets before loading
			// starts.
			myLevelName = serializer.getString("levelName", String.Empty);
			if (String.IsNullOrEmpty(myLevelName))
			{
				myLevelName = myLevelNum.ToString();
			}

			#region Start values

			JsonSerializer startConditions = serializer.getObject("startConditions");
			if (startConditions != null)
			{
				myStartValues = new VariablesList();
				myStartValues.unSerialize(startConditions);
				myStartValues.forEach((variable) =>
				{
					// Each start value lowers the matching achievement counter and is announced as
					// a ResourceSetEvent.
					AchieveManager.reduceAchieveCounter(variable.getName(), variable.getValue());
					GameContext.Events.fireEvent(new ResourceSetEvent(variable.getName(), variable.getValue()));
				});
			}

			#endregion Start values

			#region level object

			// Old children are destroyed from the last index down with DestroyImmediate, so they
			// are gone before prepareStructure adds the new layers.
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				Transform t = transform.GetChild(i);
				DestroyImmediate(t.gameObject);
			}

			prepareStructure(serializer);
			// Passing false defers onCreated until the end of this method, after triggers and
			// times are set up.
			base._unSerializeImpl(serializer, false);

			#endregion level object

			#region level string

			JsonSerializer levelStrings = serializer.getObject("levelStrings");
			if (levelStrings != null)
			{
				myLevelStrings = new LookupMap<Str, Str>();
				// Keys are read by index until getNodeKey returns null, which ends the table.
				for (int i = 0; ; i++)
				{
					string name = levelStrings.getNodeKey(i);
					if (name == null)
						break;
					myLevelStrings.Put(Str.create(name), levelStrings.getStr(name));
				}
			}

			#endregion Level strings

			#region triggers

			JsonSerializer.Array triggersArray = serializer.getArray("triggers");
			if (triggersArray != null)
			{
				myTriggers = new Trigger[triggersArray.size()];

				for (int i = 0; i < myTriggers.Length; i++)
				{
					Trigger trigger = new Trigger(GameContext.GameLogic, false);
					try
					{
						trigger.unSerialize(triggersArray.getItem(i));
					}
					catch (LogicManager.VariableNotFoundException variableNotFoundException)
					{
						// A trigger whose variable is missing is logged but still stored and
						// started, so every index of the array holds a trigger.
						GameContext.Errors.addException(variableNotFoundException, "Trigger cannot be created: " + trigger.getAction(), "Нужно поправить переменную " + variableNotFoundException.myVarName + " для триггера " + trigger.getAction() + " в файле уровня");
					}

					myTriggers[i] = trigger;
					trigger.startListen();
				}

				// Triggers stop listening when the level object is destroyed.
				addDestroyHandler(new HookHandler(
				                  	delegate
				                  	{
				                  		for (int i = 0; i < myTriggers.Length; i++)
				                  		{
				                  			myTriggers[i].stopListen();
				                  		}
				                  	}), null);
			}
			else
			{
				// A level without triggers gets an empty array, so getTriggers returns no null
				// after loading.
				myTriggers = new Trigger[0];
			}

			#endregion Triggers

			// The level property wins; if absent, the logic variable's default is used, and the
			// result is scaled by the config multiplier.
			myLevel3StarsTime = TypeConvert.asFloat(getPropertyValue(LogicHelper.str_3stars_level_time) ?? GameContext.GameLogic.getVariableDefaultValue(LogicHelper.str_3stars_level_time));

			myLevel3StarsTime *= AppConfig2.GetThreeStarsLevelTimeMul();

			BackgroundLayer.TransformDataComponent.setPosition(new Vector3(0, 0, 0 * myScaleForZ));
			GridgroundLayer.TransformDataComponent.setPosition(new Vector3(0, 0, -1 * myScaleForZ));
			ForegroundLayer.TransformDataComponent.setPosition(new Vector3(0, 0, -2 * myScaleForZ));
			
			if (callOnCreate)
			{
				onCreated();
			}
		}

		/// <summary>
		/// Subclasses can override this to build a different layer structure before the base class
		/// reads the children.
		/// </summary>
		protected virtual void prepareStructure(JsonSerializer serializer)
		{
			BackgroundLayer = createObject<DisplayObject>(null, true);
			BackgroundLayer.name = "background";
			addChild(BackgroundLayer, Vector3.zero, false);
			BackgroundLayer.TransformDataComponent.setPosition(new Vector3(0, 0, 0 * myScaleForZ));

		    GridgroundLayer = createObject<DisplayObject>(null, true);
		    GridgroundLayer.name = "gridground";
		    addChild(GridgroundLayer, Vector3.zero, false);
		    GridgroundLayer.TransformDataComponent.setPosition(new Vector3(0, 0, -1 * myScaleForZ));

            ForegroundLayer = createObject<DisplayObject>(null, true);
			ForegroundLayer.name = "foreground";
			addChild(ForegroundLayer, Vector3.zero, false);
			ForegroundLayer.TransformDataComponent.setPosition(new Vector3(0, 0, -2 * myScaleForZ));
		}

		public virtual void onLoaded()
		{
		}

		public void setStartValue(Str key, IComparable value)
		{
			if (myStartValues == null)
			{
				myStartValues = new VariablesList();
			}

			myStartValues.addVariable(new Variable(key, value));
		}

		public object getStartValue(Str key)
		{
			// An empty list is created on demand so a lookup on a level without start conditions
			// still works.
			if (myStartValues == null)
			{
				myStartValues = new VariablesList();
			}

			return myStartValues.getVariableValue(key);
		}

		public static LevelObject getLevelObject()
		{
			if (levelObject != null)
			{
				return levelObject;
			}
			return null;
		}

		public static LevelObject createLevelObject(Type levelObjectType)
		{
			// The given type, from LevelManager.setLevelObjectType, is passed to createObject, and
			// the result becomes the static current level.
			levelObject = createObject<LevelObject>(levelObjectType, false);
			levelObject.name = "LevelObjects";
			return levelObject;
		}
	}
}
