/*
 * Builds one animator definition as JSON: the constructor writes name, category and composite flag
 * and opens "sequences", and sequences and parts are then appended in call order. The
 * texture-packer importer makes one per object name.
 */
using ni.serialization;
using ni.utils.str;

namespace ni.animation
{
	/// <summary>
	/// One animator definition: "name", "t" (its category), "composite", "sequences" and, for a
	/// composite, "parts".
	/// </summary>
	public class AnimatorObjectSerializer
	{
		private readonly JsonSerializer mySerializer = new JsonSerializer();
		private readonly Str myName;
		private readonly JsonSerializer.Array mySequences;
		private JsonSerializer.Array myParts;

		public AnimatorObjectSerializer(Str name, string category, bool composite)
		{
			myName = name;
			mySerializer.add("name", name);
			mySerializer.add("t", category);
			mySerializer.add("composite", composite);
			mySequences = mySerializer.addArray("sequences");
		}

		public JsonSerializer Serializer
		{
			get { return mySerializer; }
		}

		public Str Name
		{
			get { return myName; }
		}

		public string Category
		{
			get { return mySerializer.getString("t"); }
			set { mySerializer.add("t", value); }
		}

		public JsonSerializer.Array Sequences
		{
			get { return mySequences; }
		}

		public void addSequence(AnimatorSequenceSerializer sequence)
		{
			mySequences.addItem(sequence.Serializer);
		}

		public void addPart(AnimatorPartSerializer part)
		{
			// The "parts" array is created on the first addPart only, so a definition given no
			// parts has no "parts" key.
			if (myParts == null)
			{
				myParts = mySerializer.addArray("parts");
			}
			myParts.addItem(part.Serializer);
		}
	}
}
