using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.DebugTools;
using App.Editor.Events;
using ni.events;
using ni.game.based;
using ni.game.spots;
using ni.serialization;
using ni.ui;
using ni.ui.borders;
using ni.utils.str;
using UnityEngine;
using GameContext = App.Jobs.GameContext;

namespace App.LevelEditor
{
	/// <summary>
	/// The level editor session, made by CheatCommands.LoadTempLevel. After each load of the level
	/// it opens LevelEditorWindow and binds every entity and path spot for selecting, dragging and
	/// hover info. It holds the selection, the layers' visible and frozen states, the dot spots
	/// (EditorContext), saving and reloading, and steps to the previous or next level. The level as
	/// loaded is kept in DataPath()/editor/tempLevel to tell whether it was edited since.
	/// </summary>
	public class LevelEditor2 : EditorContext
	{
		/// <summary>
		/// True while the level is being dragged (left button and Space held).
		/// </summary>
		public static bool isLevelLoading;

		/// <summary>
		/// Rectangle selection; LevelEditorWindow turns it off while the level is dragged.
		/// </summary>
		public static RubberBand rubberBand;

		/// <summary>
		/// Cleared when the level was changed in a way that must not be saved (upgraded buildings);
		/// a reload of the level allows saving again.
		/// </summary>
		public bool canSave = true;

		public LevelEditorWindow editorHud;

		private const float NudgeStep = 0.01f;

		private readonly List<Entity> selection = new List<Entity>();
		private readonly bool[] visibleLayers;
		private readonly bool[] frozenLayers;
		private int currentLayer;
		private BorderTiled border;
		private bool pipetteActive;
		private IListenerHolder reloadListener;

		public LevelEditor2()
		{
			int layersNumber = Mathf.Max(1, AppConfig2.GetLayersNumber());
			visibleLayers = new bool[layersNumber];
			frozenLayers = new bool[layersNumber];
			for (int i = 0; i < layersNumber; i++)
			{
				visibleLayers[i] = true;
			}
		}

		#region Session

		/// <summary>
		/// Runs after every load of the level: binds its entities, opens the editor window and
		/// records the level as loaded.
		/// </summary>
		public void ResetEditor()
		{
			EELevelObject level = GetLevel();
			if (level == null)
			{
				return;
			}
			selection.Clear();
			selectedDot = null;
			GetSpots().Clear();
			ResetSpots();
			canSave = true;
			pipetteActive = false;
			for (int layer = 0; layer < visibleLayers.Length; layer++)
			{
				List<Entity> entities = level.getEntities(layer);
				for (int i = 0; i < entities.Count; i++)
				{
					BindEntity(entities[i]);
				}
			}
			if (rubberBand == null)
			{
				GameObject bandObject = new GameObject("EditorRubberBand");
				Object.DontDestroyOnLoad(bandObject);
				rubberBand = bandObject.AddComponent<RubberBand>();
			}
			editorHud = GameContext.Windows.createAsControl<LevelEditorWindow>(LevelEditorWindow.WindowName.String);
			GameContext.Windows.addWindow(editorHud, WindowType.SystemTopNoModal);
			editorHud.explicitOnCreated();
			HideLayers();
			new TextFile(GetTempLevelPath()).writeAllContent(SerializeLevel(level));
		}

		/// <summary>
		/// Shows or hides the level's path spots as the GlobalShowSpotsCheckbox setting says and
		/// binds them for editing; rebuildGraph also rebuilds the path graph from their places.
		/// </summary>
		public void RefreshSpots(bool rebuildGraph)
		{
			EELevelObject level = GetLevel();
			if (level == null)
			{
				return;
			}
			ComponentList<SpotObject> spots = level.getSpots();
			for (int i = 0; i < spots.GetCount(); i++)
			{
				BindEntity(spots.GetAt(i));
			}
			ShowPathSpots(level);
			if (rebuildGraph)
			{
				level.buildGraph();
			}
		}

