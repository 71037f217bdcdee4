/*
 * A popup that shows a building's name and its stats for each level in three columns. onCreated
 * caches per-column icons, stars and column positions into static arrays and makes the OK button
 * close the popup. onShow plays a scale bounce and a slide-up, and hides the popup when the pause
 * window opens. initialize reads game-logic variables named from the object and its level, builds
 * ResourceItem rows under each column and records them in myUsedResourceItems. onHide frees those
 * rows.
 */
using System;
using ni.animation;
using ni.game.based;
using ni.game.based.text;
using ni.events;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils.str;
using ni.utils.calc;
using UnityEngine;
using System.Collections.Generic;
using ni.utils.math;
using Effects;
using ScreenEvents;
using App.Jobs;
using App.Cheats;

namespace egypt.ui
{
	public class BuildingInfoPopup : UIWindowBase
	{
		NIButtonMesh myOkButton;

		TextObjectTMP myHeaderText;
		Multiline myHeaderBack;

		Tween myTween1, myTween2;

		static Job myShowQueueJob;
		static Job myCancelShowAchieveTooltipJob;

		/// <summary>
		/// These static arrays are shared by all instances; each onCreated overwrites them with the
		/// children of the newest popup.
		/// </summary>
		static MeshAnimatorObject[] myBuildingIconsByLevel = new MeshAnimatorObject[] { null, null, null };
		static MeshAnimatorObject[] myIconStars = new MeshAnimatorObject[] { null, null, null };
		static Vector3[] myColumnsPositions = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero };

		static MeshAnimatorObject myIconWorkers1, myIconWorkers2;

		/// <summary>
		/// Offset on y of the first resource row from its column back.
		/// </summary>
		const float resourceIconsTopY = -0.11f;

		/// <summary>
		/// Holds the rows created by initialize until onHide frees them and clears the list.
		/// </summary>
		static List<ResourceItem> myUsedResourceItems = new List<ResourceItem>();

		/// <summary>
		/// Base position; the slide tween adds its moving value to this y.
		/// </summary>
		public Vector3 myPositionOffset = Vector3.zero;

		protected override void onCreated()
		{
			base.onCreated();

			myHeaderText = getChildByName<TextObjectTMP>("HeaderText");
			myHeaderBack = getChildByName<Multiline>("HeaderBack");
			myOkButton = getChildByName<NIButtonMesh>("OkButton");

			myOkButton.addListener(delegate(NIButtonBaseMesh b)
			{
				hideNow();

				ClickBlocker.setActive(false);
			});

			for (int i = 0; i < 3; ++i)
			{
				myBuildingIconsByLevel[i] = getChildByName<MeshAnimatorObject>("Icon" + i);
				myIconStars[i] = getChildByName<MeshAnimatorObject>("IconStars" + i);
				myColumnsPositions[i] = getChildByName<MeshAnimatorObject>("Back" + i).transform.localPosition;
			}

			myIconWorkers1 = getChildByName<MeshAnimatorObject>("IconWorkers1");
			myIconWorkers2 = getChildByName<MeshAnimatorObject>("IconWorkers2");

            // On destroy, both tweens are destroyed and the static show job is cancelled.
            addDestroyHandler(delegate
            {
                if (myTween1 != null)
                    myTween1.destroy();
                if (myTween2 != null)
                    myTween2.destroy();

                destroyShowJob();
            });
		}

		void destroyShowJob()
		{
            // Cancels the job on SecondaryTicker and clears the static reference.
            GameContext.SecondaryTicker.Cancel(myShowQueueJob);
            myShowQueueJob = null;
		}

		protected override void onHide()
		{
			base.onHide();
			myOkButton.setEnabled(true);

			// Each row is freed and the list is cleared, so the next initialize starts with an
			// empty list.
			for (int i = 0; i < myUsedResourceItems.Count; ++i)
				myUsedResourceItems[i].free();
			myUsedResourceItems.Clear();

			// Stops pause events while the popup is hidden; onShow turns listening back on.
			if (myPauseWindowEventListenerHolder != null)
				myPauseWindowEventListenerHolder.unlisten();
		}

		IListenerHolder myPauseWindowEventListenerHolder;

