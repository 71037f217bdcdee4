/*
 * Shows a hover popup over a game entity that lists what working with it costs, which workers it
 * needs and what it yields, or, in the shortfall view, only what the player is missing. Event
 * handlers registered in onCreated call showPopup and hidePopup, which pass the actual showing and
 * hiding to a PopupTiming object. Once the popup is shown, a repeating secondary-ticker job
 * refreshes it through updatePopupInfo, and requeueUpdate can schedule a one-off refresh as well.
 * updatePopupInfo resets state through clearPopup, refills the reusable label and line controls
 * through updateInformation and fillLineProductionInfo, then lays out the popup and places it
 * above or below the entity within the camera bounds. myLastEntity, myType and myDescription are
 * shared state: the event handlers write them and every refresh reads them.
 */
using System;
using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using ni;
using ni.camera;
using ni.events;
using ni.game.logic;
using ni.game.based;
using ni.ui;
using ni.ui.alignment;
using ni.ui.controls;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.based.text;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using ScreenEvents;
using Serialization.Values;
using UnityEngine;
using EntityBindActionEvent = ni.game.logic.actions.EntityBindActionEvent;
using EntityShowHideEvent = ni.game.logic.actions.EntityShowHideEvent;


namespace egypt.ui
{
	public class EgyptLevelInfoPopup2 : NIContainer
	{
		/// <summary>
		/// Localization key for the seconds word that fillLineProductionInfo appends after each
		/// production time.
		/// </summary>
		private static readonly Str str_timeWordLocale = Str.create("%seconds%");
		/// <summary>
		/// Display order for cost and worker items on a required row. sortLineItem gives each item
		/// its index in this list, and names not listed keep int.MaxValue, so they sort after every
		/// listed one.
		/// </summary>
		private static readonly List<Str> sortingTemplate = new List<Str>
		{
			Str.create("gold"),
			Str.create("food"),
			Str.create("stone"),
			Str.create("architect"),
			Str.create("sculptor"),
			Str.create("guardsman"),
			Str.create("worker"),
		};

		/// <summary>
		/// Role type whose entities never get a popup on hover.
		/// </summary>
		private static readonly Str str_easterEggItem = Str.create("easterEggItem");

		/// <summary>
		/// Selects what updateInformation builds: the full required and provides view, or a single
		/// row of what is missing.
		/// </summary>
		public enum LevelInfoPopupType
		{
			RequiredResourcesAndWorkers = 0x0,
			NotEnoughResourcesAndWorkers = 0x1
		}

		/// <summary>
		/// One icon, value and colour entry of a required row. Entries are ordered by
		/// positionInLine, so sortingTemplate decides the display order.
		/// </summary>
		public class LineItem : IComparable<LineItem>
		{
			/// <summary>
			/// The int.MaxValue default places items whose icon is not in sortingTemplate after all
			/// listed ones. Among themselves they keep whatever order List.Sort leaves, because
			/// that sort is not stable.
			/// </summary>
			public int positionInLine = int.MaxValue;

			private readonly Str icon;
			private readonly string value;
			private readonly Str fontColour;

			public LineItem(Str iconName, string value, Str fontColour)
			{
				icon = iconName;
				this.value = value;
				this.fontColour = fontColour;
			}

			public Str getIcon()
			{
				return icon;
			}

			public string getValue()
			{
				return value;
			}

			public Str getFontColor()
			{
				return fontColour;
			}

