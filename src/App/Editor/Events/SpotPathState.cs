/*
 * Holds the state of a path along spots: waypoint positions, an index, a completion flag, the
 * current node, a start condition and an arrival callback. Reset returns all of these to empty
 * defaults.
 */
using System.Collections.Generic;
using App.Cheats;
using App.Jobs;
using ni.game.spots;
using UnityEngine;

namespace App.Editor.Events
{
	public class SpotPathState : IComponent
	{
		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(SpotPathState)).GetIndex();

		/// <summary>
		/// Readonly, so Reset clears this same list instead of replacing it.
		/// </summary>
		public readonly List<Vector3> waypoints = new List<Vector3>();

		public bool isCompleted;

		public int pointIndex;

		public SpotNode currentNode;

		public ConditionDelegate startSpot;

		public Callback onArrive;

		public override void Reset()
		{
			startSpot = null;
			onArrive = null;
			currentNode = null;
			isCompleted = false;
			pointIndex = 0;
			waypoints.Clear();
		}

		public override void OnDispose()
		{
		}
	} 
}
