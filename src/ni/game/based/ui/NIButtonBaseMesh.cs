/*
 * Turns a mesh container into a clickable button with states, a listener delegate, an optional
 * keyboard shortcut and repeat-click blocking. A mouse press records the press and shows the down
 * state. A release over the same top collider schedules a click job on GameContext.PrimaryTicker
 * after myTimeBetweenClicksInMilliseconds. That job hands WindowEvent.btnClick a callback that
 * invokes listeners and fires action events. Every state change goes through setState, which calls
 * the virtual onSetState that subclasses use to pick frames. The shortcut registered in onCreated
 * reaches the same click job.
 */
using App.Jobs;
using ni.events;
using ni.game.gameresources;
using ni.game.gameresources.events;
using ni.serialization;
using ni.ui;
using ni.utils;
using ni.utils.str;
using UnityEngine;
using UnityEngine.Rendering;

namespace ni.game.based.ui
{
	public class NIButtonBaseMesh : NIContainerMesh
	{
		public delegate void onButtonPressed(NIButtonBaseMesh self);

		/// <summary>
		/// setMesh shows a frame for this state only when its integer value lies between 0 and 3.
		/// </summary>
		[SerializeField] private NIButtonStates myCurrentState = NIButtonStates.none;
		private bool myEnabled = true;
		/// <summary>
		/// The pending click job. createClickJob cancels and replaces it, and a destroy handler
		/// cancels it.
		/// </summary>
		private Job myButtonPressedJob;
		private onButtonPressed myActionDelegate;
		/// <summary>
		/// When true, a fired click disables the button until setEnabled(true) is called.
		/// </summary>
		public bool myBlockRepeatedClick = false;
		public KeyCode myKeyCode = KeyCode.None;
		public int myTimeBetweenClicksInMilliseconds = 0;

		/// <summary>
		/// When non-empty, each click fires an ActionEvent with this name.
		/// </summary>
		public string BUTTON_ACTION = string.Empty;

		protected Str myHoverSound;
		protected Str myClickSound;

		private Str myShortcutActionName;

		public NIButtonStates getCurrentState()
		{
			return myCurrentState;
		}

		/// <summary>
		/// Example: a state whose value is 2 shows frame 2; a value outside 0 to 3 keeps the frame
		/// chosen by the base.
		/// </summary>
		public override void setMesh(Str resName)
		{
			base.setMesh(resName);
			int index = (int) myCurrentState;
			if (index >= 0 && index < 4)
			{
				setFrame((int) myCurrentState);
			}
		}

		public void setBlockRepeatedClick(bool blockRepeatedClick)
		{
			myBlockRepeatedClick = blockRepeatedClick;
		}

		public void setTimeBetweenClicks(int timeInMilliseconds)
		{
			myTimeBetweenClicksInMilliseconds = timeInMilliseconds;
		}

		public void addKeyCode(KeyCode keyCode)
		{
			myKeyCode = keyCode;
		}

		public void addListener(onButtonPressed handler)
		{
			// Delegates are multicast, so a handler added twice runs twice per click.
			myActionDelegate += handler;
		}

		public void removeListener(onButtonPressed handler)
		{
			myActionDelegate -= handler;
		}

		public void removeAllListeners()
		{
			myActionDelegate = null;
		}

		protected override void onCreated()
		{
			base.onCreated();

			if (myKeyCode != KeyCode.None)
			{
				// The action name joins the object name and the key name, so "ok" with
				// KeyCode.Return gives "okReturn". The action runs only while the object exists
				// and is active and enabled.
				myShortcutActionName = Str.create(name + myKeyCode);
				GameContext.Shortcuts.registerShortcutCombination(myKeyCode, myShortcutActionName);
				GameContext.Shortcuts.registerShortcutAction(myShortcutActionName, delegate
				{
					if (myBlockRepeatedClick)
					{
						setEnabled(false);
					}

					createClickJob();
				}, () => this != null && isActiveAndEnabled, false);
			}

			addDestroyHandler(new HookHandler(() =>
			{
				if (myKeyCode != KeyCode.None)
				{
					GameContext.Shortcuts.unRegisterShortcutAction(myShortcutActionName);
				}
			}));
		}

		/// <summary>
		/// buttonAction and myBlockRepeatedClick are always written; sounds and the key code only
		/// when set.
		/// </summary>
		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);

			serializer.add("buttonAction", BUTTON_ACTION);
			
			if (!Str.isNullOrEmpty(myHoverSound))
			{
				serializer.add("hoverSound", myHoverSound);
			}
			
			if (!Str.isNullOrEmpty(myClickSound))
			{
				serializer.add("clickSound", myClickSound);
			}
			
			serializer.add("myBlockRepeatedClick", myBlockRepeatedClick);
			
