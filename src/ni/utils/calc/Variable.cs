using System;
using ni.utils.str;

namespace ni.utils.calc
{
	/// <summary>
	/// A plain named value, as read from a level's startConditions or a scene's properties.
	/// </summary>
	public class Variable
	{
		private readonly Str myName;
		private IComparable myValue;

		public Variable(Str name, IComparable value)
		{
			myName = name;
			myValue = value;
		}

		public Str getName()
		{
			return myName;
		}

		public IComparable getValue()
		{
			return myValue;
		}

		public void setValue(IComparable value)
		{
			myValue = value;
		}
	}
}
