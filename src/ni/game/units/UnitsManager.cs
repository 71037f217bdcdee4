/*
 * Provides static helpers that give entities a behaviour-tree brain, pin an entity to a named dot
 * of another entity, and fill an entity's SpotPathState with waypoints toward a target dot. Both
 * path helpers search the level's spot graph with WaveSearch, where a blocked spot costs 10000 and
 * any other spot 1. They then reset the path state, add each node position, end with the exact
 * target point and set currentNode to the spot nearest the target. insertBrain adds the blackboard
 * component that setTaskToBrain reads, so it must run first for each entity.
 */
namespace ni.game.units
{
	static public class UnitsManager
	{
		/// <summary>
		/// Adds direction, path-state and blackboard components from the pool and roots the new
		/// blackboard at startBrainTask.
		/// </summary>
		static public void insertBrain (App.Editor.Events.Entity entity, ni.ai.b3.Node startBrainTask)
		{
			entity.AddComponent<App.Editor.Events.CompassDirection> (App.Jobs.GameContext.ParticlePool.CreateComponent<App.Editor.Events.CompassDirection>());
			entity.AddComponent<App.Editor.Events.SpotPathState> (App.Jobs.GameContext.ParticlePool.CreateComponent<App.Editor.Events.SpotPathState>());
			var m = entity.AddComponent<Serialization.Values.BlackboardComponent> (App.Jobs.GameContext.ParticlePool.CreateComponent<Serialization.Values.BlackboardComponent>());
			m.blackboard = new ni.ai.b3.Blackboard (entity);
			m.blackboard.setRootTask (startBrainTask);
		}

		static public void setTaskToBrain (App.Editor.Events.Entity entity, ni.ai.b3.Node startBrainTask)
		{
			var m = entity.GetComponent<Serialization.Values.BlackboardComponent> (Serialization.Values.BlackboardComponent.TypeId);
			m.blackboard.setRootTask (startBrainTask);
		}

		/// <summary>
		/// Copies the dot's position plus offsets. Without superposePivots, z is lowered by a
		/// further 0.005: a dot z of 1.0 with no offset gives 0.995.
		/// </summary>
		static public void placeEntityAtDot (App.Cheats.EntityBase entity, ni.utils.str.Str dotName, App.Cheats.EntityBase baseEntity, bool superposePivots = false, float offsetX = 0, float offsetY = 0, float offsetZ = 0)
		{
			var pc = entity.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
			var vector = App.Editor.Events.DotRegistry.GetDotPosition (baseEntity, dotName);
			pc.x = vector.x + offsetX;
			pc.y = vector.y + offsetY;
			if (superposePivots)
			{
				pc.z = vector.z + offsetZ;
			}
			else
			{
				pc.z = vector.z - 0.005f + offsetZ;
			}
		}

		/// <summary>
		/// Blocked spots are weighted, not excluded, so the search still has costs for paths
		/// through them.
		/// </summary>
		static ni.algo.graph.WaveSearch<ni.game.spots.SpotNode>.CostPathDelegate costPathDelegate1 = delegate (ni.game.spots.SpotNode spot) {
			return spot.isBlocked () ? 10000 : 1;
		};

		/// <summary>
		/// Searches twice. The first path starts at the stored currentNode. The node on it nearest
		/// the character's actual position becomes the start of the second search, which drops path
		/// nodes before that point.
		/// </summary>
		static public void sendCharacterToBase (App.Cheats.EntityBase character, App.Cheats.EntityBase target, ni.utils.str.Str targetDot)
		{
			var locB = (ni.game.based.EELevelObject)ni.game.based.LevelObject.getLevelObject ();
			var targetBasePosition = App.Editor.Events.DotRegistry.GetDotPosition (target, targetDot);
			var targetNearestSpot = locB.findNearestSpot (targetBasePosition);

			var pc = character.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
			var pec = character.GetComponent<App.Editor.Events.SpotPathState> (App.Editor.Events.SpotPathState.TypeIndex);
			var nearestSpot = pec.currentNode;

			var graph = locB.getSpotGraph ();
			// Node states are cleared before each search so the search starts from fresh states.
			graph.clearNodeStates ();
			var nodeLine = ni.algo.graph.WaveSearch<ni.game.spots.SpotNode>.findPath (graph.getNode (nearestSpot), graph.getNode (targetNearestSpot.mySpotData), costPathDelegate1);

			var minSqrDistance = float.MaxValue;
			// If the first path is empty, the second search starts from the current node again.
			var firstVisitedNode = graph.getNode (nearestSpot);
			for (int i = 0; i < nodeLine.Count; i++)
			{
				var node = nodeLine [i];
				var nodePosition = (UnityEngine.Vector2)node.getValue ().myPosition;
				var temp = (UnityEngine.Vector2)pc.getPosition ();
				var currentDistanceToNodePosition = (nodePosition - temp).sqrMagnitude;
				if (currentDistanceToNodePosition < minSqrDistance)
				{
					firstVisitedNode = node;
					minSqrDistance = currentDistanceToNodePosition;
				}
			}

			graph.clearNodeStates ();
			nodeLine = ni.algo.graph.WaveSearch<ni.game.spots.SpotNode>.findPath (firstVisitedNode, graph.getNode (targetNearestSpot.mySpotData), costPathDelegate1);

			pec.Reset ();
			pec.isCompleted = true;
			for (int i = 0; i < nodeLine.Count; i++)
			{
				var node = nodeLine [i];
				pec.waypoints.Add (node.getValue ().myPosition);
			}
			pec.waypoints.Add (targetBasePosition);

			// currentNode is set to the target's spot at once, before the character has walked
			// there.
			pec.currentNode = targetNearestSpot.mySpotData;
		}

		/// <summary>
		/// Unlike sendCharacterToBase, the start spot is the one nearest the character's position,
		/// not its stored currentNode. A given dot takes precedence over dotName.
		/// </summary>
		static public void sendCharacterToFollowTarget (App.Cheats.EntityBase character, App.Cheats.EntityBase target, ni.utils.str.Str dotName, ni.game.spots.Dot dot = null)
		{
			var locB = (ni.game.based.EELevelObject)ni.game.based.LevelObject.getLevelObject ();
			UnityEngine.Vector3 pointToFollow;
			if (dot != null)
			{
				pointToFollow = App.Editor.Events.DotRegistry.ComputeDotPosition (target, dot, null, false);
			}
			else
			{
				pointToFollow = App.Editor.Events.DotRegistry.GetDotPosition (target, dotName);
			}
			var targetNearestSpot = locB.findNearestSpot (pointToFollow);

			var tc = character.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
			var nearestSpot = locB.findNearestSpot (tc.getPosition ());

			var graph = locB.getSpotGraph ();
			graph.clearNodeStates ();
			var nodeLine = ni.algo.graph.WaveSearch<ni.game.spots.SpotNode>.findPath (graph.getNode (nearestSpot.mySpotData), graph.getNode (targetNearestSpot.mySpotData), costPathDelegate1);

			var pec = character.GetComponent<App.Editor.Events.SpotPathState> (App.Editor.Events.SpotPathState.TypeIndex);
			pec.Reset ();
			pec.isCompleted = true;
			for (int i = 0; i < nodeLine.Count; i++)
			{
				var node = nodeLine [i];
				pec.waypoints.Add (node.getValue ().myPosition);
			}
			pec.waypoints.Add (pointToFollow);

			pec.currentNode = targetNearestSpot.mySpotData;
		}
	}
}
