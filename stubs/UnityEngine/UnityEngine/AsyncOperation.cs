// Stand-in for the Unity engine: AsyncOperation, a job the engine finishes later in the frame.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		private bool m_Done;

		public bool isDone => m_Done;

		internal void Complete() => m_Done = true;
	}
}
