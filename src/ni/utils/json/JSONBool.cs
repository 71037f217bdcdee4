/*
 * Holds a JSON true or false; write appends the text Value gives, and number casts read it as 1 or
 * 0.
 */
using System.Text;

namespace ni.utils.json
{
	public class JSONBool : JSONNode
	{
		private readonly bool myValue;

		public JSONBool(bool value)
		{
			myValue = value;
		}

		public override string Value
		{
			get { return myValue ? "true" : "false"; }
		}

		protected override double asDouble()
		{
			return myValue ? 1 : 0;
		}

		protected override long asLong()
		{
			return myValue ? 1 : 0;
		}

		protected override bool asBool()
		{
			// Unlike the base class, a bool cast of this node never throws.
			return myValue;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append(Value);
		}
	}
}
