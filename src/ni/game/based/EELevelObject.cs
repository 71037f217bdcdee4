using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using ni.algo.graph;
using ni.game.logic;
using ni.game.spots;
using ni.serialization;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;

namespace ni.game.based
{
	/// <summary>
	/// A level with game objects: the entities of each layer, the path spots and their graph, the
	/// tasks and the speed coefficients. Keys besides LevelObject's:
	/// "entities" [entity records as MeshAnimatorSerializer reads them, with "layerNumber"],
	/// "spots" [{"type", "x", "y"}], "tasks" [see Task], and "workerRunSpeedCoeff",
	/// "workerJobSpeedCoeff", "characterRunSpeedCoeff", "characterJobSpeedCoeff" (default 1).
	/// </summary>
	public class EELevelObject : LevelObject
	{
		/// <summary>
		/// Speed factors of the running level, read by the movement and work code.
		/// </summary>
		public static float myWorkerRunSpeedCoeff = 1f;
		public static float myWorkerJobSpeedCoeff = 1f;
		public static float myCharacterRunSpeedCoeff = 1f;
		public static float myCharacterJobSpeedCoeff = 1f;

		/// <summary>
		/// Spots closer than this are linked in the path graph.
		/// </summary>
		private const float SPOTS_LINK_DISTANCE = 1.5f;
		private const float SPOT_RADIUS = 0.24f;
		/// <summary>
		/// Z step between entity layers; inside a layer lower objects come nearer.
		/// </summary>
		private const float LAYER_Z_STEP = 10f;
		private const float Y_Z_STEP = 0.01f;

		/// <summary>
		/// Spot type i is named "spot" + i; the editor places spots by these names.
		/// </summary>
		private static readonly List<Str> ourSpotTypeNames = new List<Str>
		{
			Str.create("spot0"), Str.create("spot1"), Str.create("spot2"), Str.create("spot3"), Str.create("spot4")
		};

		private readonly List<List<Entity>> myEntities = new List<List<Entity>>();
		private readonly ActionList<SpotObject> mySpots = new ActionList<SpotObject>(64);
		private readonly List<Spot> mySpotMarkers = new List<Spot>();
		private Graph<SpotNode> mySpotGraph = new Graph<SpotNode>();
		private readonly List<Task> myTasks = new List<Task>();
		private bool myTasksListening;

		private float myWorkerRunSpeed = 1f;
		private float myWorkerJobSpeed = 1f;
		private float myCharacterRunSpeed = 1f;
		private float myCharacterJobSpeed = 1f;

		public static List<Str> getSpotTypeNames()
		{
			return ourSpotTypeNames;
		}

		/// <summary>
		/// The entities of one layer; empty for a layer that has none.
		/// </summary>
		public List<Entity> getEntities(int layer)
		{
			ensureLayer(layer);
			return myEntities[layer];
		}

		public ComponentList<SpotObject> getSpots()
		{
			return mySpots;
		}

		public Graph<SpotNode> getSpotGraph()
		{
			return mySpotGraph;
		}

		/// <summary>
		/// The spot nearest to position in x and y; null when the level has no spots.
		/// </summary>
		public Spot findNearestSpot(Vector3 position)
		{
			Spot nearest = null;
			float minSqrDistance = float.MaxValue;
			for (int i = 0; i < mySpotMarkers.Count; i++)
			{
				Vector3 spotPosition = mySpotMarkers[i].mySpotData.myPosition;
				float dx = spotPosition.x - position.x;
				float dy = spotPosition.y - position.y;
				float sqrDistance = dx * dx + dy * dy;
				if (sqrDistance < minSqrDistance)
				{
					minSqrDistance = sqrDistance;
					nearest = mySpotMarkers[i];
				}
			}
			return nearest;
		}

		/// <summary>
		/// Rebuilds the path graph from the spots' current positions: one node per spot, and an
		/// edge between every two spots closer than SPOTS_LINK_DISTANCE.
		/// </summary>
		public void buildGraph()
		{
			mySpotGraph = new Graph<SpotNode>();
			List<Node<SpotNode>> nodes = new List<Node<SpotNode>>();
			for (int i = 0; i < mySpotMarkers.Count; i++)
			{
				SpotNode spotNode = new SpotNode(mySpots.GetAt(i));
				mySpotMarkers[i].mySpotData = spotNode;
				nodes.Add(mySpotGraph.addNode(spotNode));
			}
			float maxSqrDistance = SPOTS_LINK_DISTANCE * SPOTS_LINK_DISTANCE;
			for (int i = 0; i < nodes.Count; i++)
			{
				for (int j = i + 1; j < nodes.Count; j++)
				{
					Vector2 delta = (Vector2)(nodes[i].getValue().myPosition - nodes[j].getValue().myPosition);
					if (delta.sqrMagnitude <= maxSqrDistance)
					{
						mySpotGraph.addEdge(nodes[i], nodes[j]);
					}
				}
			}
		}

		public int getTasksCount()
		{
			return myTasks.Count;
		}

