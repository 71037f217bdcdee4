/*
 * Static helpers that read game state for the building, worker and gift logic. They pull variables
 * out of change-variable actions on object features, infer building properties from substrings of
 * the role name, map a level time to a star count, and read or write per-mode flags in the stats
 * store. The two getFirstChangedVariable overloads form a chain: the descriptor overload fetches a
 * feature's change-variable actions and hands them to the list overload, which
 * getPurchasedGoodsQuantity also uses. Stats keys are built by prefixing the current gameplay
 * mode, so the same gift or science index is tracked separately in each mode.
 */
using System.Collections.Generic;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.based.text;
using egypt.ui;
using ni.utils.math;
using ni.utils.str;
using ni.utils;
using System;
using UnityEngine.UI;
using UnityEngine;
using ni.utils.calc;
using ni.game.logic.actions;
using App.Editor.Events;
using App.Jobs;

namespace egypt.logic
{
	public static class EgyptLogicHelper
	{
		/// <summary>
		/// Returns null when the descriptor has no feature under that name; otherwise it passes
		/// that feature's change-variable actions to the list overload below.
		/// </summary>
		public static CalcVarBase getFirstChangedVariable (GameObjectDescriptor gameObjectDescriptor, Str feature, Str varName = null)
		{
			var featureObj = gameObjectDescriptor.getFeature (feature);
			if (featureObj != null) {
				List<ActionBase> actions = featureObj.getActionsByType (SystemStrings.str_changeVariables);
				return getFirstChangedVariable (actions, varName);
			}
			return null;
		}

		/// <summary>
		/// Thresholds are checked fastest first with a strict less-than, so a time equal to a
		/// threshold falls to the next tier; e.g. with limits 60, 90 and 120, a time of 60 gives 2
		/// stars, 119 gives 1 and 120 gives 0.
		/// </summary>
		public static int getLevelStarsAmount (int levelTime, LevelObject levelObject)
		{
			int amount = 0;
			if (levelTime < levelObject.getLevel3StarsTime()) {
				amount = 3;
			} else if (levelTime < levelObject.getLevel2StarsTime()) {
				amount = 2;
			} else if (levelTime < levelObject.getLevel1StarsTime()) {
				amount = 1;
			}
			return amount;
		}