		protected override void onShow()
		{
			// The start pose is scale 0.6 and y -0.3, the values the tweens animate away from.
			transform.localScale = new Vector3(0.6f, 0.6f, transform.localScale.z);
			PositionUtils.SetLocalPositionY(transform, -0.3f);

			// The tweens are built once and reset on each show. The scale rises past 1 to 1.06 and
			// then settles back to 1.
			if (myTween1 == null)
				myTween1 = new TweenSequence(new Tween[] {
												new FloatTween(0.5f, 0.6f, 1.06f, EaseCurves.EaseOut, delegate(object value)
												{
													float tweenValue = (float)value;
													transform.localScale = new Vector3(tweenValue, tweenValue, transform.localScale.z);
												}, false),
												new FloatTween(0.1f, 1.06f, 1, EaseCurves3.Calculate, delegate (object value)
												{
													float tweenValue = (float)value;
													transform.localScale = new Vector3(tweenValue, tweenValue, transform.localScale.z);
												}, false)
											}, false);
			myTween1.Reset();

			TweenManager.Add(myTween1);

			if (myTween2 == null)
				myTween2 = new FloatTween(0.5f, -0.3f, 0, null, delegate (object value)
					{
						// Slides from myPositionOffset.y - 0.3 up to myPositionOffset.y.
						transform.localPosition = new Vector3(myPositionOffset.x, myPositionOffset.y + (float)value, myPositionOffset.z);
					}, false);
			myTween2.Reset();

			TweenManager.Add(myTween2);

			// The listener is registered on the first show and re-enabled on later shows. When the
			// pause window opens, the popup hides and the click blocker is turned off.
			if (myPauseWindowEventListenerHolder == null)
				myPauseWindowEventListenerHolder = GameContext.Events.registerListener<PauseWindowEvent>(delegate (PauseWindowEvent evt)
				{
					if (evt.isOpen)
					{
						hideNow();

						ClickBlocker.setActive(false);
					}
				});
			else
				myPauseWindowEventListenerHolder.listen();
		}

		/// <summary>
		/// Does nothing when objName is null or empty. The header uses presentationName if it is
		/// given, otherwise a localization key built from objName.
		/// </summary>
		public void initialize(string objName, string presentationName)
		{
			if (!string.IsNullOrEmpty(objName))
			{
				setHeaderText(string.IsNullOrEmpty(presentationName) ? StringUtils.asLocalizationKey(objName) : presentationName);

				int upgradeTime = 0;
				// The upgrade time is shown divided by 1000 plus a localized seconds suffix, so
				// 15000 shows as "15". It stays 0 when the variable is missing, and then no time
				// rows are added.
				CalcVarBase baseValue = GameContext.GameLogic.tryGetVariable(Str.create("itemProductionTime_" + objName));
				if (baseValue != null)
					upgradeTime = TypeConvert.asInt(baseValue.getValue());

				// Any objName that contains "house" takes the house branch.
				bool isHouse = objName.Contains("house");

				if (isHouse)
				{
					myIconWorkers1.setActive(false);
					myIconWorkers2.setActive(false);
					// House levels 1 to 3 map to columns 0 to 2 through the descriptors objName_1
					// to objName_3. A missing descriptor hides that column's icon and stars.
					for (int i = 1; i <= 3; ++i)
					{
						Str str = Str.create(objName + "_" + i);
						GameObjectDescriptor descr = GameContext.ObjectDescriptors.getDescriptor(str);

						myIconStars[i - 1].setActive(descr != null);

						if (descr != null)
						{
							myBuildingIconsByLevel[i - 1].setMesh(descr.getIconName());
							myBuildingIconsByLevel[i - 1].setActive(true);

							List<ResourceItem> resourceItems = new List<ResourceItem>();

							// Favor and people are totals up to this level from getResourceValue,
							// and only positive totals get a row.
							int resourceValue = getResourceValue(objName, "favor", i);
							if (resourceValue > 0)
								resourceItems.Add(getResourceItem(EgyptStrings.str_favor, resourceValue.ToString()));
							resourceValue = getResourceValue(objName, "people", i);
							if (resourceValue > 0)
								resourceItems.Add(getResourceItem(EgyptStrings.str_people, resourceValue.ToString()));
							baseValue = GameContext.GameLogic.tryGetVariable(Str.create("item_gold_" + objName + "_" + i));
							if (baseValue != null)
							{
								int intValue = TypeConvert.asInt(baseValue.getValue());
								// Positive values get a "+" prefix; zero and negative values are
								// shown as they are.
								string value = (intValue > 0 ? "+" : "") + StringUtils.formatInt(intValue);
								resourceItems.Add(getResourceItem(EgyptStrings.str_gold, value));

								// In the house branch, a time row follows the gold row in every
								// column, but only when the gold variable exists.
								if (upgradeTime > 0)
									resourceItems.Add(getResourceItem(null, StringUtils.formatInt(upgradeTime / 1000) + GameContext.Platform.Localize(EgyptStrings.str_secondsKey), EgyptStrings.str_sourcesico4));
							}

							showResourceItems(resourceItems, i - 1);

							myUsedResourceItems.AddRange(resourceItems);
						}
						else
							myBuildingIconsByLevel[i - 1].setActive(false);
					}
				}
				else
				{
					// For other buildings, the single descriptor objName_1 decides all three
					// columns: each column gets the same icon, and the worker icons show only if
					// the descriptor exists.
					GameObjectDescriptor descr = GameContext.ObjectDescriptors.getDescriptor(Str.create(objName + "_1"));

					myIconWorkers1.setActive(descr != null);
					myIconWorkers2.setActive(descr != null);

					for (int i = 0; i < 3; ++i)
					{
						myIconStars[i].setActive(false);

						if (descr != null)
						{
							myBuildingIconsByLevel[i].setMesh(descr.getIconName());
							myBuildingIconsByLevel[i].setActive(true);

							List<ResourceItem> resourceItems = new List<ResourceItem>();

							// Here the level suffix runs from 0 to 2, while the house branch uses
							// 1 to 3.
							baseValue = GameContext.GameLogic.tryGetVariable(Str.create("item_gold_" + objName + "_" + i));
							if (baseValue != null)
							{
								int intValue = TypeConvert.asInt(baseValue.getValue());
								string value = (intValue > 0 ? "+" : "") + StringUtils.formatInt(intValue);
								resourceItems.Add(getResourceItem(EgyptStrings.str_gold, value));

								// A time row follows each of gold, food and stone in columns 1 and
								// 2, but never in column 0.
								if (i > 0 && upgradeTime > 0)
									resourceItems.Add(getResourceItem(null, StringUtils.formatInt(upgradeTime / 1000) + GameContext.Platform.Localize(EgyptStrings.str_secondsKey), EgyptStrings.str_sourcesico4));
							}
							baseValue = GameContext.GameLogic.tryGetVariable(Str.create("item_food_" + objName + "_" + i));
							if (baseValue != null)
							{
								int intValue = TypeConvert.asInt(baseValue.getValue());
								string value = (intValue > 0 ? "+" : "") + StringUtils.formatInt(intValue);
								resourceItems.Add(getResourceItem(EgyptStrings.str_food, value));

								if (i > 0 && upgradeTime > 0)
									resourceItems.Add(getResourceItem(null, StringUtils.formatInt(upgradeTime / 1000) + GameContext.Platform.Localize(EgyptStrings.str_secondsKey), EgyptStrings.str_sourcesico4));
							}
							baseValue = GameContext.GameLogic.tryGetVariable(Str.create("item_stone_" + objName + "_" + i));
							if (baseValue != null)
							{
								int intValue = TypeConvert.asInt(baseValue.getValue());
								string value = (intValue > 0 ? "+" : "") + StringUtils.formatInt(intValue);
								resourceItems.Add(getResourceItem(EgyptStrings.str_stone, value));

								if (i > 0 && upgradeTime > 0)
									resourceItems.Add(getResourceItem(null, StringUtils.formatInt(upgradeTime / 1000) + GameContext.Platform.Localize(EgyptStrings.str_secondsKey), EgyptStrings.str_sourcesico4));
							}

							showResourceItems(resourceItems, i);

							myUsedResourceItems.AddRange(resourceItems);
						}
						else
							myBuildingIconsByLevel[i].setActive(false);
					}
				}
			}
		}

