/*
 * Builds a debug options window. On creation, each checkbox is set from a DebugConfig flag, the
 * boot manager, Unity's frame-rate settings or the loaded level, and its listener writes changes
 * back. Most toggles save a DebugConfig flag. The spot and moving-indicator toggles also change
 * live objects in the level. The three frame-rate boxes act as one radio group: checking one
 * applies its rate and clears the other two. The optional boxes are wired only when the layout
 * contains them; the frame-rate boxes are wired without that check.
 */
using UnityEngine;
using ni.ui;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.debug;
using Alignments;
using Effects;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;

namespace App.DebugTools
{
	public class DebugSettingsWindow : UIWindowBase
	{
		private NICheckboxMesh debugStatsCheckbox;
		private NICheckboxMesh unlimitedFpsCheckbox;
		private NICheckboxMesh fps30Checkbox;
		private NICheckboxMesh fps60Checkbox;
		private NICheckboxMesh showSpotsCheckbox;
		private NICheckboxMesh showTutorialsCheckbox;
		private NICheckboxMesh showComicsAndDialogsCheckbox;
		private NICheckboxMesh enableLogsCheckbox;
		private NICheckboxMesh movingIndicatorsCheckbox;

		public DebugSettingsWindow()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();

			// Each box is set to the current state before its listener is attached, so setting the
			// initial value cannot run its handler.
			debugStatsCheckbox = getChildByName<NICheckboxMesh>("DebugStatsCheckbox");
			if (debugStatsCheckbox != null)
			{
				debugStatsCheckbox.setChecked(GameContext.BootManager().isDebugStatsShown());
				debugStatsCheckbox.addListener(onDebugStatsToggled);
			}

			showSpotsCheckbox = getChildByName<NICheckboxMesh>("ShowSpotsCheckbox");
			if (showSpotsCheckbox != null)
			{
				// Shows as checked in an editor or when the saved flag is set. Otherwise it
				// reflects the first spot's renderer.
				showSpotsCheckbox.setChecked(GameContext.IsEditorRunning() || DebugConfig.getBool("ShowSpotsInPlayMode", true) || areSpotsVisible());
				showSpotsCheckbox.addListener(onShowSpotsToggled);
			}

			showTutorialsCheckbox = getChildByName<NICheckboxMesh>("ShowTutorialsCheckbox");
			if (showTutorialsCheckbox != null)
			{
				showTutorialsCheckbox.setChecked(DebugConfig.getBool("AlwaysShowTutorials", false));
				showTutorialsCheckbox.addListener(onShowTutorialsToggled);
			}

			unlimitedFpsCheckbox = getChildByName<NICheckboxMesh>("FPSCheckbox0");
			// "Unlimited" means vSync is off and targetFrameRate is -1, Unity's default. Unity
			// ignores targetFrameRate while vSync is on, so each of the three boxes also tests
			// vSyncCount == 0. With vSync on, none of the three starts checked.
			unlimitedFpsCheckbox.setChecked(QualitySettings.vSyncCount == 0 && Application.targetFrameRate == -1);
			unlimitedFpsCheckbox.addListener(onUnlimitedFpsToggled);

			fps30Checkbox = getChildByName<NICheckboxMesh>("FPSCheckbox1");
			fps30Checkbox.setChecked(QualitySettings.vSyncCount == 0 && Application.targetFrameRate == 30);
			fps30Checkbox.addListener(onFps30Toggled);

			fps60Checkbox = getChildByName<NICheckboxMesh>("FPSCheckbox2");
			fps60Checkbox.setChecked(QualitySettings.vSyncCount == 0 && Application.targetFrameRate == 60);
			fps60Checkbox.addListener(onFps60Toggled);

			showComicsAndDialogsCheckbox = getChildByName<NICheckboxMesh>("ShowComicsAndDialogsCheckbox");
			if (showComicsAndDialogsCheckbox != null)
			{
				showComicsAndDialogsCheckbox.setChecked(DebugConfig.getBool("ShowComicsAndDialogs", true));
				showComicsAndDialogsCheckbox.addListener(onShowComicsAndDialogsToggled);
			}

			enableLogsCheckbox = getChildByName<NICheckboxMesh>("EnableLogsCheckbox");
			if (enableLogsCheckbox != null)
			{
				// A saved flag takes priority; the current logging state is only the default when
				// no flag is stored. The value is applied to GameContext immediately, so opening
				// the window restores the saved preference.
				var logsEnabled = DebugConfig.getBool("EnableLogs", GameContext.IsLoggingEnabled());
				enableLogsCheckbox.setChecked(logsEnabled);
				GameContext.SetLogging(logsEnabled);
				enableLogsCheckbox.addListener((NIButtonBaseMesh button) =>
				{
					// The lambda reassigns the captured local, not a field. It re-reads the box,
					// saves the flag and applies it.
					logsEnabled = enableLogsCheckbox.isChecked();
					DebugConfig.setBool("EnableLogs", enableLogsCheckbox.isChecked(), true);
					GameContext.SetLogging(logsEnabled);
				});
			}

			movingIndicatorsCheckbox = getChildByName<NICheckboxMesh>("MovingIndicatorsCheckbox");
			if (movingIndicatorsCheckbox != null)
			{
				movingIndicatorsCheckbox.setChecked(DebugConfig.getBool("EnableMovingIndicators", true));
				movingIndicatorsCheckbox.addListener(onMovingIndicatorsToggled);
			}
		}

