using System;
using System.Collections.Generic;
using App.Jobs;
using ni.events;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.shortcuts
{
	/// <summary>
	/// Keyboard shortcuts: named actions, each with the condition under which it may run, and the
	/// keys bound to those names. Keys come from Config/shortcuts ("shortcuts" [{key, action,
	/// ctrl, shift, alt}]), from buttons with a key and from added shortcuts. A key press with
	/// exactly the bound modifiers runs the action; a repeatable action runs again every
	/// REPEAT_INTERVAL ms while the key stays down.
	/// </summary>
	public class ShortcutManager
	{
		private const int REPEAT_INTERVAL = 100;

		private class ShortcutAction
		{
			public Callback action;
			public ConditionDelegate condition;
			public bool isRepeatable;
		}

		private readonly Dictionary<Str, ShortcutAction> myActions = new Dictionary<Str, ShortcutAction>();
		private readonly List<Shortcut> myShortcuts = new List<Shortcut>();
		private readonly Dictionary<KeyCode, List<Job>> myRepeatJobs = new Dictionary<KeyCode, List<Job>>();

		public ShortcutManager()
		{
			JsonSerializer config = JsonSerializer.createFromTextFile(Str.create("Config/shortcuts"), false);
			JsonSerializer.Array shortcuts = config != null ? config.getArray("shortcuts") : null;
			if (shortcuts != null)
			{
				for (int i = 0; i < shortcuts.size(); i++)
				{
					JsonSerializer item = shortcuts.getItem(i);
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), item.getString("key", "None"));
					myShortcuts.Add(new Shortcut(key, item.getStr("action"), item.getBool("ctrl", false), item.getBool("shift", false), item.getBool("alt", false), null, null, false, null));
				}
			}
			GameContext.Events.registerListener<KeyDownEvent>(onKeyDown);
			GameContext.Events.registerListener<KeyUpEvent>(onKeyUp);
		}

		/// <summary>
		/// Binds a key without modifiers to an action name.
		/// </summary>
		public void registerShortcutCombination(KeyCode key, Str actionName)
		{
			myShortcuts.Add(new Shortcut(key, actionName, false, false, false, null, null, false, null));
		}

		/// <summary>
		/// A null condition lets the action always run. A second action under the same name
		/// replaces the first.
		/// </summary>
		public void registerShortcutAction(Str actionName, Callback action, ConditionDelegate condition, bool isRepeatable)
		{
			ShortcutAction entry = new ShortcutAction();
			entry.action = action;
			entry.condition = condition;
			entry.isRepeatable = isRepeatable;
			myActions[actionName] = entry;
		}

		public void unRegisterShortcutAction(Str actionName)
		{
			myActions.Remove(actionName);
		}

		/// <summary>
		/// Binds the shortcut's key; its own action, if any, is registered under its name.
		/// </summary>
		public void addShortcut(Shortcut shortcut)
		{
			if (shortcut.Action != null)
			{
				registerShortcutAction(shortcut.ActionName, shortcut.Action, shortcut.Condition, shortcut.IsRepeatable);
			}
			myShortcuts.Add(shortcut);
		}

		private void onKeyDown(KeyDownEvent evt)
		{
			bool control = GameContext.Windows.isAnyControlPressed();
			bool shift = GameContext.Windows.isAnyShiftPressed();
			bool alt = GameContext.Windows.isAnyAltPressed();
			for (int i = 0; i < myShortcuts.Count; i++)
			{
				Shortcut shortcut = myShortcuts[i];
				if (!shortcut.matches(evt.myKeyCode, control, shift, alt))
				{
					continue;
				}
				ShortcutAction entry;
				if (myActions.TryGetValue(shortcut.ActionName, out entry) && runAction(entry) && entry.isRepeatable)
				{
					List<Job> jobs;
					if (!myRepeatJobs.TryGetValue(evt.myKeyCode, out jobs))
					{
						jobs = new List<Job>();
						myRepeatJobs.Add(evt.myKeyCode, jobs);
					}
					jobs.Add(GameContext.PrimaryTicker.Add(REPEAT_INTERVAL, delegate { runAction(entry); }, "Shortcut repeat " + shortcut.ActionName, true));
				}
			}
		}

		private void onKeyUp(KeyUpEvent evt)
		{
			List<Job> jobs;
			if (myRepeatJobs.TryGetValue(evt.myKeyCode, out jobs))
			{
				for (int i = 0; i < jobs.Count; i++)
				{
					GameContext.PrimaryTicker.Cancel(jobs[i]);
				}
				myRepeatJobs.Remove(evt.myKeyCode);
			}
			for (int i = 0; i < myShortcuts.Count; i++)
			{
				Shortcut shortcut = myShortcuts[i];
				if (shortcut.Key == evt.myKeyCode && shortcut.ReleaseAction != null)
				{
					shortcut.ReleaseAction();
				}
			}
		}

		/// <summary>
		/// Runs the action if its condition allows; tells whether it ran.
		/// </summary>
		private static bool runAction(ShortcutAction entry)
		{
			if (entry.condition != null && !entry.condition())
			{
				return false;
			}
			entry.action();
			return true;
		}
	}
}
