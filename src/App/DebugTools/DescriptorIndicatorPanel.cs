/*
 * For the selected entity, shows whether game object descriptors exist under three keys built from
 * its base object. The keys are the object name alone, the name plus the current sequence, and
 * that pair plus the entity's name index. Each indicator is recoloured to mark found or missing. A
 * found descriptor also gets a collider and a click listener that opens its data file, through a
 * small holder class that carries the file name.
 */
namespace App.DebugTools
{
	public class DescriptorIndicatorPanel : global::App.LevelEditor.ComponentPanelBase
	{
		private ni.game.based.MeshAnimatorObject nameIndicator;
		private ni.game.based.MeshAnimatorObject sequenceIndicator;
		private ni.game.based.MeshAnimatorObject objNameIndicator;
		private static readonly ni.utils.str.Str windowPath = ni.utils.str.Str.create("Data/Windows/EditorDescriptorIndicatorPanel");
		public DescriptorIndicatorPanel()
		: base()
		{
		}

		protected override void onCreated()
		{
			// The window is built, loaded and attached before the three indicators are looked up
			// by name among this panel's children. This method does not call base.onCreated, so no
			// fold button is wired and no folded panel is created here.
			this.Window = global::App.Jobs.GameContext.Windows.createAsControl<ni.ui.UIWindowBaseObject>("DescriptorIndicatorPanel");
			this.Window.loadFromFile(windowPath);
			this.addChild(this.Window, new UnityEngine.Vector3(), false);
			this.nameIndicator = this.getChildByName<ni.game.based.MeshAnimatorObject>("DescriptorIndicatorName");
			this.sequenceIndicator = this.getChildByName<ni.game.based.MeshAnimatorObject>("DescriptorIndicatorSequence");
			this.objNameIndicator = this.getChildByName<ni.game.based.MeshAnimatorObject>("DescriptorIndicatorObjName");
		}

		/// <summary>
		/// Refreshes the three indicators for the single selected entity.
		/// </summary>
		public void RefreshIndicators()
		{
			global::App.Cheats.EntityBase selected = global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity();
			// When no entity is selected, or the selected entity has no MeshAnimationState,
			// nothing is refreshed and the indicators keep their previous state.
			if (selected == null) {
				return;
			}

			global::App.Editor.Events.MeshAnimationState animationState = selected.GetComponent<global::App.Editor.Events.MeshAnimationState>(global::App.Editor.Events.MeshAnimationState.TypeIndex);
			if (animationState == null) {
				return;
			}

			global::App.Editor.Events.EntityNameIndex nameIndex = global::App.Cheats.CheatCommands.GetEditorSession().GetSelectedEntity().GetComponent<global::App.Editor.Events.EntityNameIndex>(global::App.Editor.Events.EntityNameIndex.TypeIndex);
			global::App.Editor.Events.TransformComponent transformComponent = selected.GetComponent<global::App.Editor.Events.TransformComponent>(global::App.Editor.Events.TransformComponent.TypeIndex);

			ni.utils.str.Str objectName = transformComponent.getBaseObject().getName();
			string sequenceKey;
			// When the base object is a MeshAnimator, the key uses the sequence name reported by
			// the animation state's meshAnimator. Otherwise it uses play0, so an object named door
			// gives door#play0.
			if (transformComponent.getBaseObject() is ni.animation.mesh.MeshAnimator) {
				sequenceKey = objectName.String + "#" + animationState.meshAnimator.getCurrentSequenceName(false);
			} else {
				sequenceKey = objectName.String + "#play0";
			}

			// The name index follows a $, so door#play0 with Name 7 gives the key door#play0$7.
			string objNameKey = sequenceKey + "$" + nameIndex.Name;
			ni.game.logic.GameObjectDescriptor descriptor = global::App.Jobs.GameContext.ObjectDescriptors.getGameObjectDescriptor(ni.utils.str.Str.create(objNameKey));
			// A found descriptor turns on the indicator's collider and click listener. The opener
			// stores the descriptor's file name because the Callback it wraps takes no arguments.
			if (descriptor != null) {
				DescriptorNameOpener objNameOpener = new DescriptorNameOpener();
				objNameOpener.FileName = global::App.Jobs.GameContext.BootManager().getGameDataModel().getGameObjectDescriptorFileName(descriptor);
				this.objNameIndicator.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(99.7f, 0f, 0f, 1f));
				this.objNameIndicator.myMeshAnimator.addCollider(null);
				this.objNameIndicator.myMeshAnimator.setLBClickListener(new global::App.Jobs.Callback(objNameOpener.Open));
			} else {
				// A missing descriptor gets the opposite-signed HSBA value and has its collider
				// removed.
				this.objNameIndicator.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(-99.7f, 0f, 0f, 1f));
				this.objNameIndicator.myMeshAnimator.removeCollider();
			}