			/// <summary>
			/// Ascending by positionInLine. For example, gold at 0 compared with stone at 2 returns
			/// -1, so gold is drawn first.
			/// </summary>
			public int CompareTo(LineItem other)
			{
				if (positionInLine > other.positionInLine)
				{
					return 1;
				}

				if (positionInLine < other.positionInLine)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Reusable row controls that getLine grows on demand and never removes. Row i pairs with
		/// myLabels[i].
		/// </summary>
		private readonly List<FormattedLine> myLines = new List<FormattedLine>();
		/// <summary>
		/// Label column kept in step with myLines. Labels past the rows used in a refresh are
		/// blanked at the end of updateInformation rather than destroyed.
		/// </summary>
		private readonly List<NITextContainer> myLabels = new List<NITextContainer>();

		private NIContainer myContent;
		private NIContainer myLinesContainer;
		private NIContainer myLabelsContainer;
		private NITextContainer myTitleHolder;
		private NITextContainer myDescriptorHolder;
		private NIContainer myContentHolder;
		/// <summary>
		/// Anchor position passed to showPopup. The default zero vector means the entity's
		/// transform is used instead, as getLastEntityPosition shows.
		/// </summary>
		private Vector3 myLastEntityPosition = new Vector3();
		private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
		private static readonly Str str_Green = Str.create("BrushtypeSemiboldNormalGreen32_OutlineDarkBrown");
		private static readonly Str str_Red = Str.create("BrushtypeSemiboldNormalRed32_OutlineRed");
		/// <summary>
		/// One-shot primary-ticker job from requeueUpdate. It is cancelled and replaced on every
		/// requeue, so at most one is pending.
		/// </summary>
		private Job myFunctionJobTryUpdate;
		private NIContainer topLeft;
		private NIContainer contentMinSize;
		private NIContainer rightBottom;
		private static readonly Str str_DescriptionStyle = Str.create("BrushtypeSemiboldBoldBrown27");
		private static readonly NITextAlignmentOptions descriptionTextAlignment = NITextAlignmentOptions.Center;
		private static readonly Str str_LabelStyle = Str.create("BrushtypeSemiboldBoldDarkBlue27");

		protected Entity myLastEntity;
		protected string myDescription;
		protected Multiline myMultilineBack;
		protected TextObjectTMP myDescriptionTextObject;
		/// <summary>
		/// Repeating secondary-ticker job started by the show callback. Every showPopup and
		/// hidePopup call cancels it through cancelUpdateDataJobs.
		/// </summary>
		private Job myUpdateInfoPopupJob;
		/// <summary>
		/// Gate that showPopup checks. Level load, gameplay pause and the tutorial variable
		/// listener all write it, so it holds whichever of them ran last.
		/// </summary>
		private bool myIsShowEnabled;
		/// <summary>
		/// True only between a non-editor level load and the next unload. Most entity handlers
		/// ignore events while it is false.
		/// </summary>
		private bool myListenEvents;

		protected int levelInfoPopupHideTimeout => AppConfig.LevelInfoPopupHideTimeout;
		protected int levelInfoPopupShowTimeout => AppConfig.LevelInfoPopupShowTimeout;
		protected int levelInfoPopupUpdateTime => AppConfig.LevelInfoPopupUpdateTime;
		protected int levelInfoPopupOffsetY => AppConfig.LevelInfoPopupOffsetY;

		public LevelInfoPopupType myType;
		private static Str strSpot = Str.create("spot");
		/// <summary>
		/// Owns the show and hide delays. showPopup and hidePopup queue through it, and its
		/// LockUpdates flag holds back the requeued refresh.
		/// </summary>
		private PopupTiming myPopupTiming;

		/// <summary>
		/// Rebuilds and repositions the popup for myLastEntity, and the order of steps matters.
		/// Lines are cleared before updateInformation refills them, title and description are set
		/// before layout, and positioning runs after layout because it reads the control's height
		/// and width.
		/// </summary>
		private void updatePopupInfo()
		{
			// clearPopup returns true only when there is no entity. Otherwise it also empties
			// myDescription and may switch myType back to the required view.
			if (clearPopup())
			{
				return;
			}

			for (int i = 0; i < myLines.Count; i++)
			{
				FormattedLine line = myLines[i];
				line.clear();
			}

			updateInformation();

			myTitleHolder.Text.setText(EntityUtils.getLocalizedName(myLastEntity));
			myTitleHolder.applyAlignment();

			// updateInformation sets myDescription only for entities with an actor-work feature,
			// and that value may be null, so it is turned into an empty string before setText.
			if (string.IsNullOrEmpty(myDescription))
			{
				myDescription = string.Empty;
			}

			myDescriptorHolder.Text.setText(myDescription);
			myDescriptorHolder.applyAlignment();

			layout();

			Vector3 pos = getLastEntityPosition();
			TransformComponent transformDataComponent = myLastEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			if (transformDataComponent != null)
			{
				// Half the height of the entity's frame bounding box, used to place the popup just
				// above or just below the entity.
				float entityRadius = transformDataComponent.getBaseObject().calculateFrameAABB().extents.y;
				float entityBottom = pos.y - entityRadius;

				float newY;
				// When less than 0.4 units remain between the entity's top and the camera's max Y,
				// the popup goes below the entity. For example, maxY 5 and entity top 4.8 leave
				// 0.2, so newY is the entity bottom minus the offset. Otherwise the popup sits
				// above the entity by its own height plus the offset.
				if (CameraUtils.getMaxY() - (pos.y + entityRadius) < 0.4f)
				{
					newY = entityBottom - levelInfoPopupOffsetY;
				}
				else
				{
					newY = pos.y + getControlHeight() + entityRadius + levelInfoPopupOffsetY;
				}

				// X centres the popup on the entity using its alignment width, and clampX then
				// keeps it within the left and right camera edges. Y is capped only at the top.
				this.transform.position = new Vector3(clampX(pos.x - this.getAlignmentHolder().getWidthCalcVar().asFloat() / 2.0f),
													  clampY(newY),
													  this.transform.position.z);

				TransformDataComponent.setPosition(this.transform.localPosition);
			}
		}

		/// <summary>
		/// Fills label and line pairs from index 0 and counts them in usedLines. Each section that
		/// produces output takes the next index, so the rows stack without gaps. The cost comes
		/// from the actor-work feature, or from the buy-object feature when that cost is null or
		/// empty.
		/// </summary>
		private void updateInformation()
		{
			int usedLines = 0;
			FeatureCallbacks gameObjectComponent = myLastEntity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
			if (gameObjectComponent != null)
			{
				ActorWorkFeature actorWorkFeature = gameObjectComponent.descriptor.getFeature(SystemStrings.str_actorWork) as ActorWorkFeature;
				FeatureBase returnedToBaseFeature = gameObjectComponent.descriptor.getFeature(SystemStrings.str_returnedToBase);
				// The returned-to-base feature is taken from the actor-work feature when the
				// descriptor itself has none.
				if (returnedToBaseFeature == null && actorWorkFeature != null)
				{
					returnedToBaseFeature = actorWorkFeature.getReturnedToBaseFeature();
				}

				List<CalcVarBase> costOfProduction = null;
				if (actorWorkFeature != null)
				{
					costOfProduction = actorWorkFeature.getCost();
				}

				if (costOfProduction == null || costOfProduction.Count == 0)
				{
					FeatureBase buyObjectFeature = gameObjectComponent.descriptor.getFeature(SystemStrings.str_buyObject);
					if (buyObjectFeature != null)
					{
						costOfProduction = buyObjectFeature.getCost();
					}
				}

				// The shortfall view always takes one row, even when nothing is missing; in that
				// case only its label shows, because the line was cleared beforehand.
				if (myType == LevelInfoPopupType.NotEnoughResourcesAndWorkers)
				{
					NITextContainer label = getLabel(usedLines);
					label.Text.setText("%RESOURCES_NOT_ENOUGHT%");
					label.applyAlignment();
					FormattedLine line = getLine(usedLines);

					addMissingCostInfoToLine(costOfProduction, line);

					if (actorWorkFeature != null)
					{
						addMissingActorsInfoToLine(actorWorkFeature, line);
					}

					++usedLines;
				}
				else if (myType == LevelInfoPopupType.RequiredResourcesAndWorkers)
				{
					// When there is neither a cost nor any actor role, this section is skipped, so
					// no required row appears.
					if ((costOfProduction != null && costOfProduction.Count > 0)
					    || (actorWorkFeature != null && actorWorkFeature.getActorRoles().Count > 0))
					{
						NITextContainer label = getLabel(usedLines);
						label.Text.setText("%RESOURCES_REQUIRED%");
						label.applyAlignment();
						List<LineItem> lineItemList = new List<LineItem>();
						FormattedLine line = getLine(usedLines);

						if (costOfProduction != null && costOfProduction.Count > 0)
						{
							addCostItems(costOfProduction, lineItemList);
						}

						if (actorWorkFeature != null && actorWorkFeature.getActorRoles().Count > 0)
						{
							addActorItems(actorWorkFeature, lineItemList);
						}

						addToLine(line, lineItemList);
						++usedLines;
					}
				}

				// Description text in the entity's work data overrides the actor-work feature's
				// own description.
				if (actorWorkFeature != null)
				{
					WorkDataComponent descriptionsComponent = myLastEntity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
					if (descriptionsComponent != null && descriptionsComponent.data.Get(SystemStrings.str_descriptionText) != null)
					{
						myDescription = ((Str) descriptionsComponent.data.Get(SystemStrings.str_descriptionText)).String;
					}
					else
					{
						myDescription = actorWorkFeature.getDescription();
					}
				}

				// Provides rows appear only in the required view. Each of the three sources below
				// may add one row.
				if (myType == LevelInfoPopupType.RequiredResourcesAndWorkers)
				{
					if (returnedToBaseFeature != null)
					{
						ActionBase resourcesResultAction = returnedToBaseFeature.getActionByType(SystemStrings.str_changeVariables);
						if (resourcesResultAction != null)
						{
							List<CalcVarBase> resourcesResultList = ((ChangeVariablesAction) resourcesResultAction).myVariables;
							if (resourcesResultList.Count > 0)
							{
								NITextContainer label = getLabel(usedLines);
								label.Text.setText("%RESOURCES_PROVIDES%");
								label.applyAlignment();
								FormattedLine line = getLine(usedLines);
								for (int i = 0; i < resourcesResultList.Count; i++)
								{
									CalcVarBase outResourcesInfo = resourcesResultList[i];
									line.addIcon(outResourcesInfo);
									float value = TypeConvert.asFloat(outResourcesInfo.getValue());
									// Each produced resource is drawn as its icon followed by its
									// amount in green.
									line.addText(value.ToString(), str_Green);
								}

								++usedLines;
							}
						}
					}

					if ((gameObjectComponent.descriptor.getFeature(SystemStrings.str_itemProduction) != null)
					    || (gameObjectComponent.descriptor.getFeature(SystemStrings.str_autoproduction) != null))
					{
						// The row index advances only when fillLineProductionInfo actually wrote a
						// row.
						if (fillLineProductionInfo(usedLines, gameObjectComponent.descriptor, "%RESOURCES_PROVIDES%"))
						{
							++usedLines;
						}
					}

					if (actorWorkFeature != null)
					{
						ChangeMeshAnimator changeMeshAnimator = actorWorkFeature.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator) as ChangeMeshAnimator;
						if (changeMeshAnimator != null)
						{
							// Looks up a second descriptor keyed by the descriptor name and the
							// animator sequence, with the object name appended when present, and
							// reports that descriptor's production under the will-provide label.
							// For example, name house, sequence work1 and object name a give
							// house#work1$a.
							string objectDescriptorId = gameObjectComponent.descriptor.getName().String + "#" + changeMeshAnimator.getSequence();
							if (!string.IsNullOrEmpty(gameObjectComponent.descriptor.getObjName()))
							{
								objectDescriptorId += "$" + gameObjectComponent.descriptor.getObjName();
							}

							GameObjectDescriptor gameObjectDescriptor = GameContext.ObjectDescriptors.getGameObjectDescriptor(Str.create(objectDescriptorId));
							if (gameObjectDescriptor != null)
							{
								if (fillLineProductionInfo(usedLines, gameObjectDescriptor, "%WILL_PROVIDE%"))
								{
									++usedLines;
								}
							}
						}
					}
				}
			}

			// Blanks the labels beyond the rows used in this refresh. Their lines were already
			// cleared in updatePopupInfo.
			for (int i = usedLines; i < myLabels.Count; i++)
			{
				NITextContainer label = myLabels[i];
				label.Text.setText(string.Empty);
				label.applyAlignment();
			}
		}

