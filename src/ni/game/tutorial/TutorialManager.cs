/*
 * Keeps static state for the tutorial fog screen: one system-top window that blocks key presses,
 * the objects and entities highlighted through that window's dispatcher pump, and at most one
 * arrow and one balloon. openFogScreen closes any earlier screen before building a new window and
 * firing TutorialOpenFogScreenEvent. addObject lifts an entity and its child objects out of
 * darkening and starts a glow tween stored under a shared key. removeObject and removeAllObjects
 * darken them again and destroy that tween. closeFogScreen unblocks keys, drops every highlight
 * without darkening it, and destroys the window.
 */
namespace ni.game.tutorial
{
	/// <summary>
	/// Fired after the fog window is added; it carries no data.
	/// </summary>
	public class TutorialOpenFogScreenEvent : ni.events.AbstractEvent
	{
		public TutorialOpenFogScreenEvent ()
		{
		}
	}

	public static class TutorialManager
	{
		/// <summary>
		/// Key under which addObject stores the glow tween in an entity's TweenComponent and under
		/// which the remove methods destroy it.
		/// </summary>
		static readonly ni.utils.str.Str str_tutorial_brightness_effect = ni.utils.str.Str.create ("tutorial_brightness_effect");

		static ni.ui.UIWindowBaseObject myTutorialWindow = null;
		/// <summary>
		/// Filled together with myEntities by addObject; each object here is also in the fog
		/// window's dispatcher pump.
		/// </summary>
		static System.Collections.Generic.List<ni.game.based.BaseObject> myObjects = new System.Collections.Generic.List<ni.game.based.BaseObject> ();
		static System.Collections.Generic.List<App.Editor.Events.Entity> myEntities = new System.Collections.Generic.List<App.Editor.Events.Entity> ();
		static ni.game.based.BaseObject myArrow = null;
		static ni.game.based.BaseObject myBalloon = null;
		public static bool isDarkenMode = false;

		public static void openFogScreen ()
		{
			// Closing first clears the earlier window and its highlights, so repeated opens leave
			// at most one fog window.
			closeFogScreen ();

			// Keys stay blocked until closeFogScreen unblocks them.
			App.Jobs.GameContext.Windows.blockKeyPressed (true);

			myTutorialWindow = ni.game.based.BaseObject.createObject<ni.ui.UIWindowBaseObject> (null, true);
			myTutorialWindow.name = "TutorialFogScreen";
			App.Jobs.GameContext.Windows.addWindow (myTutorialWindow, ni.ui.WindowType.SystemTop);
			App.Jobs.GameContext.Events.fireEvent (new TutorialOpenFogScreenEvent ());
		}

		static public ni.game.based.BaseObject getArrow ()
		{
			return myArrow;
		}

		public static bool isFogScreenOpened ()
		{
			return myTutorialWindow != null;
		}

		/// <summary>
		/// Setting a new arrow destroys the previous one; addBalloon does the same for the balloon.
		/// </summary>
		public static void addArrow (ni.game.based.BaseObject bo)
		{
			removeArrow ();
			myArrow = bo;
		}

		public static void removeArrow ()
		{
			if (myArrow != null)
			{
				ni.game.based.BaseObject.destroy (myArrow, 0);
				myArrow = null;
			}
		}

		public static void addBalloon (ni.game.based.BaseObject bo)
		{
			removeBalloon ();
			myBalloon = bo;
		}

		public static void removeBalloon ()
		{
			if (myBalloon != null)
			{
				myBalloon.destroy ();
				myBalloon = null;
			}
		}

		static public System.Collections.Generic.List<ni.game.based.BaseObject> getObjects ()
		{
			return myObjects;
		}

		static public System.Collections.Generic.List<App.Editor.Events.Entity> getEntities ()
		{
			return myEntities;
		}

		static public void setDarkenHSBA (App.Editor.Events.Entity entity, bool isDarken = true)
		{
			// The entity must have a RendererHolder2 component; only its renderer, when present,
			// is changed.
			var ratc = entity.GetComponent<App.Editor.Events.RendererHolder2> (App.Editor.Events.RendererHolder2.TypeIndex);
			var renderer = ratc.renderer;
			if (renderer != null)
			{
				renderer.setDarken (isDarken);
			}
		}

