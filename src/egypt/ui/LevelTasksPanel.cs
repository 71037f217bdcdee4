/*
 * Builds and updates the in-level HUD panel, which shows a countdown-style time bar and a list of
 * task rows. onCreated looks up child controls, pre-creates five task rows and wires pause, load,
 * unload and level-completed events. initialize must run once the level object exists. It sizes
 * the time bar from the level, starts a ticker job that drains and recolours the bar, and binds
 * one TaskUIContainer per level task. The rows then lay out and resize the backgrounds. Each
 * TaskUIContainer keeps its text, checkboxes and strike-through line in step with its task through
 * delegates registered on that task.
 */
using System.Collections.Generic;

using UnityEngine;

using ni.animation;
using ni.events;
using ni.utils.math;
using ni.utils.str;
using ni.ui;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.logic;
using ni.game.tutorial;

using Alignments;
using Effects;
using ScreenEvents;
using App.Editor.Events;
using App.Jobs;

using egypt.logic;


namespace egypt.ui
{
	public class LevelTasksPanel : UIWindowBase
	{
//
//		Fields
//

		EgyptLevel myEgyptLevel;

		/// <summary>
		/// Two background strips whose third part (index 2) is widened by resizeBackground; task
		/// rows are parented under myTasksBack1.
		/// </summary>
		Multiline myTasksBack;
		Multiline myTasksBack1;

		/// <summary>
		/// Task rows in display order. Rows at index tasksCount and above are kept but deactivated,
		/// so active rows always form a prefix of the list.
		/// </summary>
		List<TaskUIContainer> myTaskUIContainers;

		NIButtonMesh myPauseButton;

		NIProgressbarMesh myTimeProgressBar;

		/// <summary>
		/// Alpha-blink tween built the first time the bar runs low, then reset and reused on later
		/// levels.
		/// </summary>
		Tween myTimeProgressBarBlinkingTween;

		Job myTimeProgressbarUpdateJob;
		/// <summary>
		/// Star count from the last colour change. It is reset to 3 in initialize only when
		/// star-checkpoint colouring is enabled.
		/// </summary>
		int myLastTimeStars;

		//
		//		Private methods
		//

		protected override void onCreated()
		{
			base.onCreated();

            // Clears the panel's hover collider at creation time.
            clearHoverCollider();
            
			myTasksBack = getChildByName<Multiline>("TasksBack");
			myTasksBack1 = getChildByName<Multiline>("TasksBack1");

			myTaskUIContainers = new List<TaskUIContainer>();
			// Pre-creates five rows so that common levels need no row creation in initialize.
			addTaskUIContainers(5);

			myPauseButton = getChildByName<NIButtonMesh>("PauseButton");
			myPauseButton.addListener((btn) =>
			{
                // While a tutorial is active the pause press is ignored and the level stays marked
                // as in progress. Otherwise the button disables itself until LevelLoadedEvent or a
                // closing PauseWindowEvent enables it again.
                if (!TutorialManager.isTutorialActive())
                {
                    myPauseButton.setEnabled(false);
                    LevelManager.InLevel = false;
                }
			});

			listenEvents<LevelLoadedEvent>((evt) =>
			{
				myPauseButton.setEnabled(true);
			});


			listenEvents<PauseWindowEvent>((evt) =>
			{
				myPauseButton.setEnabled(!evt.isOpen);
                LevelManager.InLevel = !evt.isOpen;
			});

			myTimeProgressBar = getChildByName<NIProgressbarMesh>("TimeProgressBar");

            // Stops draining the bar once the "levelCompleted" trigger fires, so the bar freezes
            // at the finishing value.
            GameContext.Events.registerListener<TriggerCompletedEvent>((action) =>
            {
                if (action.TRIGGER_ACTION == "levelCompleted")
                {
                    cancelTimeProgressbarUpdateJob();
                }
            });

            // Undoes the low-time blink and any star-checkpoint hue on unload, so the next level
            // starts with a normal-looking bar.
            listenEvents<LevelUnLoadedEvent>((evt) =>
			{
			    if (myTimeProgressBarBlinkingTween != null)
                {
                    TweenManager.Remove(myTimeProgressBarBlinkingTween);
				}

				myTimeProgressBar.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
			});
		}