		/// <summary>
		/// When no icon is given, the icon comes from the resource name. Time rows pass a null
		/// resource name with an explicit icon. Each item is attached at z -0.2 before its value is
		/// set.
		/// </summary>
		ResourceItem getResourceItem(Str resName, string value, Str icon = null)
		{
			Str iconName = Str.isNullOrEmpty(icon) ? LogicHelper.getIconName(resName) : icon;
            ResourceItem resourceItem = ResourceItem.getOrCreate(iconName, resName);
            addChild(resourceItem, new Vector3(0, 0, -0.2f), false);
            resourceItem.setValue(value);
            return resourceItem;
		}

		/// <summary>
		/// Distance on y between the resource rows in one column.
		/// </summary>
		const float resourceRowsSpacing = 0.4f;

		/// <summary>
		/// Adds up "&lt;resource&gt;_&lt;objName&gt;_&lt;k&gt;_delta" for k from 1 to upgradeLevel,
		/// and missing variables add nothing. For example, deltas 5 and 3 give 8 at level 2.
		/// </summary>
		int getResourceValue(string objName, string resourceName, int upgradeLevel)
		{
			int result = 0;
			for (int i = 1; i <= upgradeLevel; ++i)
			{
				CalcVarBase baseValue = GameContext.GameLogic.tryGetVariable(Str.create(resourceName + "_" + objName + "_" + i + "_delta"));
				if (baseValue != null)
					result += TypeConvert.asInt(baseValue.getValue());
			}

			return result;
		}

		void showResourceItems(List<ResourceItem> resourceItems, int column)
		{
			Vector3 backPosition = myColumnsPositions[column];
			for (int i = 0; i < resourceItems.Count; ++i)
			{
				// Row i is placed at back.y - 0.11 - 0.4 * i, so row 2 lands at back.y - 0.91. Its
				// z is 0.02 less than the column back's.
				resourceItems[i].transform.localPosition = new Vector3(backPosition.x, backPosition.y + resourceIconsTopY - resourceRowsSpacing * i, backPosition.z - 0.02f);
				resourceItems[i].setActive(true);
			}
		}

		void setHeaderText(string text)
		{
			myHeaderText.setText(text, string.Empty);
            // Stretches part 2 of the header back to the text width, applies the change, then
            // moves the back so its centre lines up with the text's x.
            myHeaderBack.setPartWidth(2, myHeaderText.getTextWidth());
			myHeaderBack.applyModifications();

			PositionUtils.SetLocalPositionX(myHeaderBack.transform, myHeaderText.transform.localPosition.x - myHeaderBack.getWindowWidth() / 2);
		}
	}
}
