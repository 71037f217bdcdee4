using System.Collections.Generic;
using App.Editor.Events;
using App.Jobs;
using ni.game.based;
using ni.game.tutorial;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Script function "openTutorialBox": opens the tutorial fog if it is not open, lights the
	/// first entity of "role" (optional) and shows a tutorial box with "text" at "distance" from
	/// it. With "waitForClick" (default true) the box waits for a click and then closes;
	/// otherwise the command is done at once and the box stays until the next box or the fog
	/// closes.
	/// </summary>
	public class OpenTutorialBox : WaitForClick
	{
		protected TutorialBox myMessageBox;

		private string myText = string.Empty;
		private Str myRole = Str.Empty;
		private float myDistance = 3f;
		private bool myWaitForClick = true;
		private bool myIsOpened;

		public OpenTutorialBox()
			: base("openTutorialBox")
		{
		}

		protected OpenTutorialBox(string name)
			: base(name)
		{
		}

		public override IManuscriptExpression create()
		{
			return new OpenTutorialBox();
		}

		public override IManuscriptExpression clone()
		{
			OpenTutorialBox expression = (OpenTutorialBox)base.clone();
			expression.myText = myText;
			expression.myRole = myRole;
			expression.myDistance = myDistance;
			expression.myWaitForClick = myWaitForClick;
			return expression;
		}

		public override void serialize(JsonSerializer json)
		{
			base.serialize(json);
			json.add("text", myText);
			if (!Str.isNullOrEmpty(myRole))
			{
				json.add("role", myRole);
			}
			json.add("distance", myDistance);
			json.add("waitForClick", myWaitForClick);
		}

		public override void unSerialize(JsonSerializer json)
		{
			base.unSerialize(json);
			myText = json.getString("text", string.Empty);
			myRole = json.getStr("role", Str.Empty);
			myDistance = json.getFloat("distance", 3f);
			myWaitForClick = json.getBool("waitForClick", true);
		}

		protected virtual void createMessageBox()
		{
			myMessageBox = BaseObject.createObject<TutorialBox>(null, true);
		}

		public override bool execute(Manuscript script, float deltaTime)
		{
			if (!myIsOpened)
			{
				open();
				if (!myWaitForClick)
				{
					return true;
				}
				myIsOpened = true;
			}
			if (!base.execute(script, deltaTime))
			{
				return false;
			}
			myIsOpened = false;
			TutorialManager.removeBalloon();
			return true;
		}

		private void open()
		{
			if (!TutorialManager.isFogScreenOpened())
			{
				TutorialManager.openFogScreen();
			}

			BaseObject target = null;
			if (!Str.isNullOrEmpty(myRole))
			{
				List<Entity> entities = GameContext.ObjectDescriptors.getEntitiesWithRole(myRole);
				if (entities != null && entities.Count > 0)
				{
					TutorialManager.addObject(entities[0]);
					TransformComponent transform = entities[0].GetComponent<TransformComponent>(TransformComponent.TypeIndex);
					if (transform != null)
					{
						target = transform.getBaseObject();
					}
				}
			}

			createMessageBox();
			myMessageBox.setBoxText(myText);
			myMessageBox.setShowMouseIcon(myWaitForClick);
			myMessageBox.setTargetDistance(myDistance);
			myMessageBox.setTargetPosition(target != null ? (Vector2)target.transform.position : Vector2.zero);
			GameContext.Windows.addWindow(myMessageBox, WindowType.SystemTopNoModal);
			myMessageBox.setup(target);
			TutorialManager.addBalloon(myMessageBox);
		}
	}
}
