using System;

using App.Jobs;
using CommandQueues;
using Modifiers;

namespace Serialization.Values
{
    internal class StringField : SerialField
    {
        internal StringField(RecordSchema schema, string fieldName, int fieldIndex) : base(schema, fieldName, fieldIndex)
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
                // Null becomes an empty string, so WriteValue never receives null after SetValue.
                newValue = string.Empty;
            }

            value = (string)newValue;
        }

        public override void ReadValue(System.IO.BinaryReader reader)
        {
            // BinaryReader strings carry a 7-bit encoded length prefix, matching what WriteValue
            // writes.
            value = reader.ReadString();
        }

        public override object WriteValue(System.IO.BinaryWriter writer)
        {
            // A field that was never set or read still holds null here, so it is written as an
            // empty string, since BinaryWriter.Write throws on a null string.
            writer.Write(value ?? string.Empty);
            return value;
        }

        public override ValueSerializer CreateSerializer()
        {
            return new StringSerializer();
        }

        public override ValueConverter CreateConverter()
        {
            return new StringConverter();
        }

        public override FieldKind GetKind()
        {
            return FieldKind.String;
        }

        private string value;
    }
}