		/// <summary>
		/// Adds an icon and a red count for each role whose required workers exceed those
		/// available. With the current mode enabled, available means total minus locked workers;
		/// otherwise it is the free worker count. For example, 3 needed, 5 total and 4 locked give
		/// a diff of 2, shown in red.
		/// </summary>
		private static void addMissingActorsInfoToLine(ActorWorkFeature actorWorkFeature, FormattedLine line)
		{
			List<Str> actorRoles = actorWorkFeature.getActorRoles();
			for (int i = 0; i < actorRoles.Count; i++)
			{
				Str role = actorWorkFeature.getActorRoles()[i];
				int value = actorWorkFeature.getWorkersAmount(role);
				int diff;
				
				if (GameContext.IsCurrentModeEnabled())
				{
					diff = value- (UnitWorkQueue.getTotalWorkersCount(actorRoles[i])-UnitWorkQueue.getWorkersLockedCount(actorRoles[i]));
				}
				else
				{
					diff = value - UnitWorkQueue.getFreeWorkersCount(role);
				}
				
				if (diff > 0)
				{
					line.addIcon(LogicHelper.getIconName(role));
					line.addText(diff.ToString(), str_Red);
				}
			}
		}

		/// <summary>
		/// Adds a red shortfall for each resource the player holds less of than the cost. For
		/// example, a cost of 50 gold with 30 held shows 20. Resources held in full are left out.
		/// </summary>
		private static void addMissingCostInfoToLine(List<CalcVarBase> costList, FormattedLine line)
		{
			for (int i = 0; i < costList.Count; i++)
			{
				CalcVarBase cost = costList[i];
				Str name = cost.getName();
				float value = TypeConvert.asFloat(cost.getValue());
				float ourValue = TypeConvert.asFloat(GameContext.GameLogic.getVariable(name).getValue());
				if (ourValue < value)
				{
					line.addIcon(cost);
					line.addText((value - ourValue).ToString(), str_Red);
				}
			}
		}