		/// <summary>
		/// Ends the session's editing: the selection and dot spots go, the reload listener stops,
		/// and the game is no longer in editor mode, so the next load of a level is a normal one.
		/// </summary>
		public void RestartEditor()
		{
			if (reloadListener != null)
			{
				reloadListener.unlisten();
				reloadListener = null;
			}
			ClearSelection();
			DestroyDotSpots();
			isLevelLoading = false;
			pipetteActive = false;
			GameContext.IsEditorRunning(false);
		}

		/// <summary>
		/// Whether the level differs from how it was loaded or last saved.
		/// </summary>
		public bool IsEditing()
		{
			EELevelObject level = GetLevel();
			if (level == null)
			{
				return false;
			}
			TextFile loaded = new TextFile(GetTempLevelPath());
			return !loaded.Exists() || loaded.readAllContent() != SerializeLevel(level);
		}

		/// <summary>
		/// Writes the level to path, or, with null, over the level's own file in the game data.
		/// </summary>
		public void SaveLevel(string path)
		{
			EELevelObject level = GetLevel();
			if (level == null)
			{
				return;
			}
			string text = SerializeLevel(level);
			if (path == null)
			{
				path = "Assets/Resources/Common/" + GetLevelPath(level.getLevelNum()) + ".txt";
				new TextFile(GetTempLevelPath()).writeAllContent(text);
			}
			new TextFile(path).writeAllContent(text);
		}

		/// <summary>
		/// Loads the level's file again in the editor; unsaved changes are dropped.
		/// </summary>
		public void ReplayLevel()
		{
			EELevelObject level = GetLevel();
			if (level == null)
			{
				return;
			}
			if (reloadListener != null)
			{
				reloadListener.unlisten();
			}
			ClearSelection();
			DestroyDotSpots();
			reloadListener = GameContext.Events.registerListener<LevelLoadedEvent>(OnLevelReloaded);
			GameContext.Levels.loadLevelAsync(Str.create(GetLevelPath(level.getLevelNum())), 0, false, false);
		}

		public static void PreviousLevel()
		{
			LevelObject level = LevelObject.getLevelObject();
			if (level != null && level.getLevelNum() > 1)
			{
				CheatCommands.LoadTempLevel(level.getLevelNum() - 1);
			}
		}

		public static void NextLevel()
		{
			LevelObject level = LevelObject.getLevelObject();
			if (level != null && level.getLevelNum() < AppConfig2.GetLevelsNumber() + AppConfig2.GetTestLevelsNumber())
			{
				CheatCommands.LoadTempLevel(level.getLevelNum() + 1);
			}
		}

		/// <summary>
		/// The level UI, which holds the level's border, is hidden while the editor runs, so the
		/// editor window shows that shared border through a proxy of its own.
		/// </summary>
		public void SetBorderVisible(bool visible)
		{
			if (border == null)
			{
				border = BaseObject.createObject<BorderTiled>(null, false);
				border.name = "LevelEditor_LevelBorder";
				editorHud.addChild(border);
				border.initialize(Str.create("border1"), Str.create("borderup2"));
			}
			if (visible)
			{
				border.show();
			}
			else
			{
				border.hide();
			}
		}

		/// <summary>
		/// Shows or hides the technical parts (bounds, and hotzones when ShowHotzoneCheckbox is set)
		/// of every level object.
		/// </summary>
		public void SetZoneVisible(bool visible)
		{
			EELevelObject level = GetLevel();
			if (level == null)
			{
				return;
			}
			bool showHotzones = SettingsStorage.GetBool("ShowHotzoneCheckbox", false);
			for (int layer = 0; layer < visibleLayers.Length; layer++)
			{
				List<Entity> entities = level.getEntities(layer);
				for (int i = 0; i < entities.Count; i++)
				{
					MeshAnimationState animationState = entities[i].GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
					if (animationState == null || animationState.meshAnimator == null)
					{
						continue;
					}
					List<ni.animation.mesh.SequencePart> parts = animationState.meshAnimator.getParts();
					for (int j = 0; j < parts.Count; j++)
					{
						BaseObject part = parts[j].mySequencePart;
						if (BaseObject.isTechPartType(part.PartType))
						{
							bool show = visible && (part.PartType != PartTypeEnum.hotzone || showHotzones);
							part.rendererHolder.setAlpha(show ? 0.5f : 0f);
						}
					}
				}
			}
		}