		void addTaskUIContainers(int tasksCount)
		{
			// Creates only the missing rows, from the current Count up to tasksCount - 1. A
			// smaller tasksCount adds nothing. Each new row starts hidden until a task is bound to
			// it.
			for (int i = myTaskUIContainers.Count; i < tasksCount; i++)
			{
				TaskUIContainer taskUIContainer = GameContext.Windows.createAsControl<TaskUIContainer>("TaskUIContainer" + i);
				taskUIContainer.loadFromFile(str_TaskItemPath);
				myTasksBack1.addChild(taskUIContainer);
				taskUIContainer.setActive(false);

				myTaskUIContainers.Add(taskUIContainer);
			}
		}

//
//		Public methods
//
		#region public methods

		public void initialize()
		{
            // May be null when the current level object is not an EgyptLevel. In that case no task
            // rows are bound and the ticker callback does nothing.
            myEgyptLevel = ni.game.based.LevelObject.getLevelObject() as EgyptLevel;

            if (myTimeProgressBar != null && myEgyptLevel != null)
			{
			    myTimeProgressBar.setMinValue(0);
			    // The bar's maximum is larger than the level's max time by a fixed factor, for
			    // example 60000 * 1.1538461 ≈ 69230.8.
			    myTimeProgressBar.setMaxValue(myEgyptLevel.getLevelMaxTime() * 1.1538461f);
			    myTimeProgressBar.setValue(myTimeProgressBar.getMaxValue(), true);
			}

		    // Drops any job left from a previous level before a new one is scheduled, so two jobs
		    // never drain the same bar.
		    cancelTimeProgressbarUpdateJob();

			if (GameContext.IsCurrentModeVisible())
			{
				if (AppConfig.ChangeTimeProgressbarColorOnStarsCheckpoints)
				{
					myLastTimeStars = 3;
					myTimeProgressBar.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
				}

                // The job reads the elapsed level time on each tick and shows the remaining part
                // (max minus elapsed) as the bar value.
                myTimeProgressbarUpdateJob = GameContext.SecondaryTicker.Add(250, () =>
				{
					if (myEgyptLevel != null && myTimeProgressBar != null)
					{
						float spendTimeMs = GameContext.GetLevelTime();
						float fillTimeMs = myTimeProgressBar.getMaxValue() - spendTimeMs;
					    
					    // Low-time threshold of 0.066666 of the maximum, about 4615 for a maximum
					    // of 69230.8. Once it is crossed the job cancels itself, so this tick is
					    // the last bar update, and the blink tween starts.
					    if (fillTimeMs <= 0.066666f * myTimeProgressBar.getMaxValue())
						{
							cancelTimeProgressbarUpdateJob();

							if (myTimeProgressBarBlinkingTween == null)
							{
								myTimeProgressBarBlinkingTween = new TweenSequence(
                                        EffectFactory.AlphaEffect(myTimeProgressBar.myMeshAnimator.rendererHolder, false, 1f, 0, 1f, null),
                                        false).SetLooping(true);
							}

                            myTimeProgressBarBlinkingTween.Reset();
							TweenManager.Add(myTimeProgressBarBlinkingTween);
						}

						myTimeProgressBar.setValue(fillTimeMs, false);

						if (AppConfig.ChangeTimeProgressbarColorOnStarsCheckpoints)
						{
							// Star count is derived from the elapsed time truncated to int. The
							// hue changes only when the count drops, for example 3 → 2 sets hue
							// 50. A count that stays level or rises leaves the colour alone.
							int currentStars = EgyptLogicHelper.getLevelStarsAmount((int)(spendTimeMs), myEgyptLevel);

							if (currentStars < myLastTimeStars)
							{
								switch (currentStars)
								{
									case 2:
										myTimeProgressBar.myMeshAnimator.rendererHolder.setHSBA(new Vector4(50, 0, 0, 1));
										break;

									case 1:
										myTimeProgressBar.myMeshAnimator.rendererHolder.setHSBA(new Vector4(150, 0, 0, 1));
										break;

									case 0:
										myTimeProgressBar.myMeshAnimator.rendererHolder.setHSBA(new Vector4(250, 0, 0, 1));
										break;
								}

								myLastTimeStars = currentStars;
							}
						}
					}
				}, "TimeProgressbarUpdateJob", true, 0);
			}

			if (myEgyptLevel != null)
			{
			    int tasksCount = myEgyptLevel.getTasksCount();

                // Levels with more than the existing rows (five at first) grow the list before
                // binding.
                if (tasksCount > myTaskUIContainers.Count)
				{
					addTaskUIContainers(tasksCount);
				}

				for (int i = 0; i < tasksCount; i++)
				{
					myTaskUIContainers[i].initialize(myEgyptLevel.getTask(i));
				}

				// Hides rows left over from a previous level that had more tasks.
				for (int i = tasksCount; i < myTaskUIContainers.Count; i++)
				{
					myTaskUIContainers[i].setActive(false);
				}

				arrangeTasks(tasksCount);
				// Must follow the binding loops, because resizeBackground measures only the active
				// prefix of rows.
				resizeBackground();
			}
		}