		/// <summary>
		/// Gives each item its sortingTemplate index, or leaves the int.MaxValue default, then
		/// sorts ascending.
		/// </summary>
		private static void sortLineItem(List<LineItem> lineItemList)
		{
			for (int i = 0; i < lineItemList.Count; i++)
			{
				Str itemName = lineItemList[i].getIcon();
				
				if (sortingTemplate.Contains(itemName))
				{
					lineItemList[i].positionInLine = sortingTemplate.IndexOf(itemName);
				}
			}
			
			lineItemList.Sort();
		}

		/// <summary>
		/// Sorts first so the row follows sortingTemplate order, then writes each item as an icon
		/// resolved from its name followed by its coloured value.
		/// </summary>
		private static void addToLine(FormattedLine line, List<LineItem> lineItemList)
		{
			sortLineItem(lineItemList);
			for (int i = 0; i < lineItemList.Count; i++)
			{
				LineItem lineItem = lineItemList[i];
				line.addIcon(LogicHelper.getIconName(lineItem.getIcon()));
				line.addText(lineItem.getValue(), lineItem.getFontColor());
			}
		}

		/// <summary>
		/// Lists every role with its full required count, not the shortfall. The count is red when
		/// total minus locked workers is below it, whichever mode is current, unlike
		/// addMissingActorsInfoToLine.
		/// </summary>
		private static void addActorItems(ActorWorkFeature actorWorkFeature, List<LineItem> lineItemList)
		{
			List<Str> actorRoles = actorWorkFeature.getActorRoles();
			for (int i = 0; i < actorRoles.Count; i++)
			{
				Str role = actorWorkFeature.getActorRoles()[i];
				int value = actorWorkFeature.getWorkersAmount(role);

				if (UnitWorkQueue.getTotalWorkersCount(actorRoles[i]) - UnitWorkQueue.getWorkersLockedCount(actorRoles[i]) < value)
				{
					lineItemList.Add(new LineItem(role, value.ToString(), str_Red));
				}
				else
				{
					lineItemList.Add(new LineItem(role, value.ToString(), str_Green));
				}
			}
		}

		/// <summary>
		/// Lists each cost at its full amount, red when the held variable is below it and green
		/// otherwise. For example, a cost of 10 stone with 10 held is green, because the test is
		/// strictly less than.
		/// </summary>
		private static void addCostItems(List<CalcVarBase> costList, List<LineItem> lineItemList)
		{
			for (int i = 0; i < costList.Count; i++)
			{
				CalcVarBase cost = costList[i];

				float value = TypeConvert.asFloat(cost.getValue());
				float ourValue = TypeConvert.asFloat(GameContext.GameLogic.getVariable(cost.getName()).getValue());

				if (ourValue < value)
				{
					lineItemList.Add(new LineItem(cost.getName(), value.ToString(), str_Red));
				}
				else
				{
					lineItemList.Add(new LineItem(cost.getName(), value.ToString(), str_Green));
				}
			}
		}

		/// <summary>
		/// Writes one production row at lineIndex and returns whether it did. A features menu with
		/// any entries left after filtering takes priority, and its feature icons fill the row.
		/// Otherwise auto-production and item production are queried, and the row shows the
		/// produced value with its time in seconds.
		/// </summary>
		protected bool fillLineProductionInfo(int lineIndex, GameObjectDescriptor gameObjectDescriptor, string lineLabelText)
		{
			FeaturesMenuFeature featureMenu = (FeaturesMenuFeature) gameObjectDescriptor.getFeature(SystemStrings.str_featuresMenu);
			if (featureMenu != null)
			{
				List<FeatureBase> validFeatures = featureMenu.getValidFeatures();

				// Walks backward so that RemoveAt does not shift entries still to be checked.
				// Entries whose presentation name contains upgrade, demolish or send are dropped.
				for (int i = validFeatures.Count - 1; i >= 0; i--)
				{
					string presentationName = validFeatures[i].getPresentationName();
					if (presentationName.Contains("upgrade") || presentationName.Contains("demolish") || presentationName.Contains("send"))
					{
						validFeatures.RemoveAt(i);
					}
				}

				if (validFeatures.Count > 0)
				{
					NITextContainer label = getLabel(lineIndex);
					label.Text.setText(lineLabelText);
					label.applyAlignment();
					FormattedLine line = getLine(lineIndex);

					for (int i = 0; i < validFeatures.Count; i++)
					{
						line.addIcon(EgyptUIHelper.getCustomSmallIconName(validFeatures[i].getIconName()));
					}

					return true;
				}
			}

			// Reached when there is no features menu or every menu entry was filtered out.
			List<CalcVarBase> producedResourcesList = new List<CalcVarBase>();
			float productionTime;
			tryAddAutoProductionValue(gameObjectDescriptor, producedResourcesList, out productionTime);

			List<CalcVarBase> producedObjectsList = new List<CalcVarBase>();
			float productionTime2;
			tryAddItemProductionValue(gameObjectDescriptor, producedObjectsList, out productionTime2);

			// No row is written when both production times are zero. The try methods report zero
			// whenever they find nothing to show.
			if (!NIMathUtils.notZero(productionTime2) && !NIMathUtils.notZero(productionTime))
			{
				return false;
			}

			NITextContainer label2 = getLabel(lineIndex);
			label2.Text.setText(lineLabelText);
			label2.applyAlignment();
			CalcVarBase value;
			// The icon is the auto-produced resource when there is an auto-production time;
			// otherwise it is the produced item's resource.
			if (productionTime > 0.0f)
			{
				value = producedResourcesList[0];
			}
			else
			{
				value = producedObjectsList[0];
			}

			FormattedLine line2 = getLine(lineIndex);
			line2.addIcon(value);
			string timeWordLocale = GameContext.Platform.Localize(str_timeWordLocale);
			string addText;
			// With both sources the text reads like "5 (2.5 seconds) + 1 (10 seconds)", using the
			// localized seconds word. With one source, only its part appears.
			if (productionTime > 0.0f && productionTime2 > 0.0f)
			{
				addText = producedResourcesList[0].getValue() + " (" + productionTime + " " + timeWordLocale + ") + " + producedObjectsList[0].getValue() + " (" + productionTime2 + " " + timeWordLocale + ")";
			}
			else if (productionTime > 0.0f)
			{
				addText = producedResourcesList[0].getValue() + " (" + productionTime + " " + timeWordLocale + ")";
			}
			else
			{
				addText = producedObjectsList[0].getValue() + " (" + productionTime2 + " " + timeWordLocale + ")";
			}

			line2.addText(addText, str_DescriptionStyle);

			return true;
		}