		/// <summary>
		/// Key presses while the editor runs: Delete removes the selected objects, Home and End
		/// mirror them in x and y, the arrows nudge them (ten times further with Shift) and Escape
		/// clears the selection.
		/// </summary>
		public void HandleKeyDown(KeyDownEvent keyEvent)
		{
			switch (keyEvent.myKeyCode)
			{
				case KeyCode.Delete:
					DeleteSelected();
					break;
				case KeyCode.Home:
					FlipSelected(true);
					break;
				case KeyCode.End:
					FlipSelected(false);
					break;
				case KeyCode.UpArrow:
					NudgeSelected(0f, NudgeStep);
					break;
				case KeyCode.DownArrow:
					NudgeSelected(0f, -NudgeStep);
					break;
				case KeyCode.LeftArrow:
					NudgeSelected(-NudgeStep, 0f);
					break;
				case KeyCode.RightArrow:
					NudgeSelected(NudgeStep, 0f);
					break;
				case KeyCode.Escape:
					ClearSelection();
					RefreshHud();
					break;
			}
		}

		#endregion

		#region Selection

		/// <summary>
		/// The selected object when exactly one is selected, otherwise null.
		/// </summary>
		public Entity GetSelectedEntity()
		{
			return selection.Count == 1 ? selection[0] : null;
		}

		public List<Entity> GetSelectedEntities()
		{
			return selection;
		}

		public int GetSelectionCount()
		{
			return selection.Count;
		}

		public void SelectEntity(Entity entity)
		{
			ClearSelection();
			AddToSelection(entity);
			RefreshHud();
		}

		public override void SelectDot(Dot dot)
		{
			base.SelectDot(dot);
			RefreshHud();
		}

		/// <summary>
		/// After a dot's data changed and its spots were rebuilt: colours and panels follow.
		/// </summary>
		public void RefreshDot(Dot dot)
		{
			updateSpotForDotColor(dot);
			RefreshHud();
		}

		/// <summary>
		/// Selects the objects of the visible, unfrozen layers whose place lies in worldRect;
		/// add keeps the current selection.
		/// </summary>
		public void SelectInRect(Rect worldRect, bool add)
		{
			if (pipetteActive)
			{
				return;
			}
			if (!add)
			{
				ClearSelection();
			}
			EELevelObject level = GetLevel();
			if (level != null)
			{
				for (int layer = 0; layer < visibleLayers.Length; layer++)
				{
					if (!visibleLayers[layer] || frozenLayers[layer])
					{
						continue;
					}
					List<Entity> entities = level.getEntities(layer);
					for (int i = 0; i < entities.Count; i++)
					{
						BaseObject baseObject = GetBaseObject(entities[i]);
						if (baseObject != null && worldRect.Contains((Vector2)baseObject.transform.position) && !selection.Contains(entities[i]))
						{
							AddToSelection(entities[i]);
						}
					}
				}
			}
			RefreshHud();
		}

		private void AddToSelection(Entity entity)
		{
			selection.Add(entity);
			SpotUtility.SetSelector(entity, true, this);
		}

		/// <summary>
		/// Hiding one object's dot spots removes all of them, so those of the objects still
		/// selected are shown again.
		/// </summary>
		private void RemoveFromSelection(Entity entity)
		{
			SpotUtility.SetSelector(entity, false, this);
			selection.Remove(entity);
			if (selectedDot != null && GetSpotForDot(selectedDot) == null)
			{
				selectedDot = null;
			}
			for (int i = 0; i < selection.Count; i++)
			{
				SpotUtility.ToggleDotSpots(selection[i], true, this);
			}
		}

