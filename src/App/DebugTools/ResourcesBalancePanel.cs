using System.Collections.Generic;
using ni.game.logic;
using ni.ui;
using ni.ui.std;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;
using GameContext = App.Jobs.GameContext;

namespace App.DebugTools
{
	/// <summary>
	/// Cheat overlay (cheat.openResourcesBalanceWindow): one line per resource variable with its
	/// value, its change since the panel was opened and that change per minute.
	/// </summary>
	public class ResourcesBalancePanel : BaseGUIWindow
	{
		private readonly Dictionary<Str, float> startValues = new Dictionary<Str, float>();
		private float startTime;
		private AlignmentStd alignment = AlignmentStd.TopLeft;
		private GUIStyle style;

		public static ResourcesBalancePanel create()
		{
			GameObject panelObject = new GameObject("ResourcesBalancePanel");
			return panelObject.AddComponent<ResourcesBalancePanel>();
		}

		/// <summary>
		/// The corner the lines start from; with TopLeft they run down the screen's left edge.
		/// </summary>
		public void setAlignment(AlignmentStd panelAlignment)
		{
			alignment = panelAlignment;
		}

		private void Start()
		{
			startTime = Time.time;
			foreach (CalcVarBase resource in GameContext.GameLogic.getVariables(SystemStrings.str_resource))
			{
				startValues[resource.getName()] = resource.asFloat();
			}
			style = new GUIStyle();
			style.fontSize = 12;
			style.normal.textColor = Color.white;
		}

		private void OnGUI()
		{
			if (style == null || alignment != AlignmentStd.TopLeft)
			{
				return;
			}
			float minutes = (Time.time - startTime) / 60f;
			foreach (CalcVarBase resource in GameContext.GameLogic.getVariables(SystemStrings.str_resource))
			{
				float value = resource.asFloat();
				float startValue;
				if (!startValues.TryGetValue(resource.getName(), out startValue))
				{
					startValue = value;
					startValues[resource.getName()] = value;
				}
				float change = value - startValue;
				string perMinute = minutes > 0f ? (change / minutes).ToString("0.0") : "0";
				labelClamped(resource.getName().String + ": " + value + " (" + (change >= 0f ? "+" : string.Empty) + change + ", " + perMinute + "/min)", style);
			}
		}
	}
}