		/// <summary>
		/// Builds the control tree once: a background sized to the whole popup, two fixed-size
		/// corner spacers around the content holder, and inside the holder the title, the lines
		/// container and the description, stacked top to bottom. Label and line rows are added
		/// later by getLabel and getLine, and the layout delegates here place them.
		/// </summary>
		private void createControls()
		{
			drawGizmos(Color.magenta);

			myMultilineBack = createObject<Multiline>();
			myMultilineBack.name = "myMultilineBack";
			myMultilineBack.setTexture(Str.create("Textures/ui/level/messagebarbg2"));
			myMultilineBack.size_x = 3;
			myMultilineBack.size_y = 3;
			myMultilineBack.myWidths = new[]
			{
				0.0f,
				0.69f,
				0.0f,
				0.69f,
			};
			myMultilineBack.myHeights = new[]
			{
				0.0f,
				0.6f,
				0.0f,
				0.6f,
			};
			myMultilineBack.myUVX = new[]
			{
				0.0f,
				0.5f,
				0.5f,
				1.0f,
			};
			myMultilineBack.myUVY = new[]
			{
				0.0f,
				0.4285714f,
				0.5714286f,
				1.0f,
			};
			myMultilineBack.buildMesh();
			myMultilineBack.applyModifications();

			addChild(myMultilineBack, Vector3.zero, true);

			topLeft = createObject<NIContainer>();
			topLeft.name = "topLeft";
			topLeft.setControlWidth(0.32f);
			topLeft.setControlHeight(0.28f);
			topLeft.drawGizmos(Color.black);
			addChild(topLeft,Vector3.zero,false);

			myContentHolder = createObject<NIContainer>();
			myContentHolder.name = "myContentHolder";
			myContentHolder.drawGizmos(Color.black);
			addChild(myContentHolder,Vector3.zero,false);

			rightBottom = createObject<NIContainer>();
			rightBottom.name = "rightBottom";
			rightBottom.setControlWidth(0.32f);
			rightBottom.setControlHeight(0.28f);
			rightBottom.drawGizmos(Color.black);
			addChild(rightBottom,Vector3.zero,false);

			contentMinSize = createObject<NIContainer>();
			contentMinSize.name = "contentMinSize";
			contentMinSize.setControlWidth(1.44f);
			contentMinSize.setControlHeight(0.72f);
			contentMinSize.drawGizmos(Color.cyan);
			myContentHolder.addChild(contentMinSize, Vector3.zero,false);

			myContent = createObject<NIContainer>();
			myContent.name = "myContent";
			myContent.drawGizmos(Color.yellow);

			myContentHolder.addChild(myContent, Vector3.zero,false);

			myTitleHolder = createObject<NITextContainer>();
			myTitleHolder.name = "myTitleHolder";
			myTitleHolder.HeightStep = 0.36f;
			myTitleHolder.drawGizmos(Color.magenta);
			TextObjectTMP titleTMP = myTitleHolder.Text;
			titleTMP.setFontStyle(str_TitleTextStyle);
			titleTMP.setTextAsIs(string.Empty);
			titleTMP.drawGizmos(Color.red);
			myTitleHolder.initSize();

			myDescriptorHolder = createObject<NITextContainer>();
			myDescriptorHolder.name = "myDescriptorHolder";
			myDescriptorHolder.HeightStep = 0.36f;
			TextObjectTMP descriptorTMP = myDescriptorHolder.Text;
			descriptorTMP.setAlignment(descriptionTextAlignment);
			descriptorTMP.setFontStyle(str_DescriptionStyle);
			descriptorTMP.setTextAsIs(string.Empty);
			descriptorTMP.drawGizmos(Color.green);
			myDescriptorHolder.initSize();

			myContent.addChild(myTitleHolder, Vector3.zero,false);
			myContent.addChild(myDescriptorHolder, Vector3.zero,false);

			myLinesContainer = createObject<NIContainer>();
			myLinesContainer.name = "myLinesContainer";
			myLinesContainer.drawGizmos(Color.blue);
			myLabelsContainer = createObject<NIContainer>();
			myLabelsContainer.name = "myLabelsContainer";
			myLabelsContainer.drawGizmos(Color.black);

			// Vertical stack: the title sits at the top of the content, the lines container below
			// the title, and the description below the lines.
			myContentHolder.addLayout(new CenterCenterLayout(myContent, myContentHolder, Anchor.CENTER));


			myContent.addLayout(new CenterTopLayout(myTitleHolder, myContent, Anchor.TOP));
			myContent.addLayout(new CenterBottomLayout(myLinesContainer, myTitleHolder, Anchor.TOP));
			myContent.addLayout(new CenterBottomLayout(myDescriptorHolder, myLinesContainer, Anchor.TOP));

			// The first label is aligned to the labels container's top-left, and each later label
			// is aligned against the one before it.
			myLabelsContainer.addLayout(new LayoutDelegate(delegate
			{
				for (int i = 0; i < myLabels.Count; i++)
				{
					if (i > 0)
					{
						Anchor.alignRightBottom(myLabels[i].getAlignmentHolder(), myLabels[i - 1].getAlignmentHolder(), 0f, 0f, Anchor.TOP_RIGHT, false);
					}
					else
					{
						Anchor.alignLeftTop(myLabels[i].getAlignmentHolder(), myLabelsContainer.getAlignmentHolder(), 0f, 0f, Anchor.TOP_LEFT, false);
					}
				}
			}));

			// The first line is aligned against the labels container, and each later line against
			// the line before it.
			myLinesContainer.addLayout(new LayoutDelegate(delegate
			{
				for (int i = 0; i < myLines.Count; i++)
				{
					if (i > 0)
					{
						Anchor.alignLeftBottom(myLines[i].getAlignmentHolder(), myLines[i - 1].getAlignmentHolder(), 0f, 0f, Anchor.TOP_LEFT, false);
					}
					else
					{
						Anchor.alignRightTop(myLines[i].getAlignmentHolder(), myLabelsContainer.getAlignmentHolder(), 0f, 0f, Anchor.TOP_LEFT, false);
					}
				}
			}));

			// The labels container is a child of the lines container, so the two move together
			// under the title.
			myLinesContainer.addChild(myLabelsContainer, Vector3.zero,false);

			myContent.addChild(myLinesContainer, Vector3.zero,false);

			// Outer chain: topLeft at the popup's top-left, the content holder at topLeft's
			// bottom-right, and rightBottom at the content holder's bottom-right.
			addLayout(new LeftTopLayout(topLeft, this));
			addLayout(new RightBottomLayout(myContentHolder, topLeft));
			addLayout(new RightBottomLayout(rightBottom, myContentHolder));

			addTailLayout(new SameSizeAs(myMultilineBack, this));
		}

