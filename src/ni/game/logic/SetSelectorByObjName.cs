/*
 * A scripted action that adds or removes a selector marker on entities found by object name and by
 * role. loadFromJson reads the flag, a semicolon-separated role list and an optional custom marker
 * resource. process applies the marker under one shared selector name, so removals here pair with
 * the adds, and then calls complete synchronously.
 */
using System.Collections.Generic;
using App.Editor.Events;
using App.Jobs;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic
{
	public class SetSelectorByObjName : ActionBase
	{
		string[] myRoleNames;
		Str mySelectorName;
		bool isSelect = true;

		public static readonly Str str_SetSelectorByObjName = Str.create("SetSelectorByObjName");
		
		public SetSelectorByObjName()
		{
		}
		
		public override ActionBase createInstance()
		{
			return new SetSelectorByObjName();
		}
		
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			
			isSelect = json.getBool("isSelect", true);
			// Several roles can be given in one string, separated by semicolons.
			myRoleNames = json.getString("roleName", string.Empty).Split(';');
			mySelectorName = json.getStr("selectorName");
		}
		
		public override void process(FeatureBase feature,  Entity entity, Callback complete)
		{
			base.process(feature, entity, complete);

			if (!string.IsNullOrEmpty(myObjName.String))
			{
				// An entity found both by name and by role is only marked once, because
				// addObjectSelector returns early when a marker already exists under this selector
				// name.
				List<Entity> entities = EntityNameIndex.GetEntities(myObjName);
				for (int i = 0; i < entities.Count; ++i)
				{
					Entity entity2 = entities[i];
					if (isSelect)
					{
						ObjectSelector.addObjectSelector(str_SetSelectorByObjName, entity2, mySelectorName);
					}
					else
					{
						ObjectSelector.removeObjectSelector(str_SetSelectorByObjName, entity2);
					}
				}
			}
			
			if (myRoleNames.Length > 0)
			{
				List<Entity> entities = new List<Entity>();
				for (int i = 0; i < myRoleNames.Length; ++i)
				{
					// Results from all roles are combined before processing, so an entity holding
					// several listed roles is visited once per role.
					entities.AddRange(GameContext.ObjectDescriptors.getEntitiesWithRole(Str.create(myRoleNames[i])));
				}
					
				for (int i = 0; i < entities.Count; ++i)
				{
					Entity entity2 = entities[i];
					if (isSelect)
					{
						ObjectSelector.addObjectSelector(str_SetSelectorByObjName, entity2, mySelectorName);
					}
					else
					{
						ObjectSelector.removeObjectSelector(str_SetSelectorByObjName, entity2);
					}
				}
			}
			
			complete();
		}
	}
}
