using System;
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
	/// <summary>
	/// A parsed JSON value. Casts to string, float, int, long and bool read a scalar; a string
	/// node holding number or bool text casts as that text reads. Casting an object, an array or
	/// null to a number or bool throws InvalidCastException.
	/// </summary>
	public abstract class JSONNode
	{
		/// <summary>
		/// The text of a scalar as JSON shows it (a string without quotes); null for null, objects
		/// and arrays.
		/// </summary>
		public virtual string Value
		{
			get { return null; }
		}

		/// <summary>
		/// Appends the JSON text without line breaks.
		/// </summary>
		public StringBuilder ToString(StringBuilder builder)
		{
			write(builder, null, 0);
			return builder;
		}

		/// <summary>
		/// Appends the JSON text with one member or item a line, each level indented by indent.
		/// </summary>
		public StringBuilder ToString(StringBuilder builder, string indent)
		{
			write(builder, indent, 0);
			return builder;
		}

		internal abstract void write(StringBuilder builder, string indent, int depth);

		protected virtual double asDouble()
		{
			throw new InvalidCastException(GetType().Name + " is not a number");
		}

		protected virtual long asLong()
		{
			throw new InvalidCastException(GetType().Name + " is not a number");
		}

		protected virtual bool asBool()
		{
			throw new InvalidCastException(GetType().Name + " is not a bool");
		}

		public static explicit operator string(JSONNode node)
		{
			return node == null ? null : node.Value;
		}

		public static explicit operator float(JSONNode node)
		{
			return (float) node.asDouble();
		}

		public static explicit operator int(JSONNode node)
		{
			return (int) node.asLong();
		}

		public static explicit operator long(JSONNode node)
		{
			return node.asLong();
		}

		public static explicit operator bool(JSONNode node)
		{
			return node.asBool();
		}

		internal static void writeIndent(StringBuilder builder, string indent, int depth)
		{
			builder.Append('\n');
			for (int i = 0; i < depth; i++)
			{
				builder.Append(indent);
			}
		}

		internal static void writeQuoted(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							builder.Append("\\u").Append(((int) c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}
	}
}
