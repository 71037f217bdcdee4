/*
 * Holds a double field and stores it as an 8-byte value in a binary stream, reporting the Double
 * kind and its serializer and converter factories.
 */
using System;

using App.Jobs;
using CommandQueues;
using Modifiers;

namespace Serialization.Values
{
    internal class DoubleField : SerialField
    {
        internal DoubleField(RecordSchema schema, string fieldName, int fieldIndex) : base(schema, fieldName, fieldIndex)
        {
            
        }

        public override object GetValue()
        {
            return value;
        }

        public override void SetValue(object newValue)
        {
            if (newValue == null)
            {
                // Null becomes 0.0. The cast below unboxes, so only a boxed double is accepted: a
                // boxed int 5 or float 5f throws InvalidCastException instead of converting.
                newValue = 0.0;
            }

            value = (double)newValue;
        }

        public override void ReadValue(System.IO.BinaryReader reader)
        {
            // ReadDouble pairs with Write(double) in WriteValue, both using 8 bytes, so every
            // value, including NaN and infinities, round-trips bit for bit.
            value = reader.ReadDouble();
        }

        public override object WriteValue(System.IO.BinaryWriter writer)
        {
            writer.Write(value);
            return value;
        }

        public override ValueSerializer CreateSerializer()
        {
            return new DoubleSerializer();
        }

        public override ValueConverter CreateConverter()
        {
            return new DoubleConverter();
        }

        public override FieldKind GetKind()
        {
            return FieldKind.Double;
        }

        private double value;
    }
}
