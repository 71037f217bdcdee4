using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.DebugTools;
using App.Editor.Checkboxes;
using ni.animation.mesh;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using GameContext = App.Jobs.GameContext;

namespace App.LevelEditor
{
	/// <summary>
	/// The composite animation editor's timeline: one row per sequence of the composite, with one
	/// sub-row per camera slot for camera sequences, shown while the row's DropdownCheck is set.
	/// A row's Item checkbox plays that sequence (a sub-row's also its camera); its SelectCheckbox
	/// says whether a part added now is visible in it. FrameText shows the current frame;
	/// PreviousFrameButton, NextFrameButton, AddKeysButton, RemoveKeysButton and
	/// AllCamerasCheckbox act on the current frame.
	/// </summary>
	public class Timeline : UIWindowBase
	{
		private static readonly Str rowPath = Str.create("Data/Windows/MAEditorComponents/TimelineRow");

		/// <summary>
		/// Whether key frames are written for every camera slot or only the animator's own.
		/// </summary>
		public bool showAllCameras;

		private readonly List<ItemRowPanel> rows = new List<ItemRowPanel>();
		private TextObjectTMP frameText;
		private NICheckbox allCamerasCheckbox;

		protected override void onCreated()
		{
			base.onCreated();
			frameText = getChildByName<TextObjectTMP>("FrameText");
			allCamerasCheckbox = getChildByName<NICheckbox>("AllCamerasCheckbox");
			allCamerasCheckbox.addListener(delegate(NIButtonBase checkbox)
			{
				showAllCameras = allCamerasCheckbox.isChecked();
			});
			getChildByName<NIButton>("PreviousFrameButton").addListener(delegate(NIButtonBase button)
			{
				StepFrame(-1);
			});
			getChildByName<NIButton>("NextFrameButton").addListener(delegate(NIButtonBase button)
			{
				StepFrame(1);
			});
			getChildByName<NIButton>("AddKeysButton").addListener(delegate(NIButtonBase button)
			{
				CompositeAnimationEditor session = CheatCommands.GetDebugSession();
				if (session.HasValidFrame())
				{
					session.AddFrameKeys(session.GetFrame());
				}
			});
			getChildByName<NIButton>("RemoveKeysButton").addListener(delegate(NIButtonBase button)
			{
				CompositeAnimationEditor session = CheatCommands.GetDebugSession();
				if (session.HasValidFrame())
				{
					session.RemoveKeyFrames(session.GetFrame());
				}
			});
		}

		/// <summary>
		/// The sequence rows, in the composite's sequence order; camera rows are their children.
		/// </summary>
		public List<ItemRowPanel> GetRows()
		{
			return rows;
		}

		public void SetShowAllCameras(bool show)
		{
			showAllCameras = show;
			allCamerasCheckbox.setChecked(show);
		}

		public void Clear()
		{
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i].destroy();
			}
			rows.Clear();
		}

		/// <summary>
		/// Builds the rows again from the composite's sequences.
		/// </summary>
		public void Reload()
		{
			Clear();
			MeshAnimator composite = CheatCommands.GetDebugSession().GetAnimator();
			if (composite == null)
			{
				return;
			}
			Str currentName = composite.getCurrentSequenceName(false);
			ActionList<Str> sequences = composite.getSequences();
			for (int i = 0; i < sequences.GetCount(); i++)
			{
				Str sequenceName = sequences.GetAt(i);
				ItemRowPanel row = CreateRow(sequenceName, -1);
				row.SetItemChecked(sequenceName == currentName);
				Sequence sequence = composite.getSequence(sequenceName);
				if (sequence.myCameras != null)
				{
					for (int camera = 0; camera < sequence.myCameras.GetCount(); camera++)
					{
						ItemRowPanel cameraRow = CreateRow(Str.create(sequenceName.String + "/" + camera), camera);
						cameraRow.setActive(false);
						row.AddChild(cameraRow);
					}
				}
				rows.Add(row);
			}
			Layout();
			UpdateFrame();
		}

		public void UpdateFrame()
		{
			frameText.setTextAsIs("Frame " + CheatCommands.GetDebugSession().GetFrame());
		}

		/// <summary>
		/// A row's sub-rows follow it while it is unfolded; rows of empty camera slots stay hidden.
		/// </summary>
		private void Layout()
		{
			float y = 0f;
			MeshAnimator composite = CheatCommands.GetDebugSession().GetAnimator();
			for (int i = 0; i < rows.Count; i++)
			{
				ItemRowPanel row = rows[i];
				row.transform.localPosition = new Vector3(0f, y, -0.1f);
				y -= row.getWindowSize().y;
				Sequence sequence = composite.getSequence(row.GetText());
				List<WeightedPanel> cameraRows = row.GetChildren();
				for (int camera = 0; camera < cameraRows.Count; camera++)
				{
					bool shown = row.IsDropdownChecked() && sequence.myCameras.GetAt(camera) != null;
					cameraRows[camera].setActive(shown);
					if (shown)
					{
						cameraRows[camera].transform.localPosition = new Vector3(0f, y, -0.1f);
						y -= cameraRows[camera].getWindowSize().y;
					}
				}
			}
		}

		/// <summary>
		/// camera is -1 for a sequence row.
		/// </summary>
		private ItemRowPanel CreateRow(Str text, int camera)
		{
			ItemRowPanel row = GameContext.Windows.createAsControl<ItemRowPanel>("TimelineRow");
			row.loadFromFile(rowPath);
			addChild(row, default(Vector3), false);
			row.SetText(text);
			// New parts are visible in every sequence unless unticked.
			row.SetSelectChecked(true);
			row.GetItemCheckbox().addListener(delegate(NIButtonBase checkbox)
			{
				PlaySequence(row, camera);
			});
			row.GetDropdownCheckbox().addListener(delegate(NIButtonBase checkbox)
			{
				Layout();
			});
			return row;
		}

		/// <summary>
		/// Switches the composite to the row's sequence (and camera) and goes to its first frame.
		/// </summary>
		private void PlaySequence(ItemRowPanel clickedRow, int camera)
		{
			CompositeAnimationEditor session = CheatCommands.GetDebugSession();
			MeshAnimator composite = session.GetAnimator();
			for (int i = 0; i < rows.Count; i++)
			{
				ItemRowPanel row = rows[i];
				List<WeightedPanel> cameraRows = row.GetChildren();
				bool owner = row == clickedRow || cameraRows.Contains(clickedRow);
				if (owner)
				{
					// The stored pose belongs to the sequence being left.
					session.RefreshCurrent();
					composite.setSequence(row.GetText(), false);
					if (camera >= 0)
					{
						composite.setCameraIndex(camera);
					}
				}
				row.SetItemChecked(owner);
				for (int j = 0; j < cameraRows.Count; j++)
				{
					((ItemRowPanel)cameraRows[j]).SetItemChecked(cameraRows[j] == clickedRow);
				}
			}
			session.SetFrame(-1);
			session.SetCurrentFrame(0);
		}

		private void StepFrame(int step)
		{
			CompositeAnimationEditor session = CheatCommands.GetDebugSession();
			int frame = session.GetFrame() + step;
			if (session.GetScene().IsCompositeLayer(frame))
			{
				session.SetCurrentFrame(frame);
			}
		}
	}
}
