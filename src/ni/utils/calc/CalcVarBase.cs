using System;
using System.Collections.Generic;
using System.Globalization;
using ni.utils.str;

namespace ni.utils.calc
{
	/// <summary>
	/// A named game value with a default, an optional tag and range, and change listeners. The
	/// value can be redirected to a getter and setter pair (RealValueGetter / RealValueSetter).
	/// </summary>
	public abstract class CalcVarBase
	{
		public delegate void ValueListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue);

		private static ulong ourNextListenerId = 1;

		private readonly Str myName;
		private Str myTag = Str.Empty;
		private bool myHasMin;
		private bool myHasMax;
		private float myMin;
		private float myMax;

		protected IComparable myValue;
		protected IComparable myDefaultValue;

		private readonly List<KeyValuePair<ulong, ValueListener>> myListeners = new List<KeyValuePair<ulong, ValueListener>>();

		public Func<IComparable> RealValueGetter;
		public Action<IComparable> RealValueSetter;

		protected CalcVarBase(Str name, string range)
		{
			myName = name;
			setRange(range);
		}

		public Str getName()
		{
			return myName;
		}

		public Str getTag()
		{
			return myTag;
		}

		public void setTag(Str tag)
		{
			myTag = tag ?? Str.Empty;
		}

		/// <summary>
		/// "min..max"; either side may be left empty, e.g. "0.." keeps the value from going below 0.
		/// </summary>
		private void setRange(string range)
		{
			myHasMin = false;
			myHasMax = false;
			int separator = string.IsNullOrEmpty(range) ? -1 : range.IndexOf("..", StringComparison.Ordinal);
			if (separator < 0)
			{
				return;
			}
			string min = range.Substring(0, separator).Trim();
			string max = range.Substring(separator + 2).Trim();
			myHasMin = min.Length > 0 && float.TryParse(min, NumberStyles.Float, CultureInfo.InvariantCulture, out myMin);
			myHasMax = max.Length > 0 && float.TryParse(max, NumberStyles.Float, CultureInfo.InvariantCulture, out myMax);
		}

		public IComparable getValue()
		{
			if (RealValueGetter != null)
			{
				return RealValueGetter();
			}
			return myValue;
		}

		/// <summary>
		/// The value is converted to the variable's own type and clamped to its range. Listeners
		/// hear only real changes.
		/// </summary>
		public void setValue(IComparable value)
		{
			IComparable newValue = convert(value);
			if (myHasMin && toFloat(newValue) < myMin)
			{
				newValue = convert(myMin);
			}
			if (myHasMax && toFloat(newValue) > myMax)
			{
				newValue = convert(myMax);
			}

			IComparable oldValue = getValue();
			if (RealValueSetter != null)
			{
				RealValueSetter(newValue);
			}
			else
			{
				myValue = newValue;
			}

			if (!Equals(oldValue, newValue))
			{
				notifyListeners(oldValue, newValue);
			}
		}

		public IComparable getDefaultValue()
		{
			return myDefaultValue;
		}

		/// <summary>
		/// Resets the value to the default.
		/// </summary>
		public void setDefaultValue()
		{
			setValue(myDefaultValue);
		}

		public void inc(float delta)
		{
			setValue(add(delta));
		}

		public void dec(float delta)
		{
			setValue(add(-delta));
		}

		public float asFloat()
		{
			return toFloat(getValue());
		}

		public int asInt()
		{
			return (int)Math.Round(asFloat());
		}

		/// <summary>
		/// Returns the id that removeValueListener takes.
		/// </summary>
		public ulong addValueListener(ValueListener listener)
		{
			ulong id = ourNextListenerId++;
			myListeners.Add(new KeyValuePair<ulong, ValueListener>(id, listener));
			return id;
		}

		public void removeValueListener(ulong listenerId)
		{
			for (int i = myListeners.Count - 1; i >= 0; i--)
			{
				if (myListeners[i].Key == listenerId)
				{
					myListeners.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// A listener may add or remove listeners; the pass runs over a copy.
		/// </summary>
		private void notifyListeners(IComparable oldValue, IComparable newValue)
		{
			if (myListeners.Count == 0)
			{
				return;
			}
			KeyValuePair<ulong, ValueListener>[] listeners = myListeners.ToArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i].Value(this, oldValue, newValue);
			}
		}

		/// <summary>
		/// The value in the variable's own type: a boxed int or a boxed float.
		/// </summary>
		protected abstract IComparable convert(IComparable value);

		protected abstract IComparable add(float delta);

		public static float toFloat(IComparable value)
		{
			if (value == null)
			{
				return 0f;
			}
			string text = value as string;
			if (text != null)
			{
				float parsed;
				float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed);
				return parsed;
			}
			if (value is bool)
			{
				return (bool)value ? 1f : 0f;
			}
			return Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A whole number ("5", "-3") gives an int variable, anything else a float one.
		/// </summary>
		public static CalcVarBase createFromStringValue(Str name, string value)
		{
			int intValue;
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
			{
				return new CalcVarInt(name, intValue);
			}
			float floatValue;
			float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue);
			return new CalcVarFloat(name, floatValue);
		}
	}
}
