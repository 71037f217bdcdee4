using System.Collections.Generic;
using System.Text;

namespace ni.utils.json
{
	/// <summary>
	/// JSON array. Reading an index outside the array gives null.
	/// </summary>
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> myItems = new List<JSONNode>();

		public int Count
		{
			get { return myItems.Count; }
		}

		public JSONNode this[int index]
		{
			get { return index >= 0 && index < myItems.Count ? myItems[index] : null; }
		}

		public void Add(JSONNode node)
		{
			myItems.Add(node);
		}

		/// <summary>
		/// Removes and returns the item at index; the items after it move down one place.
		/// </summary>
		public JSONNode Remove(int index)
		{
			JSONNode node = myItems[index];
			myItems.RemoveAt(index);
			return node;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append('[');
			for (int i = 0; i < myItems.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				if (indent != null)
				{
					writeIndent(builder, indent, depth + 1);
				}
				myItems[i].write(builder, indent, depth + 1);
			}
			if (indent != null && myItems.Count > 0)
			{
				writeIndent(builder, indent, depth);
			}
			builder.Append(']');
		}
	}
}
