using System.Collections.Generic;

namespace ni.algo.graph
{
	/// <summary>
	/// An undirected graph of values, one node per value.
	/// </summary>
	public class Graph<T>
	{
		public Graph()
		{
		}

		/// <summary>
		/// Returns the value's node, creating it on first use.
		/// </summary>
		public Node<T> addNode(T value)
		{
			Node<T> node = this.getNode(value);
			if (node == null)
			{
				node = new Node<T>(value);
				this.myNodes.Add(node);
				this.myNodesByValue.Add(value, node);
			}
			return node;
		}

		/// <summary>
		/// Null for a value that has no node (or a null value).
		/// </summary>
		public Node<T> getNode(T value)
		{
			Node<T> node;
			if (value == null || !this.myNodesByValue.TryGetValue(value, out node))
			{
				return null;
			}
			return node;
		}

		/// <summary>
		/// Links the two nodes both ways.
		/// </summary>
		public void addEdge(Node<T> a, Node<T> b)
		{
			if (a == b)
			{
				return;
			}
			a.addNeighbour(b);
			b.addNeighbour(a);
		}

		public int getNodesCount()
		{
			return this.myNodes.Count;
		}

		/// <summary>
		/// Must run before each search, since a search leaves its marks on the nodes.
		/// </summary>
		public void clearNodeStates()
		{
			for (int i = 0; i < this.myNodes.Count; i++)
			{
				this.myNodes[i].clearState();
			}
		}

		private List<Node<T>> myNodes = new List<Node<T>>();

		private Dictionary<T, Node<T>> myNodesByValue = new Dictionary<T, Node<T>>();
	}
}
