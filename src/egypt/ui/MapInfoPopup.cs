/*
 * Info popup for a map level: a title plus two centered lines for play count and best time,
 * stacked under the title by layouts. setTexts(int) fills these lines from stats for the current
 * gameplay mode, while the string overload sets them directly. A listener on the tutorial variable
 * allows showing only while its value is zero or less, and it is removed on destroy.
 */
using ni.ui;
using ni.utils.str;
using ni.game.based.text;
using ni.ui.alignment;
using ni.game.based;
using ni.utils.calc;
using ni.utils.math;
using ni.events;
using UnityEngine;
using App.Jobs;
using ScreenEvents;
using Alignments;
using ni.game.logic;

namespace egypt.ui
{
	public class MapInfoPopup : InfoPopupBase
	{
		private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
		private static readonly Str str_TextStyle = Str.create("BrushtypeSemiboldBoldDarkBlue27");
		
		private static readonly Str LEVEL_NOT_AVAILABLE = Str.create("%level_not_available%");
		private static readonly Str LEVEL_PLAYED_TIMES = Str.create("%level_played_times%");
		private static readonly Str best_time_with_value = Str.create("%best_time_with_value%");

		private readonly Str myBackTexture = Str.create("Textures/ui/level/messagebarbg2");
		
		/// <summary>
		/// Created in createControls; each setTexts call overwrites both lines.
		/// </summary>
		private NITextContainer myPlayedTime;
		private NITextContainer myBestTime;
		
		
		public void setTexts(int levelNumber)
		{
			string egyptMode = GameContext.GetCurrentGameplayMode().String;
			
			myTitleHolder.Text.setText("%level_number%", levelNumber.ToString());
			// Clears both lines so values from a previously shown level do not remain when this
			// level is not open.
			myPlayedTime.Text.setText(string.Empty, string.Empty);
			myBestTime.Text.setText(string.Empty, string.Empty);
			
			string playedTimesStr = string.Empty;
			string playedTimesValue = string.Empty;
			string bestTimeStr = string.Empty;
			
			string boardTextToLoad = GameContext.Platform.Localize(LEVEL_NOT_AVAILABLE);
			// A level is open when it is at or before the first not-passed level, or when debug
			// and cheat mode are both on. With a first not-passed level of 5, levels 1 to 5 show
			// stats and level 6 shows only its title.
			if (levelNumber <= LogicHelper.getFirstNotPassedLevel() || (AppConfig2.IsDebugMode() && AppConfig2.IsCheatMode()))
			{
				// Stats keys join the mode string, a fixed part and the level number; level 3
				// reads a key ending in _PLAY_TIMES_LEVEL_3, so counts are kept separately per
				// mode.
				int playedTimes = GameContext.Stats.getInt(egyptMode + "_PLAY_TIMES_LEVEL_" + levelNumber);
				
				playedTimesStr = GameContext.Platform.Localize(LEVEL_PLAYED_TIMES);
				playedTimesValue = StringUtils.formatInt(playedTimes);
				boardTextToLoad = string.Format(playedTimesStr, playedTimesValue);
				myPlayedTime.Text.setText(boardTextToLoad, string.Empty);

				// Best time appears only when the current mode is visible; the stored int is
				// formatted as milliseconds.
				if (GameContext.IsCurrentModeVisible())
				{
					bestTimeStr = string.Format(GameContext.Platform.Localize(best_time_with_value), StringUtils.millisecondsToTimeString(GameContext.Stats.getInt(egyptMode + "_BEST_TIME_LEVEL_" + levelNumber)));
					myBestTime.Text.setText(bestTimeStr, string.Empty);
				}
			}
		}
		
		public void setTexts(string titleText, string firstText = "", string secondText = "")
		{
			myTitleHolder.Text.setText(titleText, string.Empty);
			myPlayedTime.Text.setText(firstText, string.Empty);
			myBestTime.Text.setText(secondText, string.Empty);
		}

		
		protected override void createControls()
		{
			// The base controls are set up first; the title holder's text is then restyled and the
			// two new lines are added to myContent.
			base.createControls();
			
			TextObjectTMP textObject = myTitleHolder.Text;
			textObject.setFontStyle(str_TitleTextStyle);
			
			myPlayedTime = createObject<NITextContainer>(null, true);
			myPlayedTime.name = "myDescriptorHolder";
			myPlayedTime.HeightStep = 0.36f;
			
			textObject = myPlayedTime.Text;
			textObject.setAlignment(NITextAlignmentOptions.Center);
			textObject.setFontStyle(str_TextStyle);
			textObject.setTextAsIs(string.Empty);
			textObject.drawGizmos(Color.green);
		
			// Sized only after the alignment, style and empty text have been applied.
			myPlayedTime.initSize();
			
			myBestTime = createObject<NITextContainer>(null, true);
			myBestTime.name = "myBestTime";
			myBestTime.HeightStep = 0.36f;
			
			textObject = myBestTime.Text;
			textObject.setAlignment(NITextAlignmentOptions.Center);
			textObject.setFontStyle(str_TextStyle);
			textObject.setTextAsIs(string.Empty);
			textObject.drawGizmos(Color.green);
			
			myBestTime.initSize();
			
			myContent.addChild(myPlayedTime);
			myContent.addChild(myBestTime);

			// Each line is laid out against the element before it, played time against the title
			// and best time against played time, forming one centered column.
			myContent.addLayout(new CenterBottomLayout(myPlayedTime, myTitleHolder, Anchor.TOP));
			myContent.addLayout(new CenterBottomLayout(myBestTime, myPlayedTime, Anchor.TOP));
		}

		protected override void onCreated()
		{
			CalcVarBase tutorialVar = GameContext.GameLogic.getVariable(SystemStrings.str_IsTutorialActive);
			ulong tutorialVarListenerId = tutorialVar.addValueListener((calcVar, oldValue, newValue) =>
			{
				// Any value above zero means a tutorial is active and blocks showing the popup.
				myIsShowEnabled = TypeConvert.asFloat(newValue) <= 0f;
			});
			
			addDestroyHandler(()=>
			{
				tutorialVar.removeValueListener(tutorialVarListenerId);
				cleanUp();
			});

			base.onCreated();
		}

		public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
		{
			// The background texture is set before the base initialize runs.
			initBackInfo(myBackTexture);
			base.initialize(showTimeout, hideTimeout, showTweenDuration);
		}
	}
}
