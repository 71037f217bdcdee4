/*
 * Moves an entity back and forth between the spots nearest two named dots, optionally idling at
 * each end. When there is no distinct pair of spots, it only plays idle animations on a repeating
 * timer. bind sends the entity on a path and registers one ticker listener. Once the path state's
 * isCompleted flag is cleared, that listener computes the return path and hands control to the
 * other listener, either directly or after a wait job. The active listener and wait job are kept
 * in work data for unbind and later binds.
 */
using ni.algo.graph;
using ni.game.based;
using ni.game.spots;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using System.Collections.Generic;
using Alignments;
using App.Jobs;
using App.Editor.Events;
using Serialization.Values;

namespace ni.game.logic.features;

public class PatrolFeature : FeatureBase
{
	private static readonly Str str_SpotA = Str.create("SpotA");

	private static readonly Str str_SpotB = Str.create("SpotB");

	private static readonly Str str_listenerPatrol = Str.create("listenerPatrol");

	private static readonly Str str_idleJobPatrol = Str.create("idleJobPatrol");

	private bool isSpeedChanged;

	private float mySpeed;

	private bool isRandomIdle = true;

	private Str mySequenceRun;

	private string[] myIdleSequences;

	private int[] myIdleCamera;

	private int myWaitTime;

	private Str myDotNameA;

	private Str myDotNameB;

	public PatrolFeature()
	{
	}

	public override void loadFromJson(JsonSerializer json)
	{
		base.loadFromJson(json);
		isSpeedChanged = json._getFloat("speed", out mySpeed);
		isRandomIdle = json.getBool("randomIdle", defaultValue: true);
		mySequenceRun = json.getStr("sequenceRun");
		// Each entry is a sequence name with an optional "/direction" suffix. "idleA/2;idleB"
		// gives names idleA and idleB with directions 2 and -1, where -1 leaves the direction
		// unchanged. An empty value splits into one empty name, which setIdleSequence skips.
		myIdleSequences = json.getString("sequenceIdle", string.Empty).Split(';');
		myIdleCamera = new int[myIdleSequences.Length];
		for (var i = 0; i < myIdleSequences.Length; i++)
		{
			var array = myIdleSequences[i].Split('/');
			myIdleSequences[i] = array[0];
			myIdleCamera[i] = -1;
			if (array.Length == 2)
			{
				NIMathUtils.TryParse(array[1], out myIdleCamera[i]);
			}
		}
		myWaitTime = json.getInt("waitTime");
		myDotNameA = json.getStr("dotA");
		myDotNameB = json.getStr("dotB");
	}

