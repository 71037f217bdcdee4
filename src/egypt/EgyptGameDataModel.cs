/*
 * After the inherited unSerialize reads the saved state, this class registers a fixed set of
 * integer variables, each with 0 and empty extra arguments. Three go on the gameplay logic object
 * and the rest on the game logic object.
 */
using App.Jobs;
using ni.core;
using ni.game.logic;
using ni.serialization;
using System;
using ni.utils.calc;
using UnityEngine;
using ni.utils.str;

namespace egypt
{
	public class EgyptGameDataModel : DataModel
	{
		public EgyptGameDataModel()
		{
		}

		public void setValueListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
		{

		}

		public override void unSerialize(JsonSerializer serializer)
		{
			// Runs first, so the base data is read before any variable is added.
			base.unSerialize(serializer);

			GameContext.GameplayLogic.addVariableInt(SystemStrings.str_lastLevelNum, Str.Empty, 0, string.Empty);
			GameContext.GameLogic.addVariableInt(SystemStrings.str_lastLevelStars, Str.Empty, 0, string.Empty);
			GameContext.GameLogic.addVariableInt(SystemStrings.str_lastLevelTime, Str.Empty, 0, string.Empty);
			GameContext.GameLogic.addVariableInt(SystemStrings.str_lastLevelBestTime, Str.Empty, 0, string.Empty);
			GameContext.GameplayLogic.addVariableInt(SystemStrings.str_gameplayModeIndex, Str.Empty, 0, string.Empty);
			GameContext.GameplayLogic.addVariableInt(SystemStrings.str_extraModeFlag, Str.Empty, 0, string.Empty);
			GameContext.GameLogic.addVariableInt(EgyptStrings.str_lastSciencePoints, Str.Empty, 0, string.Empty);
			// Runs for i from 0 to 8, building nine names from global.science0.explore.counter to
			// global.science8.explore.counter.
			for (int i = 0; i < 9; i++)
			{
				GameContext.GameLogic.addVariableInt(Str.create("global.science" + i + ".explore.counter"), Str.Empty, 0, string.Empty);
			}
		}
	}
}
