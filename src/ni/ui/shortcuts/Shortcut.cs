using App.Jobs;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.shortcuts
{
	/// <summary>
	/// A key with its modifier keys, bound to a named shortcut action. A shortcut may bring its
	/// own action (run on the press) and release action (run when the key goes up).
	/// </summary>
	public class Shortcut
	{
		public readonly KeyCode Key;
		public readonly Str ActionName;
		public readonly bool Control;
		public readonly bool Shift;
		public readonly bool Alt;
		public readonly Callback Action;
		public readonly ConditionDelegate Condition;
		public readonly bool IsRepeatable;
		public readonly Callback ReleaseAction;

		public Shortcut(KeyCode key, Str actionName, bool control, bool shift, bool alt, Callback action, ConditionDelegate condition, bool isRepeatable, Callback releaseAction)
		{
			Key = key;
			ActionName = actionName;
			Control = control;
			Shift = shift;
			Alt = alt;
			Action = action;
			Condition = condition;
			IsRepeatable = isRepeatable;
			ReleaseAction = releaseAction;
		}

		public bool matches(KeyCode key, bool control, bool shift, bool alt)
		{
			return Key == key && Control == control && Shift == shift && Alt == alt;
		}
	}
}
