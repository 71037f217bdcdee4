using System;
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
	public class JSONString : JSONNode
	{
		private readonly string myValue;

		public JSONString(string value)
		{
			myValue = value;
		}

		public override string Value
		{
			get { return myValue; }
		}

		protected override double asDouble()
		{
			double result;
			if (!double.TryParse(myValue, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				throw new InvalidCastException("not a number: \"" + myValue + "\"");
			}
			return result;
		}

		/// <summary>
		/// Text with a fraction, such as "2.5", gives its whole part.
		/// </summary>
		protected override long asLong()
		{
			long result;
			if (long.TryParse(myValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return (long) asDouble();
		}

		/// <summary>
		/// "true" and "false" in any case; number text is true when not zero.
		/// </summary>
		protected override bool asBool()
		{
			bool result;
			if (bool.TryParse(myValue, out result))
			{
				return result;
			}
			return asDouble() != 0;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			writeQuoted(builder, myValue);
		}
	}
}