		public Task getTask(int index)
		{
			return myTasks[index];
		}

		/// <summary>
		/// Starts the tasks when gameplay starts. When the last task is completed the level fires
		/// the "levelCompleted" trigger.
		/// </summary>
		public void startTasksListening()
		{
			if (myTasksListening)
			{
				return;
			}
			myTasksListening = true;
			for (int i = 0; i < myTasks.Count; i++)
			{
				myTasks[i].addOnChangeStateDelegate(onTaskStateChanged);
				myTasks[i].startListen();
			}
		}

		private void onTaskStateChanged(bool isComplete)
		{
			if (!isComplete || isCompleted())
			{
				return;
			}
			for (int i = 0; i < myTasks.Count; i++)
			{
				if (!myTasks[i].isComplete())
				{
					return;
				}
			}
			GameContext.Events.fireEvent(new TriggerCompletedEvent("levelCompleted"));
		}

		/// <summary>
		/// Moves an entity to another layer list; updateZOrder then places it.
		/// </summary>
		public void changeEntityLayer(int layer, EntityBase entity)
		{
			Entity levelEntity = (Entity)entity;
			for (int i = 0; i < myEntities.Count; i++)
			{
				myEntities[i].Remove(levelEntity);
			}
			getEntities(layer).Add(levelEntity);
			entity.GetComponent<LayerComponent>(LayerComponent.TypeIndex).layerNumber = layer;
		}

		/// <summary>
		/// Gives every entity its depth: each layer LAYER_Z_STEP nearer than the one below, and
		/// inside a layer, lower objects nearer than higher ones.
		/// </summary>
		public void updateZOrder()
		{
			for (int layer = 0; layer < myEntities.Count; layer++)
			{
				List<Entity> entities = myEntities[layer];
				for (int i = 0; i < entities.Count; i++)
				{
					TransformComponent transform = entities[i].GetComponent<TransformComponent>(TransformComponent.TypeIndex);
					if (transform == null)
					{
						continue;
					}
					Vector3 position = transform.getPosition();
					transform.setPosition(new Vector3(position.x, position.y, -layer * LAYER_Z_STEP + position.y * Y_Z_STEP));
					transform.applyTransform();
				}
			}
		}

		/// <summary>
		/// Swaps buildings to their upgraded look; a level without upgrades changes nothing.
		/// </summary>
		public virtual bool upgradeAllBuildings()
		{
			return false;
		}

		/// <summary>
		/// Called for each entity as it is loaded, before any is bound to its descriptor.
		/// </summary>
		protected virtual void onEntityLoaded(int layer, EntityBase entity)
		{
		}

		/// <summary>
		/// Outside an editor session the level's coefficients are applied and every entity is
		/// bound to its game object descriptor, which gives it its features.
		/// </summary>
		public override void onLoaded()
		{
			base.onLoaded();
			if (GameContext.IsEditorRunning())
			{
				return;
			}
			myWorkerRunSpeedCoeff = myWorkerRunSpeed;
			myWorkerJobSpeedCoeff = myWorkerJobSpeed;
			myCharacterRunSpeedCoeff = myCharacterRunSpeed;
			myCharacterJobSpeedCoeff = myCharacterJobSpeed;
			for (int layer = 0; layer < myEntities.Count; layer++)
			{
				List<Entity> entities = new List<Entity>(myEntities[layer]);
				for (int i = 0; i < entities.Count; i++)
				{
					GameContext.ObjectDescriptors.bindEntity(entities[i]);
				}
			}
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, callOnCreate);

			myWorkerRunSpeed = serializer.getFloat("workerRunSpeedCoeff", 1f);
			myWorkerJobSpeed = serializer.getFloat("workerJobSpeedCoeff", 1f);
			myCharacterRunSpeed = serializer.getFloat("characterRunSpeedCoeff", 1f);
			myCharacterJobSpeed = serializer.getFloat("characterJobSpeedCoeff", 1f);

			loadEntities(serializer.getArray("entities"));
			loadSpots(serializer.getArray("spots"));
			loadTasks(serializer.getArray("tasks"));

			addDestroyHandler(new HookHandler(delegate
			{
				for (int i = 0; i < myTasks.Count; i++)
				{
					myTasks[i].stopListen();
				}
			}), null);
		}

		private void loadEntities(JsonSerializer.Array entities)
		{
			for (int layer = 0; layer < AppConfig2.GetLayersNumber(); layer++)
			{
				ensureLayer(layer);
			}
			if (entities == null)
			{
				return;
			}
			for (int i = 0; i < entities.size(); i++)
			{
				JsonSerializer entityJson = entities.getItem(i);
				MeshAnimatorSerializer entitySerializer = new MeshAnimatorSerializer(entityJson);
				Entity entity = entitySerializer.createEntity();
				getGridLayer().addChild(entitySerializer.getMeshAnimator());
				entitySerializer.unSerialize(entityJson);

				int layer = Mathf.Max(0, entityJson.getInt("layerNumber"));
				getEntities(layer).Add(entity);
				onEntityLoaded(layer, entity);
			}
			updateZOrder();
		}