		/// <summary>
		/// Entities without a transform component or base object are ignored. Every other one is
		/// added to the fog window's pump, so the fog screen must be open.
		/// </summary>
		static public void addObject (App.Editor.Events.Entity entity, bool allowTween = true)
		{
			var pc = entity.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
			if (pc == null || pc.getBaseObject () == null)
			{
				return;
			}
			// Children are added first, each with the default allowTween, so they get the glow
			// tween even when the parent is added without it.
			for (int i = 0; i < pc.getBaseObject ().transform.childCount; i++)
			{
				var bo = pc.getBaseObject ().transform.GetChild (i).gameObject.GetComponent<ni.game.based.BaseObject> ();
				if (bo != null)
				{
					addObject (bo.getEntity ());
				}
			}
			myObjects.Add (pc.getBaseObject ());
			myEntities.Add (entity);
			myTutorialWindow.addToDispatcherPump (pc.getBaseObject ());
			// With allowTween false the object is only registered: no undarkening and no glow
			// tween.
			if (!allowTween)
			{
				return;
			}
			var text = pc.getBaseObject () as ni.game.based.text.TextObjectTMP;
			if (text != null)
			{
				text.darkenText (false);
			}
			// Uses the base object's renderer, falling back to the entity's RendererHolder2. With
			// neither, it stops after any text undarkening.
			var renderer = pc.getBaseObject ().rendererHolder;
			if (renderer == null)
			{
				var rtc = entity.GetComponent<App.Editor.Events.RendererHolder2> (App.Editor.Events.RendererHolder2.TypeIndex);
				if (rtc == null)
				{
					return;
				}
				renderer = rtc.renderer;
				if (renderer == null)
				{
					return;
				}
			}
			renderer.setDarken (false);
			var tec = entity.GetComponent<App.Editor.Events.TweenComponent> (App.Editor.Events.TweenComponent.TypeIndex);
			if (tec != null)
			{
				// A stored tween is taken out of the manager and reset before being added again,
				// so it restarts from the beginning and is not added twice.
				var t = tec.getTween (str_tutorial_brightness_effect);
				if (t == null)
				{
					t = Effects.EffectFactory.GlowRendererEffect (renderer, false);
					tec.addTween (str_tutorial_brightness_effect, t);
				}
				else
				{
					Effects.TweenManager.Remove (t);
					t.Reset ();
				}
				Effects.TweenManager.Add (t);
			}
		}

		/// <summary>
		/// Reverses addObject for this entity only; its children stay highlighted. A null entity is
		/// ignored.
		/// </summary>
		static public void removeObject (App.Editor.Events.Entity entity)
		{
			if (entity != null)
			{
				var pc = entity.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
				if (pc != null)
				{
					var text = pc.getBaseObject () as ni.game.based.text.TextObjectTMP;
					if (text != null)
					{
						text.darkenText ();
					}
					else
					{
						setDarkenHSBA (entity, true);
					}
					myObjects.Remove (pc.getBaseObject ());
					myTutorialWindow.removeFromDispatcherPump (pc.getBaseObject ());
					var tec = entity.GetComponent<App.Editor.Events.TweenComponent> (App.Editor.Events.TweenComponent.TypeIndex);
					// Only an entity with a TweenComponent got the glow tween in addObject.
					if (tec != null)
					{
						tec.destroyTween (str_tutorial_brightness_effect);
					}
				}
				// The entity leaves the list even when it has no transform component.
				myEntities.Remove (entity);
			}
		}

		/// <summary>
		/// closing = true, as closeFogScreen passes, skips the darkening but still clears the pump,
		/// destroys the glow tweens and removes the arrow and balloon.
		/// </summary>
		static public void removeAllObjects (bool closing = false)
		{
			for (int i = 0; i < myObjects.Count; i++)
			{
				var bo = myObjects [i];
				myTutorialWindow.removeFromDispatcherPump (bo);
			}
			myObjects.Clear ();
			for (int i = 0; i < myEntities.Count; i++)
			{
				var entity = myEntities [i];
				var pc = entity.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
				if (pc != null)
				{
					if (!closing)
					{
						var text = pc.getBaseObject () as ni.game.based.text.TextObjectTMP;
						if (text != null)
						{
							text.darkenText ();
						}
						else
						{
							setDarkenHSBA (entity, true);
						}
					}
					myTutorialWindow.removeFromDispatcherPump (pc.getBaseObject ());
					var tec = entity.GetComponent<App.Editor.Events.TweenComponent> (App.Editor.Events.TweenComponent.TypeIndex);
					if (tec != null)
					{
						tec.destroyTween (str_tutorial_brightness_effect);
					}
				}
			}
			myEntities.Clear ();

			removeArrow ();
			removeBalloon ();
		}

		public static void closeFogScreen ()
		{
			App.Jobs.GameContext.Windows.blockKeyPressed (false);
			removeAllObjects (true);

			// When no screen is open, only the key unblocking and list clearing run.
			if (myTutorialWindow != null)
			{
				App.Jobs.GameContext.Windows.removeWindow (myTutorialWindow);
				myTutorialWindow.destroy ();
				myTutorialWindow = null;
			}
		}

		public static bool isTutorialActive ()
		{
			// The tutorial counts as active when the logic variable converts to an integer above
			// zero.
			return ni.utils.math.TypeConvert.asInt (App.Jobs.GameContext.GameLogic.getVariableValue (ni.game.logic.SystemStrings.str_IsTutorialActive)) > 0;
		}
	}
}
