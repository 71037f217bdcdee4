/*
 * Holds a JSON whole number; Value and write give its digits in the invariant culture, so a
 * negative value is written with '-' in any locale.
 */
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
	/// <summary>
	/// A whole number, kept as a long.
	/// </summary>
	public class JSONLong : JSONNode
	{
		private readonly long myValue;

		public JSONLong(long value)
		{
			myValue = value;
		}

		public override string Value
		{
			get { return myValue.ToString(CultureInfo.InvariantCulture); }
		}

		protected override double asDouble()
		{
			// Above 2^53 a long loses precision here: 9007199254740993 reads as 9007199254740992.
			return myValue;
		}

		protected override long asLong()
		{
			return myValue;
		}

		protected override bool asBool()
		{
			return myValue != 0;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append(Value);
		}
	}
}
