using System;
using System.Collections.Generic;
using App.Cheats;
using App.Editor.Events;
using ni.animation;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;

namespace App.LevelEditor
{
	/// <summary>
	/// Tools of the composite animation editor. NameField holds the composite's name (SaveButton or
	/// Ctrl+S saves under it); AnimationsList lists the animations, which LoadButton opens as the
	/// composite and AddPartButton adds to it as a part; SequenceNameField with AddSequenceButton
	/// adds a sequence (with camera slots while CamerasCheckbox is set); PartTypeList sets the
	/// selected part's type; TechPartsCheckbox shows the technical parts; CloseButton leaves.
	/// </summary>
	public class ToolBox : UIWindowBase
	{
		public NIEditBox nameField;

		private NIDropDownList animationsList;
		private NIEditBox sequenceNameField;
		private NICheckbox camerasCheckbox;
		private NIDropDownList partTypeList;
		private NICheckbox techPartsCheckbox;

		protected override void onCreated()
		{
			base.onCreated();
			nameField = getChildByName<NIEditBox>("NameField");
			animationsList = getChildByName<NIDropDownList>("AnimationsList");
			sequenceNameField = getChildByName<NIEditBox>("SequenceNameField");
			camerasCheckbox = getChildByName<NICheckbox>("CamerasCheckbox");
			partTypeList = getChildByName<NIDropDownList>("PartTypeList");
			techPartsCheckbox = getChildByName<NICheckbox>("TechPartsCheckbox");

			partTypeList.initialize(new List<string>(Enum.GetNames(typeof(PartTypeEnum))));
			partTypeList.setOnSelectItemDelegate(delegate
			{
				CheatCommands.GetDebugSession().SetPartType(partTypeList.getSelectedItem());
			});
			techPartsCheckbox.setChecked(SettingsStorage.GetBool("TechPartActive", true));
			techPartsCheckbox.addListener(delegate(NIButtonBase checkbox)
			{
				SettingsStorage.SetBool("TechPartActive", techPartsCheckbox.isChecked(), true);
				CheatCommands.GetDebugSession().SetTechPartHighlight(techPartsCheckbox.isChecked());
			});
			getChildByName<NIButton>("LoadButton").addListener(OnLoadPressed);
			getChildByName<NIButton>("AddPartButton").addListener(OnAddPartPressed);
			getChildByName<NIButton>("AddSequenceButton").addListener(OnAddSequencePressed);
			getChildByName<NIButton>("SaveButton").addListener(OnSavePressed);
			getChildByName<NIButton>("CloseButton").addListener(OnClosePressed);
		}

		/// <summary>
		/// Lists every animation of every category, sorted by name.
		/// </summary>
		public void ReloadAnimations()
		{
			List<Str> animations = new List<Str>();
			List<string> categories = AnimatorRegistry.getCategories();
			for (int i = 0; i < categories.Count; i++)
			{
				animations.AddRange(AnimatorRegistry.getTypesForCategory(categories[i]));
			}
			animations.Sort();
			animationsList.initialize(animations);
		}

		private void OnLoadPressed(NIButtonBase button)
		{
			Str animation = animationsList.getSelectedItem();
			if (!Str.isNullOrEmpty(animation))
			{
				CheatCommands.GetDebugSession().LoadComposite(animation);
			}
		}

		/// <summary>
		/// The new part gets a key at frame 0 of every sequence, visible where the timeline row
		/// is ticked, and goes to the back of the depth order.
		/// </summary>
		private void OnAddPartPressed(NIButtonBase button)
		{
			CompositeAnimationEditor session = CheatCommands.GetDebugSession();
			Str animation = animationsList.getSelectedItem();
			if (Str.isNullOrEmpty(animation) || !session.HasRootPart())
			{
				return;
			}
			EntityBase part = session.AddPart(animation, animation, PartTypeEnum.normal, false);
			EntityNameIndex nameIndex = part.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
			TransformComponent transform = part.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			session.AddKeyFramesForPart(nameIndex.Name, transform.getBaseObject(), 0, true, session.GetScene().GetTimeline().showAllCameras);
			session.updatePartsZ();
			session.GetScene().GetPartList().UpdateInfo();
		}

		private void OnAddSequencePressed(NIButtonBase button)
		{
			string sequenceName = sequenceNameField.getValue().Trim();
			CompositeAnimationEditor session = CheatCommands.GetDebugSession();
			if (sequenceName.Length > 0 && session.HasRootPart())
			{
				session.AddSequence(sequenceName, camerasCheckbox.isChecked());
			}
		}

		private void OnSavePressed(NIButtonBase button)
		{
			string compositeName = nameField.getValue().Trim();
			if (compositeName.Length > 0)
			{
				CheatCommands.GetDebugSession().SaveComposite(Str.create(compositeName), null, true);
			}
		}

		private void OnClosePressed(NIButtonBase button)
		{
			CheatCommands.GetDebugSession().CloseEditor();
		}
	}
}