		private void ClearSelection()
		{
			for (int i = selection.Count - 1; i >= 0; i--)
			{
				SpotUtility.SetSelector(selection[i], false, this);
			}
			selection.Clear();
			selectedDot = null;
		}

		private void OnEntityClicked(Entity entity)
		{
			if (pipetteActive || isLevelLoading)
			{
				return;
			}
			if (GameContext.Windows.isAnyShiftPressed())
			{
				if (selection.Contains(entity))
				{
					RemoveFromSelection(entity);
				}
				else
				{
					AddToSelection(entity);
				}
				RefreshHud();
			}
			else
			{
				SelectEntity(entity);
			}
		}

		#endregion

		#region Layers

		public int GetCurrentLayer()
		{
			return currentLayer;
		}

		public void SetCurrentLayer(int layer, bool refreshWindows)
		{
			currentLayer = Mathf.Clamp(layer, 0, visibleLayers.Length - 1);
			if (refreshWindows)
			{
				RefreshHud();
			}
		}

		public bool IsLayerVisible(int layer)
		{
			return visibleLayers[layer];
		}

		public bool IsLayerFrozen(int layer)
		{
			return frozenLayers[layer];
		}

		public bool IsCurrentLayerVisible()
		{
			return visibleLayers[currentLayer];
		}

		public bool IsCurrentLayerFrozen()
		{
			return frozenLayers[currentLayer];
		}

		public void SetLayerVisible(int layer, bool visible)
		{
			visibleLayers[layer] = visible;
			HideLayers();
		}

		public void SetLayerFrozen(int layer, bool frozen)
		{
			frozenLayers[layer] = frozen;
			HideLayers();
		}

		public void SetEntityVisible(EntityBase entity, bool visible)
		{
			BaseObject baseObject = GetBaseObject(entity);
			if (baseObject != null)
			{
				baseObject.setActive(visible);
			}
			Entity levelEntity = entity as Entity;
			if (!visible && levelEntity != null && selection.Contains(levelEntity))
			{
				RemoveFromSelection(levelEntity);
			}
		}

		/// <summary>
		/// A frozen object takes no hover, clicks or drags.
		/// </summary>
		public void SetEntityFrozen(EntityBase entity, bool frozen)
		{
			SpotUtility.SetHoverEnabled(entity, !frozen);
		}

		/// <summary>
		/// Applies every layer's visible and frozen state to its objects, and the
		/// GlobalShowSpotsCheckbox setting to the path spots.
		/// </summary>
		public void HideLayers()
		{
			EELevelObject level = GetLevel();
			if (level == null)
			{
				return;
			}
			for (int layer = 0; layer < visibleLayers.Length; layer++)
			{
				List<Entity> entities = level.getEntities(layer);
				for (int i = entities.Count - 1; i >= 0; i--)
				{
					SetEntityVisible(entities[i], visibleLayers[layer]);
					SetEntityFrozen(entities[i], frozenLayers[layer] || !visibleLayers[layer]);
				}
			}
			ShowPathSpots(level);
			RefreshHud();
		}

		private void ShowPathSpots(EELevelObject level)
		{
			bool show = SettingsStorage.GetBool("GlobalShowSpotsCheckbox", true);
			ComponentList<SpotObject> spots = level.getSpots();
			for (int i = 0; i < spots.GetCount(); i++)
			{
				SpotHolder holder = spots.GetAt(i).GetComponent<SpotHolder>(SpotHolder.TypeIndex);
				if (holder != null && holder.spot != null)
				{
					holder.spot.setActive(show);
				}
			}
		}

		#endregion

		#region Objects

