// Stand-in for the Unity engine: EventSystems (no UI canvas exists, so the pointer is never over one).
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		/// <summary>The most recently enabled event system.</summary>
		public static EventSystem current { get; set; }

		/// <summary>Whether the pointer is over a UI element: there is none here.</summary>
		public bool IsPointerOverGameObject() => false;

		private void OnEnable()
		{
			current = this;
		}

		private void OnDisable()
		{
			if (current == this) current = null;
		}
	}

	public class StandaloneInputModule : MonoBehaviour
	{
	}

	public class BaseInput : MonoBehaviour
	{
	}
}
