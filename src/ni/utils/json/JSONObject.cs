using System.Collections.Generic;
using System.Text;

namespace ni.utils.json
{
	/// <summary>
	/// JSON object that keeps its members in the order they were added. Reads of a missing key or
	/// of an index past the last member give null.
	/// </summary>
	public class JSONObject : JSONNode
	{
		private readonly List<string> myKeys = new List<string>();
		private readonly Dictionary<string, JSONNode> myValues = new Dictionary<string, JSONNode>();

		public JSONNode this[string key]
		{
			get { return getValue(key); }
		}

		/// <summary>
		/// The value of the index-th member.
		/// </summary>
		public JSONNode this[int index]
		{
			get
			{
				string key = getKey(index);
				return key == null ? null : myValues[key];
			}
		}

		/// <summary>
		/// A key already present keeps its place and takes the new value.
		/// </summary>
		public void Add(string key, JSONNode node)
		{
			if (!myValues.ContainsKey(key))
			{
				myKeys.Add(key);
			}
			myValues[key] = node;
		}

		public void Remove(string key)
		{
			if (myValues.Remove(key))
			{
				myKeys.Remove(key);
			}
		}

		public bool containsKey(string key)
		{
			return myValues.ContainsKey(key);
		}

		public string getKey(int index)
		{
			return index >= 0 && index < myKeys.Count ? myKeys[index] : null;
		}

		public JSONNode getValue(string key)
		{
			JSONNode node;
			myValues.TryGetValue(key, out node);
			return node;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append('{');
			for (int i = 0; i < myKeys.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				if (indent != null)
				{
					writeIndent(builder, indent, depth + 1);
				}
				writeQuoted(builder, myKeys[i]);
				builder.Append(indent != null ? ": " : ":");
				myValues[myKeys[i]].write(builder, indent, depth + 1);
			}
			if (indent != null && myKeys.Count > 0)
			{
				writeIndent(builder, indent, depth);
			}
			builder.Append('}');
		}
	}
}