		public void cancelTimeProgressbarUpdateJob()
		{
			// Does nothing when no job was ever scheduled. The field keeps its reference after
			// cancelling.
			if (myTimeProgressbarUpdateJob != null)
			{
				GameContext.SecondaryTicker.Cancel(myTimeProgressbarUpdateJob);
			}
		}

		public void setLevelNumberText(string levelNumber)
		{
			setTextAsIs("LevelNumberText", levelNumber);
		}

		#endregion

//
//		Private methods
//
		#region private methods

		void arrangeTasks(int tasksCount)
		{
			for (int i = 0; i < tasksCount; i++)
			{
				// Rows stack downward from y = -0.4 in steps of 0.18, so the row at index 2 sits
				// at y = -0.76.
				myTaskUIContainers[i].transform.localPosition = new Vector3(2.55f, -0.4f - i * 0.18f, defaultZpositionTask);
			}
		}

		void resizeBackground()
		{
			float maxTextWidth = 0;

			for (int i = 0; i < myTaskUIContainers.Count; i++)
			{
				TaskUIContainer taskUIContainer = myTaskUIContainers[i];
				// Stops at the first inactive row. This relies on initialize keeping active rows
				// as a prefix.
				if (!taskUIContainer.isActive())
				{
					break;
				}

				maxTextWidth = System.Math.Max(taskUIContainer.getTextWidth(), maxTextWidth);
			}

			// Only the part beyond 3 units of text widens the backgrounds. A widest text of 4.2
			// gives width 1.2, and 2.5 gives 0.
			float newWidth = System.Math.Max(0, maxTextWidth - 3);

            myTasksBack.setPartWidth(2, newWidth);
            myTasksBack.applyModifications();

			myTasksBack1.setPartWidth(2, newWidth);
			myTasksBack1.applyModifications();
		}

		#endregion

		const float defaultZpositionTask = -0.25f;

		static readonly Str str_TaskItemPath = Str.create("Data/Windows/TaskItem");




//		
//		Inner classes
//
		public class TaskUIContainer : UIWindowBaseObject
		{
//
//			Fields
//
			TextObjectTMP myTaskText;

			MeshAnimatorObject myTaskCompleteLine;
			/// <summary>
			/// Unscaled width of the completion line, measured once and used as the divisor when
			/// the line is stretched to the text width.
			/// </summary>
			float myTaskCompleteLineOriginalWidth;

			MeshAnimatorObject myTaskCheckbox0;
			MeshAnimatorObject myTaskCheckbox1;

			/// <summary>
			/// Cached text width, refreshed by setTaskCompleteLinePosition. The completion-line
			/// scale uses it, so it must be updated after every text change.
			/// </summary>
			float myTaskTextWidth;


			protected override void onCreated()
			{
			    myTaskText = getChildByName<TextObjectTMP>("taskText");

			    myTaskCompleteLine = getChildByName<MeshAnimatorObject>("taskCompleteLine");
				myTaskCompleteLineOriginalWidth = myTaskCompleteLine.getAABBSize().x;

				myTaskCheckbox0 = getChildByName<MeshAnimatorObject>("taskCheckbox0");
				myTaskCheckbox1 = getChildByName<MeshAnimatorObject>("taskCheckbox1");
			}

