// Stand-in for the Unity engine: UnityEngine.UI (scripts import it; no UI canvas is used).
namespace UnityEngine.UI
{
	/// <summary>The base of UI visuals, the one type the imported namespace needs to exist.</summary>
	public abstract class Graphic : MonoBehaviour
	{
	}
}
