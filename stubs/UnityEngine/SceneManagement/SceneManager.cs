// Stand-in for the Unity engine: SceneManager, the bookkeeping of loaded scenes and their roots.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scenes hold no files here: a created or loaded scene starts empty. Unloading is done at the
	/// end of the frame (the scene counts as loaded until then), as Unity finishes it later.
	/// </summary>
	public static class SceneManager
	{
		private static readonly List<SceneData> s_Scenes = new List<SceneData>();
		private static SceneData s_Active;
		private static SceneData s_DontDestroy;
		private static readonly List<(SceneData scene, AsyncOperation operation)> s_Unloads = new List<(SceneData, AsyncOperation)>();

		public static int sceneCount => s_Scenes.Count;

		public static Scene GetActiveScene() => s_Active?.AsScene() ?? default;

		public static bool SetActiveScene(Scene scene)
		{
			SceneData data = scene.Data;
			if (data == null || !s_Scenes.Contains(data))
			{
				Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
				return false;
			}
			s_Active = data;
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= s_Scenes.Count) throw new ArgumentException("Invalid scene index " + index);
			return s_Scenes[index].AsScene();
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData s in s_Scenes)
				if (s.name == name || s.path == name) return s.AsScene();
			return default;
		}

		public static Scene CreateScene(string sceneName)
		{
			foreach (SceneData s in s_Scenes)
				if (s.name == sceneName) throw new ArgumentException("A scene with the name '" + sceneName + "' already exists.");
			var data = new SceneData { name = sceneName, path = string.Empty };
			s_Scenes.Add(data);
			s_Active ??= data;
			return data.AsScene();
		}

		/// <summary>Single: every loaded scene is unloaded at frame end and the new one made active.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in s_Scenes.ToArray()) QueueUnload(s);
			var data = new SceneData { name = sceneName, path = sceneName };
			s_Scenes.Add(data);
			if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;
			Time.OnLevelLoaded();
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			SceneData data = scene.Data;
			if (data == null) throw new ArgumentException("Scene to unload is invalid");
			if (!s_Scenes.Contains(data) || data.unloading) return null;
			if (s_Scenes.Count == 1)
			{
				Debug.LogError("Unloading the last loaded scene " + data.name + " is not supported.");
				return null;
			}
			return QueueUnload(data);
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			SceneData data = scene.Data;
			if (go == null || data == null || go.transform.parent != null) throw new ArgumentException("Only root GameObjects of a loaded scene can be moved.");
			RemoveRoot(go);
			AddRoot(go, data);
		}

		private static AsyncOperation QueueUnload(SceneData data)
		{
			data.unloading = true;
			var op = new AsyncOperation();
			s_Unloads.Add((data, op));
			return op;
		}

		/// <summary>End of frame: scenes being unloaded lose their objects and leave the list.</summary>
		internal static void ProcessUnloads()
		{
			while (s_Unloads.Count > 0)
			{
				(SceneData data, AsyncOperation op) = s_Unloads[0];
				s_Unloads.RemoveAt(0);
				foreach (GameObject go in data.roots.ToArray()) Object.DestroyImmediate(go);
				data.isLoaded = false;
				s_Scenes.Remove(data);
				if (s_Active == data) s_Active = s_Scenes.Count > 0 ? s_Scenes[0] : null;
				op.Complete();
			}
		}

		internal static SceneData FindData(int handle)
		{
			foreach (SceneData s in s_Scenes)
				if (s.handle == handle) return s;
			return s_DontDestroy != null && s_DontDestroy.handle == handle ? s_DontDestroy : null;
		}

		/// <summary>Makes go a root of scene (null: the active scene, created if there is none).</summary>
		internal static void AddRoot(GameObject go, SceneData scene)
		{
			if (scene == null || (scene != s_DontDestroy && !s_Scenes.Contains(scene)))
			{
				if (s_Active == null) CreateScene("Untitled");
				scene = s_Active;
			}
			go.m_Scene = scene;
			scene.roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			go.m_Scene?.roots.Remove(go);
			go.m_Scene = null;
		}

		internal static void SetRootIndex(GameObject go, int index)
		{
			List<GameObject> roots = go.m_Scene?.roots;
			if (roots == null) return;
			roots.Remove(go);
			roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
		}

		internal static void MoveToDontDestroyOnLoad(GameObject root)
		{
			if (root.m_IsAsset) return;
			s_DontDestroy ??= new SceneData { name = "DontDestroyOnLoad", path = "DontDestroyOnLoad" };
			RemoveRoot(root);
			AddRoot(root, s_DontDestroy);
		}

		/// <summary>Every object of the loaded scenes and of DontDestroyOnLoad, depth first.</summary>
		internal static List<GameObject> AllSceneObjects()
		{
			var list = new List<GameObject>();
			foreach (SceneData s in s_Scenes)
				foreach (GameObject root in s.roots) Collect(root.transform, list);
			if (s_DontDestroy != null)
				foreach (GameObject root in s_DontDestroy.roots) Collect(root.transform, list);
			return list;
		}

		private static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform child in t.m_Children) Collect(child, list);
		}

		/// <summary>Destroys every scene object and forgets every scene (tests start clean).</summary>
		internal static void Reset()
		{
			foreach (GameObject go in AllSceneObjects())
				if (go.transform.parent == null) Object.DestroyImmediate(go);
			s_Scenes.Clear();
			s_Unloads.Clear();
			s_Active = null;
			s_DontDestroy = null;
		}
	}
}
