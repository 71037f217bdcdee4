using App.Cheats;
using App.DebugTools;
using ni.game.based;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using GameContext = App.Jobs.GameContext;

namespace App.LevelEditor
{
	/// <summary>
	/// The composite animation editor's screen, opened as a window from WindowPath through the factory SceneViewFabric
	/// that CheatCommands registers. Opening it starts the editor session (CheatCommands'
	/// debug session) in editor mode; CompositeAnimationEditor.CloseEditor ends it. Children read
	/// from the window file: "ToolBox", "Timeline", "PartList", "Root" (where the composite is
	/// shown) and "Properties" (where the selected part's panels are stacked).
	/// </summary>
	public class SceneView : ComponentStack
	{
		public static readonly Str WindowPath = Str.create("Data/Windows/MAEditor");

		public ToolBox MyToolBox;

		private Timeline timeline;
		private PartList partList;
		private BaseObject root;
		private BaseObject propertiesHolder;
		private TransformPanel transformPanel;
		private MeshAnimatorPanel meshAnimatorPanel;
		private bool isDirty;

		protected override void onCreated()
		{
			base.onCreated();
			MyToolBox = getChildByName<ToolBox>("ToolBox");
			timeline = getChildByName<Timeline>("Timeline");
			partList = getChildByName<PartList>("PartList");
			root = getChildByName<BaseObject>("Root");
			propertiesHolder = getChildByName<BaseObject>("Properties");
			transformPanel = createObject<TransformPanel>();
			propertiesHolder.addChild(transformPanel, default(Vector3), false);
			transformPanel.setActive(false);
			meshAnimatorPanel = createObject<MeshAnimatorPanel>();
			propertiesHolder.addChild(meshAnimatorPanel, default(Vector3), false);
			meshAnimatorPanel.setActive(false);
			// A session left open by an earlier scene stops listening before the new one starts.
			if (CheatCommands.GetDebugSession() != null)
			{
				CheatCommands.GetDebugSession().destroy();
			}
			CheatCommands.CreateDebugSession();
			CheatCommands.GetDebugSession().SetScene(this);
			GameContext.IsEditorRunning(true);
			ReloadResources();
		}

		public Timeline GetTimeline()
		{
			return timeline;
		}

		public PartList GetPartList()
		{
			return partList;
		}

		public BaseObject GetRoot()
		{
			return root;
		}

		/// <summary>
		/// Whether frame is one of the frames of the composite's current sequence.
		/// </summary>
		public bool IsCompositeLayer(int frame)
		{
			BaseObject composite = CheatCommands.GetDebugSession().GetAnimator();
			return composite != null && frame >= 0 && frame < composite.SequenceFrameCount;
		}

		/// <summary>
		/// The name the composite is saved under.
		/// </summary>
		public void SetComposite(string compositeName)
		{
			MyToolBox.nameField.setValue(compositeName, false);
		}

		/// <summary>
		/// Lists the animations that can be loaded or added as parts again.
		/// </summary>
		public void ReloadResources()
		{
			MyToolBox.ReloadAnimations();
		}

		/// <summary>
		/// Shows a newly loaded composite: its parts, and the timeline with all cameras or only
		/// the animator's own.
		/// </summary>
		public void Load(bool showAllCameras)
		{
			timeline.SetShowAllCameras(showAllCameras);
			partList.UpdateInfo();
			SetDirty();
		}

		/// <summary>
		/// The panels, frame and part marks are refreshed on the next update.
		/// </summary>
		public void SetDirty()
		{
			isDirty = true;
		}

		public void updateTransformProperty()
		{
			transformPanel.updatePosition();
		}

		/// <summary>
		/// Stacks the panels of the selected part (or of the composite when none or several are
		/// selected).
		/// </summary>
		public override void ClearAndReset()
		{
			Clear();
			StackOffset = 0f;
			CompositeAnimationEditor session = CheatCommands.GetDebugSession();
			EntityBase part = session != null ? session.GetSelectedPart() : null;
			if (part != null)
			{
				if (transformPanel.Bind(part))
				{
					Add(transformPanel);
				}
				if (meshAnimatorPanel.LoadFromEntity(part))
				{
					Add(meshAnimatorPanel);
				}
			}
		}

		protected override void onUpdateEvent()
		{
			base.onUpdateEvent();
			if (isDirty)
			{
				isDirty = false;
				ClearAndReset();
				timeline.UpdateFrame();
				partList.UpdateMarks();
			}
		}
	}
}
