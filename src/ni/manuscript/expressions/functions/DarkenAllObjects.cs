using App.Jobs;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.tutorial;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Script function "darkenAllObjects": turns the tutorial darken mode on and darkens every
	/// active object of the level and of the boot manager (the HUD and root objects). Objects
	/// activated later take the mode on their own.
	/// </summary>
	public class DarkenAllObjects : BinaryFunctionExpression
	{
		public DarkenAllObjects()
			: base("darkenAllObjects")
		{
		}

		protected DarkenAllObjects(string name)
			: base(name)
		{
		}

		public override IManuscriptExpression create()
		{
			return new DarkenAllObjects();
		}

		public override bool execute(Manuscript script, float deltaTime)
		{
			setDarkenMode(true);
			return true;
		}

		protected static void setDarkenMode(bool isDarken)
		{
			TutorialManager.isDarkenMode = isDarken;
			if (LevelObject.getLevelObject() != null)
			{
				setDarken(LevelObject.getLevelObject().GetComponentsInChildren<BaseObject>(), isDarken);
			}
			if (GameContext.BootManager() != null)
			{
				setDarken(GameContext.BootManager().GetComponentsInChildren<BaseObject>(), isDarken);
			}
			GameContext.Events.fireEvent(new DarkenEvent(isDarken));
		}

		/// <summary>
		/// An object destroyed this frame is still in the hierarchy until the frame ends, but its
		/// entity is gone: it is left out.
		/// </summary>
		private static void setDarken(BaseObject[] objects, bool isDarken)
		{
			for (int i = 0; i < objects.Length; i++)
			{
				if (!objects[i].isAlive())
				{
					continue;
				}
				TextObjectTMP text = objects[i] as TextObjectTMP;
				if (text != null)
				{
					text.darkenText(isDarken);
				}
				else
				{
					TutorialManager.setDarkenHSBA(objects[i].getEntity(), isDarken);
				}
			}
		}
	}
}
