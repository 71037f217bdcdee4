using System.Collections.Generic;
using App.Cheats;
using App.Editor.Events;
using App.LevelEditor;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using GameContext = App.Jobs.GameContext;

namespace App.DebugTools
{
	/// <summary>
	/// The labels of the selected object (its EntityTagger tags, saved as labelComponentData),
	/// edited as one text with the labels separated by ';'.
	/// </summary>
	public class AdditionalPropertiesPanel : ComponentPanelBase
	{
		private static readonly Str windowPath = Str.create("Data/Windows/EditorAdditionalPropertiesPanel");

		private NIEditBox labelsInputField;
		private Entity boundEntity;

		protected override void onCreated()
		{
			ComponentName = "AdditionalProperties";
			Window = GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
			Window.loadFromFile(windowPath);
			addChild(Window, default(Vector3), false);
			base.onCreated();
			labelsInputField = getChildByName<NIEditBox>("LabelsInputField");
			labelsInputField.setOnValueChangeDelegate(OnLabelsChanged);
		}

		public override void reset()
		{
			base.reset();
			boundEntity = null;
		}

		/// <summary>
		/// False when the object has no tagger; a folded panel is bound without filling the field.
		/// </summary>
		public bool Bind(EntityBase entity)
		{
			EntityTagger tagger = entity.GetComponent<EntityTagger>(EntityTagger.TypeIndex);
			if (tagger == null)
			{
				return false;
			}
			boundEntity = entity as Entity;
			if (UpdateFoldState())
			{
				return true;
			}
			string labels = string.Empty;
			for (int i = 0; i < tagger.tags.Count; i++)
			{
				labels += (i == 0 ? string.Empty : ";") + tagger.tags[i].String;
			}
			labelsInputField.setValue(labels, false);
			return true;
		}

		/// <summary>
		/// Replaces the object's labels by those in the text; empty parts are skipped.
		/// </summary>
		private void OnLabelsChanged(string text)
		{
			if (boundEntity == null)
			{
				return;
			}
			EntityTagger tagger = boundEntity.GetComponent<EntityTagger>(EntityTagger.TypeIndex);
			if (tagger == null)
			{
				return;
			}
			List<Str> oldLabels = new List<Str>(tagger.tags);
			for (int i = 0; i < oldLabels.Count; i++)
			{
				tagger.RemoveTag(boundEntity, oldLabels[i]);
			}
			string[] labels = text.Split(';');
			for (int i = 0; i < labels.Length; i++)
			{
				string label = labels[i].Trim();
				if (label.Length > 0)
				{
					tagger.AddTag(boundEntity, Str.create(label));
				}
			}
		}
	}
}
