using Alignments;
using App.Jobs;
using ni.game.based.ui;
using UnityEngine;

namespace ni.ui
{
	/// <summary>
	/// Player options, each an optional checkbox kept in the player's stats: "MusicCheckbox",
	/// "SoundCheckbox", "FullscreenCheckbox", "CustomCursorCheckbox" and "HintsCheckbox". The hints choice also
	/// decides whether tutorial scripts run again once the pause window closes.
	/// </summary>
	public class OptionsWindow : UIWindowBase
	{
		/// <summary>
		/// Whether tutorial scripts were running when the game was paused, or were switched on or
		/// off here since; the pause and level start windows restore it.
		/// </summary>
		public static bool lastTutorialScriptsState = true;

		private const string MUSIC_STATE = "MUSIC_CHECKBOX_STATE";
		private const string SOUND_STATE = "SOUND_CHECKBOX_STATE";
		private const string CURSOR_STATE = "CUSTOM_CURSOR_CHECKBOX_STATE";
		private const string HINT_STATE = "CURRENT_HINT_CHECKBOX_STATE";

		protected override void onCreated()
		{
			base.onCreated();

			initCheckbox("MusicCheckbox", GameContext.Stats.getBool(MUSIC_STATE, AppConfig2.IsPlayMusic()), delegate(bool isChecked)
			{
				GameContext.Stats.setBool(MUSIC_STATE, isChecked);
				GameContext.SceneRouter.enableMusic(isChecked);
			});
			initCheckbox("SoundCheckbox", GameContext.Stats.getBool(SOUND_STATE, AppConfig2.IsPlaySound()), delegate(bool isChecked)
			{
				GameContext.Stats.setBool(SOUND_STATE, isChecked);
			});
			initCheckbox("FullscreenCheckbox", Screen.fullScreen, delegate(bool isChecked)
			{
				GameContext.Windows.setFullscreen(isChecked);
			});
			initCheckbox("CustomCursorCheckbox", GameContext.Stats.getBool(CURSOR_STATE, true), delegate(bool isChecked)
			{
				GameContext.Stats.setBool(CURSOR_STATE, isChecked);
				if (isChecked)
				{
					GameContext.Cursors.setCursor(0);
				}
				else
				{
					GameContext.Cursors.resetCursor();
				}
			});
			initCheckbox("HintsCheckbox", GameContext.Stats.getBool(HINT_STATE, AppConfig2.IsShowHints()), delegate(bool isChecked)
			{
				GameContext.Stats.setBool(HINT_STATE, isChecked);
				lastTutorialScriptsState = isChecked;
			});
		}

		/// <summary>
		/// The stats are saved after every change.
		/// </summary>
		private void initCheckbox(string checkboxName, bool isChecked, System.Action<bool> onChange)
		{
			NICheckboxMesh checkbox = getChildByName<NICheckboxMesh>(checkboxName);
			if (checkbox == null)
			{
				return;
			}
			checkbox.setChecked(isChecked);
			checkbox.addListener(delegate
			{
				onChange(checkbox.isChecked());
				GameContext.Stats.Save(false);
			});
		}
	}
}