		/// <summary>
		/// Samples only the first spot's MeshRenderer and treats its state as the state of all
		/// spots. Returns true when no EELevelObject is loaded or the level has no spots.
		/// </summary>
		private bool areSpotsVisible()
		{
			var visible = true;
			var levelObject = LevelObject.getLevelObject() as EELevelObject;
			if (levelObject != null)
			{
				var spots = levelObject.getSpots();
				if (spots.GetCount() > 0)
				{
					var holder = spots.GetAt(0).GetComponent<SpotHolder>(SpotHolder.TypeIndex);
					Renderer spotRenderer = holder.spot.GetComponent<MeshRenderer>();
					visible = spotRenderer.enabled;
				}
			}
			return visible;
		}

		private void onDebugStatsToggled(NIButtonBaseMesh button)
		{
			GameContext.BootManager().showDebugStats(debugStatsCheckbox.isChecked());
		}

		/// <summary>
		/// Outside an editor, sets every spot's MeshRenderer to the box's state and saves it as
		/// ShowSpotsInPlayMode, which onCreated reads back. Inside an editor, nothing changes and
		/// the box is re-checked.
		/// </summary>
		private void onShowSpotsToggled(NIButtonBaseMesh button)
		{
			// Spots cannot be hidden outside an editor. The box is forced back to checked.
			if (!GameContext.IsEditorRunning())
			{
				var levelObject = LevelObject.getLevelObject() as EELevelObject;
				if (levelObject != null)
				{
					var spots = levelObject.getSpots();
					for (var i = 0; i < spots.GetCount(); i++)
					{
						var holder = spots.GetAt(i).GetComponent<SpotHolder>(SpotHolder.TypeIndex);
						Renderer spotRenderer = holder.spot.GetComponent<MeshRenderer>();
						spotRenderer.enabled = showSpotsCheckbox.isChecked();
					}
				}
				DebugConfig.setBool("ShowSpotsInPlayMode", showSpotsCheckbox.isChecked(), true);
			}
			else
			{
				showSpotsCheckbox.setChecked(true);
			}
		}

		private void onShowTutorialsToggled(NIButtonBaseMesh button)
		{
			DebugConfig.setBool("AlwaysShowTutorials", showTutorialsCheckbox.isChecked(), true);
		}

		/// <summary>
		/// Clicking the checked rate box unchecks it, and the else branch checks it again, so the
		/// selected rate stays selected. Checking this box clears the other two.
		/// </summary>
		private void onUnlimitedFpsToggled(NIButtonBaseMesh button)
		{
			if (unlimitedFpsCheckbox.isChecked())
			{
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = -1;
				fps30Checkbox.setChecked(false);
				fps60Checkbox.setChecked(false);
			}
			else
			{
				unlimitedFpsCheckbox.setChecked(true);
			}
		}

		/// <summary>
		/// Uses the same radio logic as the unlimited box, capped at 30 frames per second.
		/// </summary>
		private void onFps30Toggled(NIButtonBaseMesh button)
		{
			if (fps30Checkbox.isChecked())
			{
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = 30;
				unlimitedFpsCheckbox.setChecked(false);
				fps60Checkbox.setChecked(false);
			}
			else
			{
				fps30Checkbox.setChecked(true);
			}
		}

		private void onFps60Toggled(NIButtonBaseMesh button)
		{
			if (fps60Checkbox.isChecked())
			{
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = 60;
				unlimitedFpsCheckbox.setChecked(false);
				fps30Checkbox.setChecked(false);
			}
			else
			{
				fps60Checkbox.setChecked(true);
			}
		}

		private void onShowComicsAndDialogsToggled(NIButtonBaseMesh button)
		{
			DebugConfig.setBool("ShowComicsAndDialogs", showComicsAndDialogsCheckbox.isChecked(), true);
		}

		/// <summary>
		/// Saves the flag, then walks every entity on every layer and adds or removes its indicator
		/// tween in TweenManager to match the box. Entities without a TweenComponent or without
		/// that tween are skipped. Without an EELevelObject, only the flag changes.
		/// </summary>
		private void onMovingIndicatorsToggled(NIButtonBaseMesh button)
		{
			var indicatorsEnabled = movingIndicatorsCheckbox.isChecked();
			DebugConfig.setBool("EnableMovingIndicators", indicatorsEnabled, true);
			var levelObject = LevelObject.getLevelObject() as EELevelObject;
			if (levelObject != null)
			{
				for (var layer = 0; layer < AppConfig2.GetLayersNumber(); layer++)
				{
					var entities = levelObject.getEntities(layer);
					for (var i = 0; i < entities.Count; i++)
					{
						EntityBase entity = entities[i];
						var tweenComponent = entity.GetComponent<TweenComponent>(TweenComponent.TypeIndex);
						if (tweenComponent != null)
						{
							var indicatorTween = tweenComponent.getTween(ni.game.logic.SystemStrings.str_indicator);
							if (indicatorTween != null)
							{
								if (indicatorsEnabled)
									TweenManager.Add(indicatorTween);
								else
									TweenManager.Remove(indicatorTween);
							}
						}
					}
				}
			}
		}
	}
}