		/// <summary>
		/// Puts a new object where the mouse is: a path spot for a spot type name, otherwise an
		/// animator object on the current layer (decor as the DefaultDecor setting says).
		/// </summary>
		public void CreateEntityAt(Str objectName)
		{
			EELevelObject level = GetLevel();
			if (level == null)
			{
				return;
			}
			Vector3 mouse = GameContext.MainCamera().ScreenToWorldPoint(WindowManager.getMousePoint());
			Vector3 local = level.getGridLayer().transform.InverseTransformPoint(mouse);
			int spotType = EELevelObject.getSpotTypeNames().IndexOf(objectName);
			if (spotType != -1)
			{
				level.addSpot(spotType, new Vector3(local.x, local.y, 0f));
				ComponentList<SpotObject> spots = level.getSpots();
				SpotObject spot = spots.GetAt(spots.GetCount() - 1);
				BindEntity(spot);
				SelectEntity(spot);
				return;
			}
			JsonSerializer entityJson = new JsonSerializer();
			entityJson.add("name", objectName);
			entityJson.add("layerNumber", currentLayer);
			entityJson.add("x", local.x);
			entityJson.add("y", local.y);
			entityJson.add("isDecor", SettingsStorage.GetBool("DefaultDecor", true));
			MeshAnimatorSerializer entitySerializer = new MeshAnimatorSerializer(entityJson);
			Entity entity = entitySerializer.createEntity();
			level.getGridLayer().addChild(entitySerializer.getMeshAnimator());
			entitySerializer.unSerialize(entityJson);
			level.getEntities(currentLayer).Add(entity);
			level.updateZOrder();
			BindEntity(entity);
			SelectEntity(entity);
		}

		/// <summary>
		/// Pipette: makes entity hit-testable (or not) for sampling colours.
		/// </summary>
		public void SetPickable(EntityBase entity, bool pickable)
		{
			SpotUtility.SetHoverEnabled(entity, pickable);
		}

		/// <summary>
		/// Pipette: while active, clicks sample colours and select nothing.
		/// </summary>
		public void SetPipetteActive(bool active)
		{
			pipetteActive = active;
		}

		/// <summary>
		/// Ends the pipette and gives the objects back their layers' hover states.
		/// </summary>
		public void EndPipette()
		{
			pipetteActive = false;
			HideLayers();
		}

		private void DeleteSelected()
		{
			EELevelObject level = GetLevel();
			if (level == null || selection.Count == 0)
			{
				return;
			}
			List<Entity> deleted = new List<Entity>(selection);
			ClearSelection();
			DestroyDotSpots();
			for (int i = 0; i < deleted.Count; i++)
			{
				bool found = false;
				for (int layer = 0; layer < visibleLayers.Length; layer++)
				{
					found |= level.getEntities(layer).Remove(deleted[i]);
				}
				// Path spots are not kept in the layer lists and stay.
				if (!found)
				{
					continue;
				}
				BaseObject baseObject = GetBaseObject(deleted[i]);
				GameContext.ParticlePool.Release(deleted[i]);
				if (baseObject != null)
				{
					baseObject.destroy();
				}
			}
			RefreshHud();
		}

		private void FlipSelected(bool flipX)
		{
			for (int i = 0; i < selection.Count; i++)
			{
				TransformComponent transform = selection[i].GetComponent<TransformComponent>(TransformComponent.TypeIndex);
				if (transform == null)
				{
					continue;
				}
				if (flipX)
				{
					transform.setScaleX(-transform.getScaleX());
				}
				else
				{
					transform.setScaleY(-transform.getScaleY());
				}
				transform.applyTransform();
			}
			RefreshHud();
		}

		private void NudgeSelected(float dx, float dy)
		{
			if (GameContext.Windows.isAnyShiftPressed())
			{
				dx *= 10f;
				dy *= 10f;
			}
			MoveSelected(new Vector3(dx, dy, 0f));
			OnMoveFinished();
		}