			// The same lookup and styling, applied to the sequence key and the sequence indicator.
			descriptor = global::App.Jobs.GameContext.ObjectDescriptors.getGameObjectDescriptor(ni.utils.str.Str.create(sequenceKey));
			if (descriptor != null) {
				DescriptorSequenceOpener sequenceOpener = new DescriptorSequenceOpener();
				sequenceOpener.FileName = global::App.Jobs.GameContext.BootManager().getGameDataModel().getGameObjectDescriptorFileName(descriptor);
				this.sequenceIndicator.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(99.7f, 0f, 0f, 1f));
				this.sequenceIndicator.myMeshAnimator.addCollider(null);
				this.sequenceIndicator.myMeshAnimator.setLBClickListener(new global::App.Jobs.Callback(sequenceOpener.Open));
			} else {
				this.sequenceIndicator.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(-99.7f, 0f, 0f, 1f));
				this.sequenceIndicator.myMeshAnimator.removeCollider();
			}

			// The bare object name is looked up last and drives the indicator named
			// DescriptorIndicatorName.
			descriptor = global::App.Jobs.GameContext.ObjectDescriptors.getGameObjectDescriptor(objectName);
			if (descriptor != null) {
				DescriptorObjNameOpener nameOpener = new DescriptorObjNameOpener();
				nameOpener.FileName = global::App.Jobs.GameContext.BootManager().getGameDataModel().getGameObjectDescriptorFileName(descriptor);
				this.nameIndicator.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(99.7f, 0f, 0f, 1f));
				this.nameIndicator.myMeshAnimator.addCollider(null);
				this.nameIndicator.myMeshAnimator.setLBClickListener(new global::App.Jobs.Callback(nameOpener.Open));
			} else {
				this.nameIndicator.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(-99.7f, 0f, 0f, 1f));
				this.nameIndicator.myMeshAnimator.removeCollider();
			}
		}

		/// <summary>
		/// Holds one descriptor's file name for its click callback. Open joins Unity's data path,
		/// the name and .txt, giving dataPath/Objects/door.txt for a FileName of Objects/door.
		/// </summary>
		private sealed class DescriptorNameOpener
		{
			internal string FileName;
			public DescriptorNameOpener()
			{
			}

			internal void Open()
			{
				global::App.Cheats.PathUtil.OpenFile(UnityEngine.Application.dataPath + "/" + this.FileName + ".txt");
			}
		}

		/// <summary>
		/// Same as DescriptorNameOpener, used for the sequence indicator.
		/// </summary>
		private sealed class DescriptorSequenceOpener
		{
			internal string FileName;
			public DescriptorSequenceOpener()
			{
			}

			internal void Open()
			{
				global::App.Cheats.PathUtil.OpenFile(UnityEngine.Application.dataPath + "/" + this.FileName + ".txt");
			}
		}

		/// <summary>
		/// Same again, used for the indicator of the bare object name.
		/// </summary>
		private sealed class DescriptorObjNameOpener
		{
			internal string FileName;
			public DescriptorObjNameOpener()
			{
			}

			internal void Open()
			{
				global::App.Cheats.PathUtil.OpenFile(UnityEngine.Application.dataPath + "/" + this.FileName + ".txt");
			}
		}
	}
}