		/// <summary>
		/// Scans the actions in order and returns the first matching variable of the first
		/// change-variables action that has one, or its very first variable when varName is null; a
		/// null list or no match gives null.
		/// </summary>
		public static CalcVarBase getFirstChangedVariable (List<ActionBase> actions, Str varName = null)
		{
			if (actions != null) {
				for (int i = 0; i < actions.Count; i++) 
				{
					if (actions [i].getType () == SystemStrings.str_changeVariables)
					{
						ChangeVariablesAction changeVariableAction = actions [i] as ChangeVariablesAction;
						var variables = changeVariableAction.getVariables ();
						for (int j = 0; j < variables.Count; j++)
						{
							var calcVariable = variables [j];
							if (varName == null || calcVariable.getName () == varName)
							{
								return calcVariable;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The quantity is the first variable changed by the worker's returned-to-base feature,
		/// converted to int; a null feature, a missing sub-feature or no variable all give 0.
		/// </summary>
		public static int getPurchasedGoodsQuantity (ActorWorkFeature actorWorkFeature)
		{
			if (actorWorkFeature != null) {
				FeatureBase returnedToBaseFeature = actorWorkFeature.getReturnedToBaseFeature ();
				if (returnedToBaseFeature != null) {
					CalcVarBase variable = getFirstChangedVariable (returnedToBaseFeature.getActionsByType (SystemStrings.str_changeVariables));
					if (variable != null) {
						return TypeConvert.asInt (variable.getValue ());
					}
				}
			}

			return 0;
		}

		public static int getWorkersAmountInBuilding (Entity entity)
		{
			return (int)EntityUtils.getObjectFromBlackboard (entity, EgyptStrings.str_arrivedActorsCount);
		}

		/// <summary>
		/// Only entities whose descriptor has the building role type get a level; other entities,
		/// or ones without a descriptor, give 0.
		/// </summary>
		public static int getUpgradeLevel (Entity entity)
		{
			GameObjectDescriptor gameObjectDescriptor = EntityUtils.getGameObjectDescriptor (entity);
			if (gameObjectDescriptor != null && gameObjectDescriptor.getRoleType () == EgyptStrings.str_building) {
				return getUpgradeLevel (gameObjectDescriptor.getRole ());
			}
			return 0;
		}
		public static int getUpgradeLevel (Str role)
		{
			// Level markers are tested in the order 1, 2, 3 as a suffix or infix; e.g. "x_2" and
			// "x_2_y" give 2, a role with no marker gives 0, and a name carrying both "_1_" and
			// "_3" gives 1 because the first match wins.
			if (role.String.EndsWith ("_1") || role.String.Contains ("_1_")) {
				return 1;
			} else if (role.String.EndsWith ("_2") || role.String.Contains ("_2_")) {
				return 2;
			} else if (role.String.EndsWith ("_3") || role.String.Contains ("_3_")) {
				return 3;
			}
			return 0;
		}

		/// <summary>
		/// True only for building-type roles whose name contains the fresco marker; the bust check
		/// below follows the same pattern with its own marker.
		/// </summary>
		public static bool isBuildingHasFresco (Entity entity)
		{
			GameObjectDescriptor gameObjectDescriptor = EntityUtils.getGameObjectDescriptor (entity);
			if (gameObjectDescriptor != null && gameObjectDescriptor.getRoleType () == EgyptStrings.str_building) {
				string str = gameObjectDescriptor.getRole ().String;
				if (str.Contains("_fresko"))
				{
					return true;
				}
			}
			return false;
		}

		public static bool isBuildingHasBust (Entity entity)
		{
			GameObjectDescriptor gameObjectDescriptor = EntityUtils.getGameObjectDescriptor (entity);
			if (gameObjectDescriptor != null && gameObjectDescriptor.getRoleType () == EgyptStrings.str_building) {
				string str = gameObjectDescriptor.getRole ().String;
				if (str.Contains("_bust"))
				{
					return true;
				}
			}
			return false;
		}

		public static bool isBuildPlace (Entity entity)
		{
			Str role = EntityUtils.getRole (entity);
			// Build places are recognised by an exact role match against the two placeholder
			// roles, while houses and production buildings below are recognised by a role prefix
			// and a role infix.
			return role == EgyptStrings.str_buildingplaceforhouse || role == EgyptStrings.str_buildingplaceforproduction;
		}

		public static bool isHouse (Entity entity)
		{
			Str role = EntityUtils.getRole (entity);
			return role.String.StartsWith ("house");
		}

		public static bool isProductionBuilding (Entity entity)
		{
			Str role = EntityUtils.getRole (entity);
			return role.String.Contains ("_production_");
		}

		public static bool isScienceItemExplored(int itemNum)
		{
			// The key joins the current gameplay mode with the item number, so exploration is
			// stored per mode.
			return GameContext.Stats.getBool(GameContext.GetCurrentGameplayMode() + "_SCIENCE_EXPLORED_" + itemNum);
		}

		/// <summary>
		/// Worker idle sequences; the index drawn by randomNormal(0, 2) must stay within these
		/// three entries, and non-worker entities get null.
		/// </summary>
		private static Str[] myWorkerIdleSequences = new Str[]{ SystemStrings.str_idle0, SystemStrings.str_idle1, Str.create("work5") };
		public static Str getRandomIdleSequence (Entity entity)
		{
			if (EntityUtils.getRole (entity) == SystemStrings.str_worker) {
				return myWorkerIdleSequences [NIMathUtils.randomNormal (0, 2)];
			}
			return null;
		}

		public static void setGiftVariableValue(string giftIndexString, int value)
		{
			// Gift state is kept in two places: a game-logic variable named from the gift index,
			// set and read here, and per-mode stats flags for found and shown below.
			GameContext.GameLogic.setVariableValue(Str.create("pharaongift" + giftIndexString), value);
		}

		public static int getGiftVariableValue(string giftIndexString)
		{
			return GameContext.GameLogic.getVariableValueAsInt(Str.create("pharaongift" + giftIndexString));
		}

		public static bool isGiftFound(string giftIndexString)
		{
			// Found flags default to false when absent and are keyed by a gift index string, while
			// shown flags are keyed by an int index.
			return GameContext.Stats.getBool(GameContext.GetCurrentGameplayMode() + "_GIFT_FOUND_" + giftIndexString, false);
		}

		public static void setGiftFound(string giftIndexString)
		{
			GameContext.Stats.setBool(GameContext.GetCurrentGameplayMode() + "_GIFT_FOUND_" + giftIndexString, true);
		}

		public static bool isGiftShown(int giftIndex)
		{
			return GameContext.Stats.getBool(GameContext.GetCurrentGameplayMode() + "_GIFT_SHOWN_" + giftIndex, false);
		}
		
		public static void setGiftShown(int giftIndex)
		{
			GameContext.Stats.setBool(GameContext.GetCurrentGameplayMode() + "_GIFT_SHOWN_" + giftIndex, true);
		}

		public static void setTotalCoinsText (TextObjectTMP textObject)
		{
			if (textObject != null) {
				// Shows the science points total for the current mode through StringUtils
				// formatting; a null text object is ignored.
				int scienceTotalCoins = GameContext.Stats.getInt (GameContext.GetCurrentGameplayMode() +
					"_SCIENCE_POINTS");
				textObject.setTextAsIs (StringUtils.formatInt (scienceTotalCoins));
			}
		}
	}
}