		/// <summary>
		/// Returns the row at index, creating and appending one when index reaches the count.
		/// Callers ask for indices that rise from zero by at most one, so each call appends at most
		/// one row.
		/// </summary>
		private FormattedLine getLine(int index)
		{
			if (index < myLines.Count)
			{
				return myLines[index];
			}

			FormattedLine line = createObject<FormattedLine>();
			line.name = "line" + myLines.Count;
			line.drawGizmos(Color.green);
			line.setCalcVars(myLinesContainer);
			myLinesContainer.addChild(line, Vector3.zero,false);

			myLines.Add(line);

			return line;
		}

		/// <summary>
		/// Same grow-on-demand rule as getLine, for the label column. New labels start empty and
		/// use the label font style.
		/// </summary>
		private NITextContainer getLabel(int index)
		{
			if (index < myLabels.Count)
			{
				return myLabels[index];
			}

			NITextContainer item = createObject<NITextContainer>();
			item.name = "label" + myLabels.Count;
			item.drawGizmos(Color.green);
			item.HeightStep = 0.36f;
			item.setCalcVars(myLabelsContainer);
			item.Text.setFontStyle(str_LabelStyle);
			item.Text.setTextAsIs(string.Empty);
			item.initSize();
			item.applyAlignment();
			myLabelsContainer.addChild(item, Vector3.zero,false);

			myLabels.Add(item);
			return item;
		}