	public override void bind(Entity entity)
	{
		base.bind(entity);
		// Without both dot names, or without both dots on the entity, bind does nothing beyond the
		// base class.
		if (Str.isNullOrEmpty(myDotNameA) || Str.isNullOrEmpty(myDotNameB))
		{
			return;
		}
		var dot = DotRegistry.FindFirstDotByName(entity, myDotNameA);
		var dot2 = DotRegistry.FindFirstDotByName(entity, myDotNameB);
		if (dot == null || dot2 == null)
		{
			return;
		}
		var vector = DotRegistry.ComputeDotPosition(entity, dot, null, false);
		var vector2 = DotRegistry.ComputeDotPosition(entity, dot2, null, false);
		var eELevelObject = (EELevelObject)LevelObject.getLevelObject();
		var spotA = eELevelObject.findNearestSpot(vector);
		var spotB = eELevelObject.findNearestSpot(vector2);
		Job idleJob = null;
		var blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
		var meshAnimatorComponent = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
		var orientationComponent = entity.GetComponent<CompassDirection>(CompassDirection.TypeIndex);
		// An idle job still pending from an earlier bind is cancelled, as unbind does.
		GameContext.SecondaryTicker.Cancel(blackboardComponent.data.Get(str_idleJobPatrol) as Job);
		// Patrolling needs two different spots. If both dots map to the same nearest spot, only
		// the idle timer below can run.
		if (spotA != null && spotB != null && spotA != spotB)
		{
			if (isSpeedChanged)
			{
				var meshComponent = entity.GetComponent<PositionProvider>(PositionProvider.TypeIndex);
				// The speed drops to 0 while moving is disabled or the entity is accepted for
				// work, so patrolling pauses without unbinding.
				meshComponent.provider = delegate
				{
					var blackboardComponent2 = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
					return (blackboardComponent2 != null && (blackboardComponent2.data.Get(SystemStrings.str_disableMoving) != null || blackboardComponent2.data.Get(SystemStrings.str_acceptedForWork) != null)) ? 0f : mySpeed;
				};
			}
			blackboardComponent.data.Put(str_SpotA, spotA);
			blackboardComponent.data.Put(str_SpotB, spotB);
			var pathFollowerComponent = entity.GetComponent<SpotPathState>(SpotPathState.TypeIndex);
			// Only one patrol listener may be registered per entity, so the one left by an earlier
			// bind is removed before new ones are made.
			var previousListener = blackboardComponent.data.Get(str_listenerPatrol) as ElapsedCallback;
			if (previousListener != null)
			{
				GameContext.SecondaryTicker.RemoveListener(previousListener);
			}
			ElapsedCallback listenerA = null;
			ElapsedCallback listenerB = null;
			listenerA = delegate
			{
				// sendOnPath sets isCompleted to true, so this body runs only after the path state
				// clears the flag. The listener removes itself first so it acts once per leg.
				if (!pathFollowerComponent.isCompleted)
				{
					GameContext.SecondaryTicker.RemoveListener(listenerA);
					// The return path is computed on arrival, before any wait, so spot blocking is
					// sampled at that moment.
					var path = getPathToSpot(eELevelObject, spotA, spotB);
					if (myWaitTime > 0)
					{
						setIdleSequence(orientationComponent, meshAnimatorComponent);
						// While waiting, no listener is registered, and the stored idle job is
						// what unbind must cancel.
						idleJob = GameContext.SecondaryTicker.Add(myWaitTime, delegate
						{
							sendOnPath(pathFollowerComponent, path);
							setRunSequence(meshAnimatorComponent);
							blackboardComponent.data.Put(str_listenerPatrol, listenerB);
							GameContext.SecondaryTicker.AddListener(listenerB);
						}, "idleJobPatrol");
						blackboardComponent.data.Put(str_idleJobPatrol, idleJob);
					}
					else
					{
						sendOnPath(pathFollowerComponent, path);
						setRunSequence(meshAnimatorComponent);
						blackboardComponent.data.Put(str_listenerPatrol, listenerB);
						GameContext.SecondaryTicker.AddListener(listenerB);
					}
				}
			};
			listenerB = delegate
			{
				if (!pathFollowerComponent.isCompleted)
				{
					GameContext.SecondaryTicker.RemoveListener(listenerB);
					var path = getPathToSpot(eELevelObject, spotB, spotA);
					if (myWaitTime > 0)
					{
						setIdleSequence(orientationComponent, meshAnimatorComponent);
						idleJob = GameContext.SecondaryTicker.Add(myWaitTime, delegate
						{
							sendOnPath(pathFollowerComponent, path);
							setRunSequence(meshAnimatorComponent);
							blackboardComponent.data.Put(str_listenerPatrol, listenerA);
							GameContext.SecondaryTicker.AddListener(listenerA);
						}, "idleJobPatrol");
						blackboardComponent.data.Put(str_idleJobPatrol, idleJob);
					}
					else
					{
						sendOnPath(pathFollowerComponent, path);
						setRunSequence(meshAnimatorComponent);
						blackboardComponent.data.Put(str_listenerPatrol, listenerA);
						GameContext.SecondaryTicker.AddListener(listenerA);
					}
				}
			};
			var transformComponent = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			// The first leg runs from the spot nearest the current position to spotA, so listenerA
			// handles the first arrival.
			var closestSpot = eELevelObject.findNearestSpot(transformComponent.getPosition());
			var pathToSpot = getPathToSpot(eELevelObject, closestSpot, spotA);
			sendOnPath(pathFollowerComponent, pathToSpot);
			setRunSequence(meshAnimatorComponent);
			blackboardComponent.data.Put(str_listenerPatrol, listenerA);
			GameContext.SecondaryTicker.AddListener(listenerA);
		}
		else if (myWaitTime > 0 && myIdleSequences.Length > 0)
		{
			// Without a patrol pair, the idle sequence is refreshed every waitTime until unbind
			// cancels the job.
			idleJob = GameContext.SecondaryTicker.Add(myWaitTime, delegate
			{
				setIdleSequence(orientationComponent, meshAnimatorComponent);
			}, "idleJobPatrol", repeatable: true);
			blackboardComponent.data.Put(str_idleJobPatrol, idleJob);
		}
	}

