/*
 * Abstract base for a named, indexed field that holds one typed value. Subclasses supply getting
 * and setting, binary read and write, a kind tag, and serializer and converter factories. The base
 * keeps the name, the index and an attachable context.
 */
using System;
using Alignments;
using CommandQueues;
using Serialization.Values;

namespace App.Jobs
{
	abstract class SerialField 
	{
		internal SerialField(RecordSchema schema, string fieldName, int fieldIndex) 
		{
			name = fieldName;
			index = fieldIndex;
		}

		public string GetName() 
		{
			return name;
		}

		/// <summary>
		/// The current value, boxed by GetValue, is stored under the field's name as the key.
		/// </summary>
		public void SaveTo(LookupMap<string, System.Object> map) 
		{
			map.Put(name, GetValue());
		}

		public FieldContext GetContext() 
		{
			return context;
		}

		public void SetContext(FieldContext value) 
		{
			context = value;
		}

		public abstract ValueSerializer CreateSerializer();
		public abstract ValueConverter CreateConverter();

		public abstract object GetValue();

		public abstract void SetValue(object value);

		public abstract object WriteValue(System.IO.BinaryWriter writer);

		public abstract void ReadValue(System.IO.BinaryReader reader);

		public abstract FieldKind GetKind();

		protected string name;
		private FieldContext context;
		protected int index;
	}
}