		private void MoveSelected(Vector3 delta)
		{
			for (int i = 0; i < selection.Count; i++)
			{
				TransformComponent transform = selection[i].GetComponent<TransformComponent>(TransformComponent.TypeIndex);
				if (transform != null)
				{
					transform.setPosition(transform.x + delta.x, transform.y + delta.y);
					transform.applyTransform();
				}
			}
			if (editorHud != null)
			{
				editorHud.updateTransformProperty();
			}
		}

		/// <summary>
		/// Objects are re-sorted in depth by their new places; moved path spots rebuild the graph.
		/// </summary>
		private void OnMoveFinished()
		{
			EELevelObject level = GetLevel();
			if (level == null)
			{
				return;
			}
			level.updateZOrder();
			for (int i = 0; i < selection.Count; i++)
			{
				if (selection[i] is SpotObject)
				{
					level.buildGraph();
					break;
				}
			}
		}

		private void BindEntity(Entity entity)
		{
			EntityHandlers handlers = new EntityHandlers();
			handlers.session = this;
			handlers.entity = entity;
			SpotUtility.BindInteraction(entity, handlers.OnClick, handlers.OnDragStart, handlers.OnDrag, handlers.OnDragEnd, handlers.OnHoverEnter, handlers.OnHoverLeave);
			SpotUtility.SetHoverEnabled(entity, true);
		}

		#endregion

		private void OnLevelReloaded(LevelLoadedEvent loadedEvent)
		{
			reloadListener.unlisten();
			reloadListener = null;
			ResetEditor();
			RefreshSpots(false);
		}

		private void DestroyDotSpots()
		{
			ActionList<ni.game.based.Spot> spots = GetSpots();
			for (int i = spots.GetCount() - 1; i >= 0; i--)
			{
				spots.GetAt(i).destroy();
			}
			spots.Clear();
			ResetSpots();
		}

		private void RefreshHud()
		{
			if (editorHud != null)
			{
				editorHud.RefreshLayout();
			}
		}

		private static EELevelObject GetLevel()
		{
			return LevelObject.getLevelObject() as EELevelObject;
		}

		private static BaseObject GetBaseObject(EntityBase entity)
		{
			TransformComponent transform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			return transform != null ? transform.getBaseObject() : null;
		}

		private static string GetLevelPath(int levelNumber)
		{
			return "Data/Levels/level" + levelNumber.ToString("D3");
		}

		private static string GetTempLevelPath()
		{
			return GameContext.DataPath() + "/editor/tempLevel/level.txt";
		}

		private static string SerializeLevel(EELevelObject level)
		{
			JsonSerializer serializer = new JsonSerializer();
			level.serialize(serializer);
			return serializer.serialize();
		}

		/// <summary>
		/// Mouse handling of one bound object or path spot.
		/// </summary>
		private sealed class EntityHandlers
		{
			internal LevelEditor2 session;
			internal Entity entity;
			private int lastClickFrame = -1;

			internal void OnClick()
			{
				// A path spot reports its click both as spot and as object.
				if (lastClickFrame == Time.frameCount)
				{
					return;
				}
				lastClickFrame = Time.frameCount;
				session.OnEntityClicked(entity);
			}

			internal void OnDragStart()
			{
				if (!session.pipetteActive && !isLevelLoading && !session.selection.Contains(entity))
				{
					session.SelectEntity(entity);
				}
			}

			internal void OnDrag(Vector3 delta)
			{
				if (!session.pipetteActive && !isLevelLoading)
				{
					session.MoveSelected(delta);
				}
			}

			internal void OnDragEnd()
			{
				session.OnMoveFinished();
			}

			internal void OnHoverEnter()
			{
				// Only objects with a serializer have info to show.
				if (session.editorHud != null && entity.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex) != null)
				{
					session.editorHud.OnObjectHovered(entity);
				}
			}

			internal void OnHoverLeave()
			{
				if (session.editorHud != null)
				{
					session.editorHud.HideObjectInfo();
				}
			}
		}
	}
}
