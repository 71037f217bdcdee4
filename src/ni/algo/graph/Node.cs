using System.Collections.Generic;

namespace ni.algo.graph
{
	/// <summary>
	/// A graph node holding one value and the nodes it links to. The search fields are written
	/// by WaveSearch and cleared by Graph.clearNodeStates.
	/// </summary>
	public class Node<T>
	{
		public Node(T value)
		{
			this.myValue = value;
		}

		public T getValue()
		{
			return this.myValue;
		}

		public List<Node<T>> getNeighbours()
		{
			return this.myNeighbours;
		}

		public void addNeighbour(Node<T> node)
		{
			if (!this.myNeighbours.Contains(node))
			{
				this.myNeighbours.Add(node);
			}
		}

		/// <summary>
		/// Forgets the cost and predecessor of the last search.
		/// </summary>
		public void clearState()
		{
			this.myVisited = false;
			this.myCost = 0;
			this.myPrevious = null;
		}

		private T myValue;

		private List<Node<T>> myNeighbours = new List<Node<T>>();

		public bool myVisited;

		public int myCost;

		public Node<T> myPrevious;
	}
}