	private void setRunSequence(MeshAnimationState meshAnimatorComponent)
	{
		if (Str.isNullOrEmpty(mySequenceRun))
		{
			meshAnimatorComponent.meshAnimator.setSequence(SystemStrings.str_run0);
		}
		else
		{
			meshAnimatorComponent.meshAnimator.setSequence(mySequenceRun);
		}
	}

	private void setIdleSequence(CompassDirection orientationComponent, MeshAnimationState meshAnimatorComponent)
	{
		// Without randomIdle, the first entry is used. With it, an index outside the list from the
		// random call is ignored by the check below.
		var num = 0;
		if (myIdleSequences.Length != 0)
		{
			if (isRandomIdle)
			{
				num = NIMathUtils.randomNormal(0, myIdleSequences.Length);
			}
			if (num >= myIdleSequences.Length)
			{
				return;
			}
			var str = Str.create(myIdleSequences[num]);
			if (Str.isNullOrEmpty(str))
			{
				return;
			}
			// The idle sequence is applied at once only while the run sequence plays. Any other
			// sequence is allowed to finish, and the end hook then sets the idle one.
			if (meshAnimatorComponent.meshAnimator.getCurrentSequenceName() == mySequenceRun)
			{
				meshAnimatorComponent.meshAnimator.setSequence(str);
				if (myIdleCamera[num] > -1 && orientationComponent != null)
				{
					orientationComponent.SetDirection(myIdleCamera[num]);
				}
			}
			else
			{
				meshAnimatorComponent.meshAnimator.setEndAnimationHook(delegate
				{
					meshAnimatorComponent.meshAnimator.setSequence(str);
				});
			}
		}
		else
		{
			meshAnimatorComponent.meshAnimator.setSequence(SystemStrings.str_idle);
		}
	}

	private static void sendOnPath(SpotPathState pathFollowerComponent, List<Node<SpotNode>> path)
	{
		// The path state is reset before the new waypoints are appended. currentNode ends as the
		// last node on the path that carries an entity.
		pathFollowerComponent.Reset();
		pathFollowerComponent.isCompleted = true;
		for (var i = 0; i < path.Count; i++)
		{
			var node = path[i];
			pathFollowerComponent.waypoints.Add(node.getValue().myPosition);
			if (node.getValue().myEntity != null)
			{
				pathFollowerComponent.currentNode = node.getValue();
			}
		}
	}

	private static List<Node<SpotNode>> getPathToSpot(EELevelObject lo, Spot startSpot, Spot finishSpot)
	{
		var spotGraph = lo.getSpotGraph();
		// Node states are cleared so that marks from an earlier search do not affect this one.
		// Blocked spots cost 10000 instead of 1, which steers the search away from them without
		// excluding them.
		spotGraph.clearNodeStates();
		return WaveSearch<SpotNode>.findPath(spotGraph.getNode(startSpot.mySpotData), spotGraph.getNode(finishSpot.mySpotData), (SpotNode spot) => spot.isBlocked() ? 10000 : 1);
	}

	public override void unbind(Entity entity)
	{
		base.unbind(entity);
		// Stops the current route, removes whichever patrol listener is registered, and cancels a
		// pending idle or wait job.
		entity.GetComponent<SpotPathState>(SpotPathState.TypeIndex).Reset();
		var blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
		if (blackboardComponent.data.Get(str_listenerPatrol) is ElapsedCallback listener)
		{
			GameContext.SecondaryTicker.RemoveListener(listener);
		}
		blackboardComponent.data.Remove(str_listenerPatrol);
		GameContext.SecondaryTicker.Cancel(blackboardComponent.data.Get(str_idleJobPatrol) as Job);
		blackboardComponent.data.Remove(str_idleJobPatrol);
	}
}
