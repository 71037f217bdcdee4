// Stand-in for the Unity engine: Scene, a handle to a scene's bookkeeping.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	/// <summary>What the engine keeps about one scene: its name and its root objects in order.</summary>
	internal sealed class SceneData
	{
		private static int s_NextHandle = 1;

		internal readonly int handle = s_NextHandle++;
		internal string name;
		internal string path;
		internal bool isLoaded = true;
		/// <summary>UnloadSceneAsync was called: the scene goes at the end of the frame.</summary>
		internal bool unloading;
		internal readonly List<GameObject> roots = new List<GameObject>();

		internal Scene AsScene() => new Scene(handle);
	}

	public struct Scene
	{
		private readonly int m_Handle;

		internal Scene(int handle)
		{
			m_Handle = handle;
		}

		internal SceneData Data => SceneManager.FindData(m_Handle);

		public string name => Data?.name;

		public GameObject[] GetRootGameObjects() => Data != null ? Data.roots.ToArray() : new GameObject[0];

		public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;
		public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;
		public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
		public override int GetHashCode() => m_Handle;
	}
}