			if (myKeyCode != KeyCode.None)
			{
				serializer.add("myKeyCode", SerializerHelper.stringFromKeyCode(myKeyCode));
			}
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);
			
			BUTTON_ACTION = serializer.getString("buttonAction", string.Empty);

			myHoverSound = serializer.getStr("hoverSound");
			myClickSound = serializer.getStr("clickSound");
			// Repeat-click blocking defaults to true when the key is missing.
			myBlockRepeatedClick = serializer.getBool("myBlockRepeatedClick", true);
			myKeyCode = SerializerHelper.keyCodeFromString(serializer.getString("myKeyCode", string.Empty));
			
			if (callOnCreate)
			{
				onCreated();
			}
			
			// Cancels a pending click job so it cannot fire after the button is destroyed.
			addDestroyHandler(new HookHandler(() =>
			{
				if (myButtonPressedJob != null)
				{
					GameContext.PrimaryTicker.Cancel(myButtonPressedJob);
				}
			}));
		}

		/// <summary>
		/// On a change, the state moves to 0 (enabled) or 3 (disabled). The second check then puts
		/// a disabled button into the disabled state whenever it shows any other state.
		/// </summary>
		public override void setEnabled(bool isEnabled)
		{
			if (myEnabled != isEnabled)
			{
				myEnabled = isEnabled;

				int enabledIndex;
				if (isEnabled)
				{
					enabledIndex = 0;
				}
				else
				{
					enabledIndex = 3;
				}

				setState((NIButtonStates) enabledIndex);
			}

			if (!myEnabled && getCurrentState() != NIButtonStates.disabled)
			{
				setState(NIButtonStates.disabled);
			}
		}

		public override bool isEnabled()
		{
			return myEnabled;
		}

		public bool isHovered()
		{
			return myCurrentState == NIButtonStates.hover;
		}

		public bool isPressed()
		{
			return myCurrentState == NIButtonStates.down;
		}

		/// <summary>
		/// called when state was changed
		/// </summary>
		/// <param name="previousState"></param>
		/// <param name="currentState"></param>
		protected virtual void onSetState(NIButtonStates previousState, NIButtonStates currentState)
		{
		}

		protected virtual void onBeforeClick()
		{
		}

		/// <summary>
		/// set a state and call onSetState method to update behaviour
		/// </summary>
		/// <param name="state"></param>
		public void setState(NIButtonStates state)
		{
			if (myCurrentState != state)
			{
				NIButtonStates prevState = myCurrentState;
				myCurrentState = state;
				onSetState(prevState, myCurrentState);
			}
		}

		private bool myWasActive;
		private bool myWasDown;

		/// <summary>
		/// Only the inactive-to-active edge changes state, to up or disabled. Because myWasActive
		/// starts false, the first active update sets the state.
		/// </summary>
		protected override void onUpdateEvent()
		{
			base.onUpdateEvent();

			bool isActive = isActiveDeeply();

			if (myWasActive != isActive)
			{
				if (isActive)
				{
					if (myEnabled)
					{
						setState(NIButtonStates.up);
					}
					else
					{
						setState(NIButtonStates.disabled);
					}
				}

				myWasActive = isActive;
			}
		}

		protected override void onMouseUp(bool isRButton = false)
		{
			if (isRButton)
			{
				return;
			}

			// according to mouse up and down buttons, we decide if click call is neccesary
			bool wasDown = myWasDown;
			// The flag is cleared before the checks, so a press released while disabled or over
			// another collider does not click later.
			myWasDown = false;

			if (!myEnabled || GameContext.Windows.getTopCollision().collider != getHoverCollider())
			{
				return;
			}

			if (wasDown)
			{
				createClickJob();
			}

			setState(NIButtonStates.hover);
		}

		/// <summary>
		/// Cancelling the previous job collapses repeated clicks within the delay into one. The
		/// callback fires events in this order: listeners, BUTTON_ACTION, "buttonClick:Any", then
		/// "buttonClick:" plus the name captured when the job was created.
		/// </summary>
		private void createClickJob()
		{
			string fullName = getFullnameAsWindowControl();
			
			if (myButtonPressedJob != null)
			{
				GameContext.PrimaryTicker.Cancel(myButtonPressedJob);
			}
			
			myButtonPressedJob =
				GameContext.PrimaryTicker.Add(myTimeBetweenClicksInMilliseconds, () =>
				{
					WindowEvent.btnClick(this, (() =>
					{
						if (myBlockRepeatedClick)
						{
							setEnabled(false);
						}

						myActionDelegate?.Invoke(this);

						if (!string.IsNullOrEmpty(BUTTON_ACTION))
						{
							GameContext.Events.fireEvent(new ActionEvent(BUTTON_ACTION, this));
						}

						GameContext.Events.fireEvent(new ActionEvent("buttonClick:Any", this));

						GameContext.Events.fireEvent(new ActionEvent("buttonClick:" + fullName, this));
					}));
				}, "Button pressed", false, 0);
		}

		protected override void onMouseDown(bool isRButton = false)
		{
			if (!myEnabled || GameContext.Windows.getTopCollision().collider != getHoverCollider())
			{
				return;
			}

			if (isRButton)
			{
				return;
			}

			// The down state and onBeforeClick happen at press time, before any release.
			myWasDown = true;
			setState(NIButtonStates.down);

			onBeforeClick();
		}

		public void setClickSound(Str clickSound)
		{
			myClickSound = clickSound;
		}

		protected override void onHoverEnter()
		{
			if (!myEnabled)
			{
				return;
			}

			setState(NIButtonStates.hover);
		}

		protected override void onHoverLeave()
		{
			if (!myEnabled)
			{
				return;
			}

			setState(NIButtonStates.up);
		}
	}
}