			public void initialize(Task task)
			{
				setActive(true);

				string localizedTaskText = GameContext.Platform.Localize(task.getLocalizedName());

				// Texts with a "{0}" placeholder show progress. Sub-condition 0 supplies the
				// target and its calculated variable the current value, and both are formatted
				// through the localized template key.
				if (localizedTaskText.Contains("{0}"))
				{
					string finishVal = StringUtils.formatAsInt(task.getSubCondition(0).getValue());
					string val = StringUtils.formatAsInt(task.getSubCondition(0).getCalcVar().getValue());

                    string tmpResVal = string.Format(GameContext.Platform.Localize(EgyptStrings.str_taskTemplateKey), val, finishVal);
                    string taskText = string.Format(localizedTaskText, tmpResVal);
                    myTaskText.setTextAsIs(taskText);
                    setTaskCompleteLinePosition();

					task.addTriggerEventDelegate((evt) =>
					{
                        // While the task is incomplete and the sub-condition uses ">=", the text
                        // shows current/target progress. Otherwise, for example after completion,
                        // the placeholder is filled with the target value alone.
                        if (!task.isComplete() && evt.TRIGGER_SUB_CONDITION.getOp() == ">=")
                        {
                            int needValue = TypeConvert.asInt(evt.TRIGGER_SUB_CONDITION.getValue());
                            int curValue = TypeConvert.asInt(evt.TRIGGER_SUB_CONDITION.getCalcVar().getValue());
                            string tmpRes = string.Format(GameContext.Platform.Localize(EgyptStrings.str_taskTemplateKey), StringUtils.formatInt(curValue), StringUtils.formatInt(needValue));
                            string newTaskText = string.Format(localizedTaskText, tmpRes);
                            myTaskText.setTextAsIs(newTaskText);
                            setTaskCompleteLinePosition();
                        }
                        else
                        {
                            string newTaskText = string.Format(localizedTaskText, finishVal);
					        myTaskText.setTextAsIs(newTaskText);
					        setTaskCompleteLinePosition();
                        }
					});
				}
				else
				{
					myTaskText.setTextAsIs(localizedTaskText);
					setTaskCompleteLinePosition();
				}

				if (task.isComplete())
				{
				    myTaskCheckbox0.setActive(false);
				    myTaskCheckbox1.setActive(true);

                    // Stretches the line to span the text plus 0.1. For a text width of 2.0 and an
                    // original width of 0.7 the x scale is 3.0.
                    myTaskCompleteLine.transform.localScale = new Vector3((myTaskTextWidth + 0.1f) / myTaskCompleteLineOriginalWidth, 1, 1);
				}
				else
				{
				    myTaskCheckbox0.setActive(true);
				    myTaskCheckbox1.setActive(false);
				}
			    myTaskCompleteLine.setActive(task.isComplete());
			    
				// Later state changes of the task drive setCompleted.
				task.addOnChangeStateDelegate(setCompleted);
			}

            public void setFontStyle(Str fontStyle)
            {
                myTaskText.setFontStyle(fontStyle);
            }

			void setTaskCompleteLinePosition()
			{
			    myTaskTextWidth = myTaskText.getTextWidth();
				Vector3 myTaskCompleteLinelocPos = myTaskCompleteLine.transform.localPosition;
				// Puts the line's centre half the text width to the right of the text's local x,
				// so it spans the text horizontally.
				myTaskCompleteLine.transform.localPosition = new Vector3(myTaskText.transform.localPosition.x + myTaskTextWidth/2, myTaskCompleteLinelocPos.y, myTaskCompleteLinelocPos.z);
			}

			public void setCompleted(bool completed)
			{
				if (completed)
				{
					myTaskCheckbox0.setActive(false);
					myTaskCheckbox1.setActive(true);

                    // The zoom tween is cached on the line's TweenComponent under the show key. It
                    // is built once and then reset and replayed on each completion.
                    var tweener = myTaskCompleteLine.getEntity().GetComponent<TweenComponent>(TweenComponent.TypeIndex);
					var tween = tweener.getTween(ni.game.logic.SystemStrings.str_show);
				    if (tween == null)
				    {
				        tween = zoomEffect();
				        tweener.addTween(ni.game.logic.SystemStrings.str_show, tween);
				    }
                    tween.Reset();
				    TweenManager.Add(tween);
				}
				else
				{
					myTaskCheckbox0.setActive(true);
					myTaskCheckbox1.setActive(false);
				}

				myTaskCompleteLine.setActive(completed);

			}

			public float getTextWidth()
			{
			    return myTaskText.getTextWidth();
			}

		    Tween zoomEffect()
			{
				const float tweenTime = 0.5f;

                // Grows the line's x scale from 0.01 to 1 of the full text-spanning scale over 0.5
                // s, using the cached text width.
                return new FloatTween(tweenTime, 0.01f, 1, EaseCurves3.Calculate, value =>
				{
					if (myTaskCompleteLine != null)
					{
						float floatValue = (float) value;
                        myTaskCompleteLine.transform.localScale = new Vector3((myTaskTextWidth + 0.1f) / myTaskCompleteLineOriginalWidth * floatValue, 1, 1);
					}
				}, true);
			}
		}
    }
}
