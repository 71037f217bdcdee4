using App.Jobs;
using ni.game.gameresources.events;
using ni.serialization;
using ni.ui;
using ni.utils.str;

namespace ni.game.based.ui
{
	/// <summary>
	/// Button drawn from a sprite sheet whose frames follow the states up, hover, down and
	/// disabled. A press and release on the button, with the button topmost, is one click: it
	/// reaches the listeners once, through the window event dispatch, so modal windows above
	/// block it.
	/// </summary>
	public class NIButtonBase : SpriteObject
	{
		public delegate void onButtonPressed(NIButtonBase self);

		/// <summary>
		/// "buttonAction": fired as an ActionEvent after the listeners of each click.
		/// </summary>
		public string BUTTON_ACTION = string.Empty;

		private NIButtonStates myCurrentState = NIButtonStates.up;
		private bool myEnabled = true;
		private bool myWasDown;
		private onButtonPressed myActionDelegate;

		protected virtual int getFrameCount()
		{
			return 4;
		}

		/// <summary>
		/// The sheet holds one frame per state, side by side.
		/// </summary>
		public void setSprites(string texturePath)
		{
			setFrameCount(getFrameCount());
			setSprite(Str.create(texturePath), true);
			updateFrame();
		}

		/// <summary>
		/// A hoverable button follows the mouse and takes clicks.
		/// </summary>
		public void setHoverable(bool isHoverable)
		{
			if (isHoverable)
			{
				registerHoverCollider(getCollider());
				registerForUpdates();
			}
			else
			{
				clearHoverCollider();
				unRegisterForUpdates();
			}
		}

		public void addListener(onButtonPressed handler)
		{
			myActionDelegate += handler;
		}

		public void removeAllListeners()
		{
			myActionDelegate = null;
		}

		public override void setEnabled(bool isEnabled)
		{
			myEnabled = isEnabled;
			setState(isEnabled ? NIButtonStates.up : NIButtonStates.disabled);
		}

		public override bool isEnabled()
		{
			return myEnabled;
		}

		protected void setState(NIButtonStates state)
		{
			myCurrentState = state;
			updateFrame();
		}

		protected virtual int getStateFrame()
		{
			return (int)myCurrentState;
		}

		protected void updateFrame()
		{
			setFrame(getStateFrame());
		}

		/// <summary>
		/// Called on the press, before the click is dispatched.
		/// </summary>
		protected virtual void onBeforeClick()
		{
		}

		protected override void onHoverEnter()
		{
			if (myEnabled)
			{
				setState(NIButtonStates.hover);
			}
		}

		protected override void onHoverLeave()
		{
			myWasDown = false;
			if (myEnabled)
			{
				setState(NIButtonStates.up);
			}
		}

		protected override void onMouseDown(bool isRButton = false)
		{
			if (isRButton || !myEnabled || GameContext.Windows.getTopCollision().collider != getHoverCollider())
			{
				return;
			}
			myWasDown = true;
			setState(NIButtonStates.down);
			onBeforeClick();
		}

		protected override void onMouseUp(bool isRButton = false)
		{
			if (isRButton)
			{
				return;
			}
			bool wasDown = myWasDown;
			myWasDown = false;
			if (!myEnabled || GameContext.Windows.getTopCollision().collider != getHoverCollider())
			{
				return;
			}
			setState(NIButtonStates.hover);
			if (wasDown)
			{
				WindowEvent.btnClick(this, delegate
				{
					if (myActionDelegate != null)
					{
						myActionDelegate(this);
					}
					if (!string.IsNullOrEmpty(BUTTON_ACTION))
					{
						GameContext.Events.fireEvent(new ActionEvent(BUTTON_ACTION, this));
					}
				});
			}
		}

		/// <summary>
		/// "sprites" names the state sheet; a button from a file is hoverable.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);
			BUTTON_ACTION = serializer.getString("buttonAction", string.Empty);
			string sprites = serializer.getString("sprites", string.Empty);
			if (!string.IsNullOrEmpty(sprites))
			{
				setSprites(sprites);
				setHoverable(true);
			}
			if (callOnCreate)
			{
				onCreated();
			}
		}
	}
}
