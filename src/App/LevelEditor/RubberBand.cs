using App.Cheats;
using UnityEngine;
using GameContext = App.Jobs.GameContext;

namespace App.LevelEditor
{
	/// <summary>
	/// Rectangle selection of the level editor: a left-button drag that starts on empty space
	/// selects the objects inside the drawn frame (Shift adds them to the selection); a click on
	/// empty space clears the selection. Turning the component off cancels a drag in progress.
	/// </summary>
	public class RubberBand : MonoBehaviour
	{
		private const float FrameZ = -9f;

		private LineRenderer frame;
		private bool isSelecting;
		private Vector2 startPoint;

		private void Awake()
		{
			frame = gameObject.AddComponent<LineRenderer>();
			frame.positionCount = 5;
			frame.startWidth = 0.02f;
			frame.endWidth = 0.02f;
			frame.enabled = false;
		}

		private void OnDisable()
		{
			isSelecting = false;
			if (frame != null)
			{
				frame.enabled = false;
			}
		}

		private void Update()
		{
			LevelEditor2 session = CheatCommands.GetEditorSession();
			if (session == null || !GameContext.IsEditorRunning())
			{
				OnDisable();
				return;
			}
			Vector2 mouse = GameContext.MainCamera().ScreenToWorldPoint(Input.mousePosition);
			// Control clicks place objects, and presses over an object or a window are theirs.
			if (Input.GetMouseButtonDown(0) && !GameContext.Windows.isAnyControlPressed() && GameContext.Windows.isRaycastHitsEmpty())
			{
				isSelecting = true;
				startPoint = mouse;
			}
			if (!isSelecting)
			{
				return;
			}
			Rect area = new Rect(Mathf.Min(startPoint.x, mouse.x), Mathf.Min(startPoint.y, mouse.y), Mathf.Abs(mouse.x - startPoint.x), Mathf.Abs(mouse.y - startPoint.y));
			if (Input.GetMouseButton(0))
			{
				frame.SetPosition(0, new Vector3(area.xMin, area.yMin, FrameZ));
				frame.SetPosition(1, new Vector3(area.xMax, area.yMin, FrameZ));
				frame.SetPosition(2, new Vector3(area.xMax, area.yMax, FrameZ));
				frame.SetPosition(3, new Vector3(area.xMin, area.yMax, FrameZ));
				frame.SetPosition(4, new Vector3(area.xMin, area.yMin, FrameZ));
				frame.enabled = true;
			}
			else
			{
				isSelecting = false;
				frame.enabled = false;
				session.SelectInRect(area, GameContext.Windows.isAnyShiftPressed());
			}
		}
	}
}
