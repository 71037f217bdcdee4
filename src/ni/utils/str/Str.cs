using System.Collections.Generic;

namespace ni.utils.str
{
	/// <summary>
	/// Interned string: create returns one shared instance per text, so two Str values are equal
	/// exactly when they are the same object, and a Str serves as a dictionary key by reference.
	/// </summary>
	public sealed class Str : System.IComparable<Str>
	{
		private static readonly Dictionary<string, Str> ourPool = new Dictionary<string, Str>();

		public static readonly Str Empty = create(string.Empty);

		private readonly string myString;

		private Str(string text)
		{
			myString = text;
		}

		public string String
		{
			get { return myString; }
		}

		/// <summary>
		/// Null text gives null. The pool is locked, since the job scheduler thread creates
		/// strings too.
		/// </summary>
		public static Str create(string text)
		{
			if (text == null)
			{
				return null;
			}

			lock (ourPool)
			{
				Str result;
				if (!ourPool.TryGetValue(text, out result))
				{
					result = new Str(text);
					ourPool.Add(text, result);
				}
				return result;
			}
		}

		public static bool isNullOrEmpty(Str str)
		{
			return str == null || str.myString.Length == 0;
		}

		public Str replace(string oldValue, string newValue)
		{
			return create(myString.Replace(oldValue, newValue));
		}

		/// <summary>
		/// Splits as string.Split does, empty parts included.
		/// </summary>
		public Str[] split(params char[] separators)
		{
			string[] parts = myString.Split(separators);
			Str[] result = new Str[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = create(parts[i]);
			}
			return result;
		}

		/// <summary>
		/// Ordinal order of the texts, so lists of Str sort by name; null comes first.
		/// </summary>
		public int CompareTo(Str other)
		{
			return other == null ? 1 : string.CompareOrdinal(myString, other.myString);
		}

		public override string ToString()
		{
			return myString;
		}
	}
}
