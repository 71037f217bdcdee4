using System.Globalization;
using System.Text;

namespace ni.utils.json
{
	/// <summary>
	/// A number with a fraction or an exponent. A parsed number keeps its text, so it is written
	/// back as it was read; a number made in code is written with a fraction part ("2.0"), so it
	/// reads back as a JSONNumber and not as a JSONLong.
	/// </summary>
	public class JSONNumber : JSONNode
	{
		private readonly double myValue;
		private readonly string myText;

		public JSONNumber(float value)
		{
			// The float's shortest text, so 0.1f is kept as 0.1 and not as 0.10000000149.
			myText = value.ToString("R", CultureInfo.InvariantCulture);
			if (float.IsNaN(value) || float.IsInfinity(value))
			{
				myValue = value;
				return;
			}
			if (myText.IndexOf('.') < 0 && myText.IndexOf('E') < 0)
			{
				myText += ".0";
			}
			myValue = double.Parse(myText, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		internal JSONNumber(double value, string text)
		{
			myValue = value;
			myText = text;
		}

		public override string Value
		{
			get { return myText; }
		}

		protected override double asDouble()
		{
			return myValue;
		}

		protected override long asLong()
		{
			return (long) myValue;
		}

		protected override bool asBool()
		{
			return myValue != 0;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append(myText);
		}
	}
}