		/// <summary>
		/// Registers the event handlers, the tutorial listener and the timing object before
		/// base.onCreated, then builds the controls.
		/// </summary>
		protected override void onCreated()
		{
			// Events are handled only outside an editor. A level load enables the popup and event
			// handling only when no editor is running.
			listenEvents<LevelLoadedEvent>(delegate(LevelLoadedEvent evt)
			{
				enablePopup(!GameContext.IsEditorRunning());
				// Cancels pending timing work and force-hides any popup left from the previous
				// level.
				cleanUp();

				myListenEvents = !GameContext.IsEditorRunning();
			});

			listenEvents<LevelUnLoadedEvent>(delegate
			{
				cleanUp();
				myListenEvents = false;
			});

			listenEvents<EntityHoverEnterEvent>(delegate(EntityHoverEnterEvent evt)
			{
				if (myListenEvents && evt.entity != null)
				{
					EntityNameIndex dc = evt.entity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
					// Hover shows the popup only for named entities that are not spots, easter-egg
					// items, entities marked for work or entities under construction, and always
					// starts in the required view.
					if (dc != null && dc.DefaultName != strSpot && EntityUtils.getRoleType(evt.entity) != str_easterEggItem && !UnitWorkQueue.isEntityMarked(evt.entity) && !EntityUtils.isUnderConstruction(evt.entity))
					{
						myType = LevelInfoPopupType.RequiredResourcesAndWorkers;
						showPopup(evt.entity);
					}
				}
			});

			// A check mark on the shown entity hides the popup with a forced hide.
			listenEvents<CheckMarkEvent>(delegate(CheckMarkEvent evt)
			{
				if (myListenEvents && myLastEntity == evt.targetEntity.getEntity())
				{
					hidePopup(true);
				}
			});

			listenEvents<EntityHoverLeaveEvent>(delegate(EntityHoverLeaveEvent evt)
			{
				// Leaving hover is the only entity event here that uses a non-forced hide.
				if (myListenEvents && evt.entity != null && myLastEntity == evt.entity.getEntity())
				{
					hidePopup(false);
				}
			});

			listenEvents<EntityBindActionEvent>(delegate(EntityBindActionEvent evt)
			{
				// Only unbinding hides the popup; a bind event is ignored.
				if (myListenEvents && !evt.myIsBind && myLastEntity == evt.myEntity.getEntity())
				{
					hidePopup(true);
				}
			});

			listenEvents<EntityDestroyedEvent>(delegate(EntityDestroyedEvent evt)
			{
				if (myListenEvents && myLastEntity == evt.destroyedEntity)
				{
					hidePopup(true);
				}
			});

			listenEvents<EntityShowHideEvent>(delegate(EntityShowHideEvent evt)
			{
				if (myListenEvents && myLastEntity == evt.myEntity.getEntity())
				{
					hidePopup(true);
				}
			});

			// A pause sets the show gate from the click blocker and hides the popup while the
			// blocker is active. This overrides the value set by level load or by the tutorial
			// listener.
			listenEvents<GameplayPauseEvent>(delegate
			{
				enablePopup(!ClickBlocker.isActive());

				if (ClickBlocker.isActive())
				{
					hidePopup(true);
				}
			});

			// Clicks are handled even while myListenEvents is false, and either requeue a refresh
			// or hide the popup. For the shown entity the view type is recomputed first, so the
			// refresh shows the shortfall when resources or workers are lacking.
			listenEvents<EntityClickEvent>(delegate(EntityClickEvent evt)
			{
				if (!UnitWorkQueue.isEntityMarked(evt.myEntity))
				{
					if (myListenEvents && myLastEntity == evt.myEntity.getEntity())
					{
						setPopupType();
					}

					requeueUpdate();
				}
				else
				{
					hidePopup();
				}
			});

			// While the tutorial variable is above zero the popup cannot show; for example, a new
			// value of 1 sets the gate to false. The destroy handler removes the listener by its
			// id.
			CalcVarBase tutorialVar = GameContext.GameLogic.getVariable(SystemStrings.str_IsTutorialActive);
			ulong tutorialVarListenerId = tutorialVar.addValueListener(delegate(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
			{
				myIsShowEnabled = TypeConvert.asFloat(newValue) <= 0;
			});

			addDestroyHandler(delegate
			{
				tutorialVar.removeValueListener(tutorialVarListenerId);
				cleanUp();
			});

			// The timing object must exist before any handler runs, because showPopup, hidePopup
			// and cleanUp all use it. Its show and hide delays come from AppConfig.
			myPopupTiming = new PopupTiming(this, levelInfoPopupShowTimeout, levelInfoPopupHideTimeout, 0.1f);

			base.onCreated();

			setCalcVars(null);

			createControls();
		}

		/// <summary>
		/// Schedules one refresh on the primary ticker and replaces any pending one, so repeated
		/// clicks collapse into a single update. The job refreshes only if the popup is active.
		/// While PopupTiming locks updates it returns before cancelling itself, so it stays
		/// registered with the ticker.
		/// </summary>
		public void requeueUpdate()
		{
			if (myFunctionJobTryUpdate != null)
			{
				GameContext.PrimaryTicker.Cancel(myFunctionJobTryUpdate);
				myFunctionJobTryUpdate = null;
			}
			myFunctionJobTryUpdate = GameContext.PrimaryTicker.Add(100, delegate
			{
				if (isActive())
				{
					if (myPopupTiming.LockUpdates) return;
					updatePopupInfo();
				}

				GameContext.PrimaryTicker.Cancel(myFunctionJobTryUpdate);
				myFunctionJobTryUpdate = null;
			}, "123", true, 0);
		}

		/// <summary>
		/// When the feature exists but has no change-variables action, the time is reset to zero
		/// further down, so the caller sees no auto-production.
		/// </summary>
		private static bool tryAddAutoProductionValue(GameObjectDescriptor gameObjectDescriptor, List<CalcVarBase> resourcesList, out float productionTime)
		{
			FeatureBase autoproduction = gameObjectDescriptor.getFeature(SystemStrings.str_autoproduction);
			if (autoproduction != null)
			{
				// getTime is divided by 1000, so 2500 becomes 2.5 seconds.
				productionTime = autoproduction.getTime() / 1000.0f;
				ChangeVariablesAction value = autoproduction.getActionByType(SystemStrings.str_changeVariables) as ChangeVariablesAction;
				if (value != null)
				{
					resourcesList.AddRange(value.myVariables);
					return true;
				}
			}

			productionTime = 0.0f;
			return false;
		}

		/// <summary>
		/// Uses only the first create-object action that spawns an item or food. It resolves that
		/// action's produced object descriptor and adds the resources that descriptor yields on
		/// returning to base. The loop stops at that first spawning action whether or not it
		/// yielded anything, and every path that adds nothing ends with a zero time.
		/// </summary>
		private static bool tryAddItemProductionValue(GameObjectDescriptor gameObjectDescriptor, List<CalcVarBase> resourcesList, out float productionTime)
		{
			FeatureBase itemProduction = gameObjectDescriptor.getFeature(SystemStrings.str_itemProduction);
			if (itemProduction != null)
			{
				productionTime = itemProduction.getTime() / 1000.0f;
				List<ActionBase> actions = itemProduction.getActionsByType(SystemStrings.str_createObject);
				for (int i = 0; i < actions.Count; i++)
				{
					CreateObjectAction createObjectAction = actions[i] as CreateObjectAction;
					if (createObjectAction.getDot() == SystemStrings.str_spawn_item || createObjectAction.getDot() == SystemStrings.str_spawn_food)
					{
						Str producedObjectRole = GameContext.ObjectDescriptors.getDescriptor(createObjectAction.getRole()).getName();
						Str sequence = createObjectAction.getSequence();
						if (Str.isNullOrEmpty(sequence))
						{
							sequence = SystemStrings.str_work0;
						}

						GameObjectDescriptor itemDescriptor = GameContext.ObjectDescriptors.getGameObjectDescriptor(producedObjectRole, sequence, createObjectAction.getObjName());
						if (itemDescriptor != null)
						{
							FeatureBase returnedToBase = itemDescriptor.getFeature(SystemStrings.str_returnedToBase);
							if (returnedToBase != null)
							{
								ActionBase resourcesResultAction = returnedToBase.getActionByType(SystemStrings.str_changeVariables);
								if (resourcesResultAction != null)
								{
									List<CalcVarBase> resourcesResultList = ((ChangeVariablesAction) resourcesResultAction).myVariables;
									if (resourcesResultList.Count > 0)
									{
										resourcesList.AddRange(resourcesResultList);
										return true;
									}
								}
							}
						}

						break;
					}
				}
			}

			productionTime = 0.0f;
			return false;
		}

		/// <summary>
		/// True only when the held variable covers every actor-work cost and every non-empty role
		/// has enough workers; an entity without the feature counts as enough. Worker availability
		/// follows the same mode rule as addMissingActorsInfoToLine.
		/// </summary>
		protected bool isEnoughResourcesAndWorkersToWorkWithMyLastEntity()
		{
			bool notEnoughResources = false;
			bool notEnoughActors = false;
			FeatureCallbacks gameObjectComponent = myLastEntity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
			if (gameObjectComponent != null)
			{
				ActorWorkFeature actorWorkFeature = (ActorWorkFeature) gameObjectComponent.descriptor.getFeature(SystemStrings.str_actorWork);
				if (actorWorkFeature != null)
				{
					List<CalcVarBase> costOfProduction = actorWorkFeature.getCost();
					for (int i = 0; i < costOfProduction.Count; i++)
					{
						// For example, with 30 gold held against a cost of 50, 30 < 50 marks
						// resources as short and stops the cost scan.
						if (TypeConvert.asFloat(GameContext.GameLogic.getVariable(costOfProduction[i].getName()).getValue()) < TypeConvert.asFloat(costOfProduction[i].getValue()))
						{
							notEnoughResources = true;
							break;
						}
					}

					List<Str> actorRoles = actorWorkFeature.getActorRoles();
					for (int i = 0; i < actorRoles.Count; i++)
					{
						if (!Str.isNullOrEmpty(actorRoles[i]))
						{
							if (GameContext.IsCurrentModeEnabled())
							{
								if (UnitWorkQueue.getTotalWorkersCount(actorRoles[i]) - UnitWorkQueue.getWorkersLockedCount(actorRoles[i]) < actorWorkFeature.getWorkersAmount(actorRoles[i]))
								{
									notEnoughActors = true;
									break;
								}
							}
							else
							{
								if (UnitWorkQueue.getFreeWorkersCount(actorRoles[i]) < actorWorkFeature.getWorkersAmount(actorRoles[i]))
								{
									notEnoughActors = true;
									break;
								}
							}
						}
					}
				}
			}

			return !notEnoughResources && !notEnoughActors;
		}

		/// <summary>
		/// The only place that switches to the shortfall view.
		/// </summary>
		public void setPopupType()
		{
			if (isEnoughResourcesAndWorkersToWorkWithMyLastEntity())
			{
				myType = LevelInfoPopupType.RequiredResourcesAndWorkers;
			}
			else
			{
				myType = LevelInfoPopupType.NotEnoughResourcesAndWorkers;
			}
		}

		/// <summary>
		/// True only for entities whose harvest feature reports its popup as not visible. Any other
		/// entity may show the popup.
		/// </summary>
		public bool popupMustBeHidden(Entity entity)
		{
			FeatureCallbacks gameobjectComponent = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
			if (gameobjectComponent != null)
			{
				FeatureBase harvestFeature = gameobjectComponent.descriptor.getFeature(EgyptStrings.str_harvest);
				if (harvestFeature != null)
				{
					if (!harvestFeature.isPopupVisible())
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Called on level load, level unload and destroy. It stops the timing object's work, then
		/// queues a forced hide.
		/// </summary>
		private void cleanUp()
		{
			myPopupTiming.destroy();
			hidePopup(true);
		}

		public virtual void showNow()
		{
			setActive(true);
		}

		public virtual void hideNow()
		{
			setActive(false);
		}

		public void enablePopup(bool isEnabled)
		{
			myIsShowEnabled = isEnabled;
		}

		/// <summary>
		/// Callback handed to PopupTiming to perform the actual hide.
		/// </summary>
		private void _hidePopup()
		{
			hideNow();
		}

		/// <summary>
		/// Stops the periodic refresh at once, while the hide itself goes through PopupTiming. A
		/// hideTimeOut of -1 is passed on unchanged.
		/// </summary>
		public void hidePopup(bool forcedHide = false, int hideTimeOut = -1)
		{
			cancelUpdateDataJobs();

			myPopupTiming.queueHidePopup(forcedHide, _hidePopup, hideTimeOut);
		}

		/// <summary>
		/// Does nothing while the show gate is off or the entity's harvest popup is hidden. It
		/// records the entity and the optional anchor at once, but the refresh job, the first fill
		/// and the activation run only when PopupTiming calls the show callback.
		/// </summary>
		public void showPopup(Entity entity, Vector3 position = default(Vector3), int showTimeOut = -1)
		{
			if (!myIsShowEnabled)
			{
				return;
			}

			if (popupMustBeHidden(entity))
			{
				return;
			}

			cancelUpdateDataJobs();

			myLastEntityPosition = position;
			myLastEntity = entity;
			myPopupTiming.queueShowPopup(delegate
			{
				// The periodic refresh starts before the first fill, so the contents keep
				// following resource and worker counts while the popup is visible.
				myUpdateInfoPopupJob = GameContext.SecondaryTicker.Add(levelInfoPopupUpdateTime, infoPopupUpdater, "UpdateInfoPopupJob", true, 0);

				updatePopupInfo();
				showNow();
			}, _hidePopup, showTimeOut, false);
		}

		private void infoPopupUpdater()
		{
			updatePopupInfo();
		}

		private void cancelUpdateDataJobs()
		{
			if (myUpdateInfoPopupJob != null)
			{
				GameContext.SecondaryTicker.Cancel(myUpdateInfoPopupJob);
				myUpdateInfoPopupJob = null;
			}
		}

		/// <summary>
		/// Returns true when there is nothing to show. Otherwise it empties the description and
		/// switches back to the required view if the player now has enough. It never switches to
		/// the shortfall view.
		/// </summary>
		private bool clearPopup()
		{
			if (myLastEntity == null)
			{
				return true;
			}

			if (isEnoughResourcesAndWorkersToWorkWithMyLastEntity())
			{
				myType = LevelInfoPopupType.RequiredResourcesAndWorkers;
			}

			myDescription = string.Empty;
			return false;
		}

		/// <summary>
		/// A zero vector counts as no anchor, so an anchor of exactly (0,0,0) falls back to the
		/// entity's transform. An entity without a transform gives zero.
		/// </summary>
		protected Vector3 getLastEntityPosition()
		{
			if (myLastEntityPosition != default(Vector3))
			{
				return myLastEntityPosition;
			}

			TransformComponent component = myLastEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			if (component != null)
			{
				return component.getBaseObject().transform.position;
			}

			return Vector3.zero;
		}

		/// <summary>
		/// Keeps x within the camera's left and right edges, each inset by half the popup width.
		/// Min runs before Max, so when the popup is wider than the view the left bound wins. For
		/// example, a right edge of 10, width 4 and x 9 give 8.
		/// </summary>
		protected float clampX(float x)
		{
			float clippedPos = Mathf.Min(x, CameraUtils.getRightTopPoint().x - getControlWidth() / 2.0f);
			clippedPos = Mathf.Max(clippedPos, CameraUtils.getLeftTopPoint().x + getControlWidth() / 2.0f);

			return clippedPos;
		}
		
		/// <summary>
		/// Caps y only at the camera's top edge; there is no lower bound.
		/// </summary>
		protected float clampY(float y)
		{
			return Mathf.Min(y, CameraUtils.getRightTopPoint().y);
		}
	}
}
