/*
 * Keeps one shared LookupTable through which behavior tree root nodes are registered and fetched
 * by Str key.
 */
using UnityEngine;
using ni.utils.str;
using ni.utils.debug;

namespace ni.ai.b3
{
	public static class AIEngine
	{
		public static void addBTree(Str key, Node root)
		{
			AIEngine.myLookupTable.addBTree(key, root);
		}

		public static Node getBTree(Str key)
		{
			return AIEngine.myLookupTable.get(key);
		}

		public static LookupTable myLookupTable = new LookupTable();
	}
}