		/// <summary>
		/// Each spot is a Spot marker on the grid layer with a spot entity (TransformComponent and
		/// SpotHolder); markers are shown only in an editor session.
		/// </summary>
		private void loadSpots(JsonSerializer.Array spots)
		{
			if (spots != null)
			{
				for (int i = 0; i < spots.size(); i++)
				{
					JsonSerializer spotJson = spots.getItem(i);
					addSpot(spotJson.getInt("type", 0), new Vector3(spotJson.getFloat("x", 0f), spotJson.getFloat("y", 0f), 0f));
				}
			}
			buildGraph();
		}

		/// <summary>
		/// Adds a spot of a type (an index of getSpotTypeNames) at a grid layer position; the graph
		/// takes it in at the next buildGraph.
		/// </summary>
		public void addSpot(int type, Vector3 position)
		{
			Spot spot = createObject<Spot>(null, true);
			spot.name = "SPOT: " + ourSpotTypeNames[type].String;
			spot.setup(SPOT_RADIUS, GameContext.IsEditorRunning());
			spot.setType(type);
			getGridLayer().addChild(spot, position);
			spot.GetComponent<MeshRenderer>().enabled = GameContext.IsEditorRunning();

			SpotObject spotEntity = new SpotObject();
			TransformComponent transform = spotEntity.AddComponent<TransformComponent>(GameContext.ParticlePool.CreateComponent<TransformComponent>());
			transform.setBaseObject(spot);
			SpotHolder holder = spotEntity.AddComponent<SpotHolder>(GameContext.ParticlePool.CreateComponent<SpotHolder>());
			holder.spot = spot;

			mySpots.Add(spotEntity);
			mySpotMarkers.Add(spot);
		}

		/// <summary>
		/// A task whose condition names an unknown variable is reported and left out.
		/// </summary>
		private void loadTasks(JsonSerializer.Array tasks)
		{
			myTasks.Clear();
			if (tasks == null)
			{
				return;
			}
			for (int i = 0; i < tasks.size(); i++)
			{
				Task task = new Task();
				try
				{
					task.unSerialize(tasks.getItem(i));
					myTasks.Add(task);
				}
				catch (LogicManager.VariableNotFoundException variableNotFoundException)
				{
					GameContext.Errors.addException(variableNotFoundException, "Task cannot be created: " + task.getTaskName(), "Task variable " + variableNotFoundException.myVarName + " is not defined");
				}
			}
		}

		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);

			// LevelObject reads these keys but writes none: the name, strings and triggers go back as
			// loaded, the start values as they are now.
			JsonSerializer loaded = getSerializer();
			if (loaded != null && loaded.getString("levelName", string.Empty).Length > 0)
			{
				serializer.add("levelName", loaded.getString("levelName", string.Empty));
			}
			if (getStartValues() != null)
			{
				getStartValues().serialize(serializer.addObject("startConditions"));
			}
			if (loaded != null && loaded.getObject("levelStrings") != null)
			{
				serializer.addObject("levelStrings", loaded.getObject("levelStrings"));
			}
			if (loaded != null && loaded.getArray("triggers") != null)
			{
				serializer.addArray("triggers", loaded.getArray("triggers").getJSONArray());
			}

			writeCoeff(serializer, "workerRunSpeedCoeff", myWorkerRunSpeed);
			writeCoeff(serializer, "workerJobSpeedCoeff", myWorkerJobSpeed);
			writeCoeff(serializer, "characterRunSpeedCoeff", myCharacterRunSpeed);
			writeCoeff(serializer, "characterJobSpeedCoeff", myCharacterJobSpeed);

			JsonSerializer.Array entities = serializer.addArray("entities");
			for (int layer = 0; layer < myEntities.Count; layer++)
			{
				for (int i = 0; i < myEntities[layer].Count; i++)
				{
					SerializerHolder holder = myEntities[layer][i].GetComponent<SerializerHolder>(SerializerHolder.TypeIndex);
					if (holder != null && holder.serializer != null)
					{
						holder.serializer.serialize(entities.addItem());
					}
				}
			}

			JsonSerializer.Array spots = serializer.addArray("spots");
			for (int i = 0; i < mySpotMarkers.Count; i++)
			{
				JsonSerializer spotJson = spots.addItem();
				spotJson.add("type", mySpotMarkers[i].getType());
				spotJson.add("x", mySpotMarkers[i].transform.localPosition.x);
				spotJson.add("y", mySpotMarkers[i].transform.localPosition.y);
			}

			JsonSerializer.Array tasks = serializer.addArray("tasks");
			for (int i = 0; i < myTasks.Count; i++)
			{
				myTasks[i].serialize(tasks.addItem());
			}
		}

		private static void writeCoeff(JsonSerializer serializer, string key, float value)
		{
			if (value != 1f)
			{
				serializer.add(key, value);
			}
		}

		private void ensureLayer(int layer)
		{
			while (myEntities.Count <= layer)
			{
				myEntities.Add(new List<Entity>());
			}
		}
	}
}
