using System.Collections.Generic;

namespace ni.algo.graph
{
	/// <summary>
	/// Cheapest path search: a wave spreads from the start node, each node reached at the lowest
	/// total cost of entering the nodes on the way. The nodes keep the marks of the search until
	/// Graph.clearNodeStates.
	/// </summary>
	public static class WaveSearch<T>
	{
		/// <summary>
		/// Cost of entering a node with this value.
		/// </summary>
		public delegate int CostPathDelegate(T value);

		/// <summary>
		/// The path from start to finish, both included; null when either is null or the finish
		/// cannot be reached.
		/// </summary>
		public static List<Node<T>> findPath(Node<T> start, Node<T> finish, CostPathDelegate cost)
		{
			if (start == null || finish == null)
			{
				return null;
			}
			List<Node<T>> wave = new List<Node<T>>();
			start.myVisited = true;
			start.myCost = 0;
			start.myPrevious = null;
			wave.Add(start);
			while (wave.Count > 0)
			{
				// The cheapest node of the wave is settled next.
				int cheapest = 0;
				for (int i = 1; i < wave.Count; i++)
				{
					if (wave[i].myCost < wave[cheapest].myCost)
					{
						cheapest = i;
					}
				}
				Node<T> node = wave[cheapest];
				wave.RemoveAt(cheapest);
				if (node == finish)
				{
					break;
				}
				List<Node<T>> neighbours = node.getNeighbours();
				for (int i = 0; i < neighbours.Count; i++)
				{
					Node<T> next = neighbours[i];
					int nextCost = node.myCost + cost(next.getValue());
					if (!next.myVisited)
					{
						next.myVisited = true;
						next.myCost = nextCost;
						next.myPrevious = node;
						wave.Add(next);
					}
					else if (nextCost < next.myCost && wave.Contains(next))
					{
						next.myCost = nextCost;
						next.myPrevious = node;
					}
				}
			}
			if (!finish.myVisited)
			{
				return null;
			}
			List<Node<T>> path = new List<Node<T>>();
			for (Node<T> node = finish; node != null; node = node.myPrevious)
			{
				path.Add(node);
			}
			path.Reverse();
			return path;
		}
	}
}
