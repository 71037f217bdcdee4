/*
 * Stores a DateTime field as its 64-bit tick count in a binary stream, and reports the DateTime
 * kind with matching serializer and converter factories.
 */
using System;

using App.Jobs;
using CommandQueues;
using Modifiers;

namespace Serialization.Values
{
	internal class DateTimeField : SerialField 
	{
		internal DateTimeField(RecordSchema schema, string fieldName, int fieldIndex): base(schema, fieldName, fieldIndex) 
		{
			
		}

		public override void ReadValue(System.IO.BinaryReader reader) 
		{
			// The DateTime constructor rejects tick counts outside the MinValue to MaxValue range
			// with ArgumentOutOfRangeException. Here that becomes a SerializationException, so
			// readers handle a single error type for bad data.
			try {
				value = new System.DateTime(reader.ReadInt64());
			} catch (System.ArgumentOutOfRangeException) {
				throw new SerializationException("Invalid DateTime ticks value");
			}

		}

		public override object WriteValue(System.IO.BinaryWriter writer) 
		{
			writer.Write(value.Ticks);
			return value;
		}

		public override ValueSerializer CreateSerializer() 
		{
			return new DateTimeSerializer();
		}

		public override ValueConverter CreateConverter() 
		{
			return new DateTimeConverter();
		}

		public override object GetValue() 
		{
			return value;
		}

		public override void SetValue(object newValue) 
		{
			// Null resets the field to DateTime.MinValue (zero ticks) rather than failing. Any
			// other non-DateTime object still throws InvalidCastException at the unboxing cast.
			if (newValue == null) {
				newValue = System.DateTime.MinValue;
			}

			value = (System.DateTime)newValue;
		}

		public override FieldKind GetKind() 
		{
			return FieldKind.DateTime;
		}

		private System.DateTime value;
	}
}
