using System;
using App.Cheats;

namespace ni.utils.debug
{
	/// <summary>
	/// Null checks that throw at once. A destroyed Unity object counts as null, as Unity's ==
	/// has it.
	/// </summary>
	public static class Guard
	{
		public static void NullArgument(object value, string name)
		{
			if (isNull(value))
			{
				throw new NullArgumentException(name + " must not be null");
			}
		}

		/// <summary>
		/// what names the variable or says what to fix.
		/// </summary>
		public static void NullLocalVariable(object value, string what)
		{
			if (isNull(value))
			{
				throw new NullReferenceException("null: " + what);
			}
		}

		private static bool isNull(object value)
		{
			UnityEngine.Object unityObject = value as UnityEngine.Object;
			if (!ReferenceEquals(unityObject, null))
			{
				return unityObject == null;
			}
			return value == null;
		}
	}
}
