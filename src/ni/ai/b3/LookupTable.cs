using System.Collections.Generic;
using ni.utils.str;

namespace ni.ai.b3
{
	/// <summary>
	/// Root nodes of behaviour trees by key. Adding under a key already in use replaces the tree;
	/// an unknown key gives null.
	/// </summary>
	public class LookupTable : ILookupTable
	{
		private readonly Dictionary<Str, Node> myTrees = new Dictionary<Str, Node>();

		public void addBTree(Str key, Node root)
		{
			myTrees[key] = root;
		}

		public Node get(Str key)
		{
			Node root;
			myTrees.TryGetValue(key, out root);
			return root;
		}
	}
}
