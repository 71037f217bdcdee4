// Stand-in for the Unity editor's play mode: builds the start scene as the project's scene holds it,
// runs frames through the engine stand-in's loop and plays the host's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using App.Cheats;
using App.Jobs;
using App.LevelEditor;
using ni.animation;
using ni.game.based;
using System.IO;
using System.Text;
using ni.core;
using ni.ui;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Host
	{
		private static GameObject ourLauncher;

		/// <summary>
		/// What Play does in the editor: the start scene with its orthographic main camera and the
		/// Launcher object. Awake of the Launcher runs here, Start on the first frame.
		/// </summary>
		public static void BuildStartScene()
		{
			if (SceneManager.sceneCount == 0)
			{
				SceneManager.CreateScene("Start");
			}

			GameObject cameraObject = new GameObject("Main Camera");
			cameraObject.tag = "MainCamera";
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 5.4f;
			cameraObject.transform.position = new Vector3(0f, 0f, -10f);

			ourLauncher = new GameObject("Launcher");
			ourLauncher.AddComponent<Launcher>();
		}

		/// <summary>
		/// Runs one command line; false when it names nothing that can be found.
		/// </summary>
		public static bool Execute(string line, TextWriter output)
		{
			string trimmed = line.Trim();
			if (trimmed.Length == 0 || trimmed.StartsWith("#"))
			{
				return true;
			}

			int space = trimmed.IndexOf(' ');
			string command = space < 0 ? trimmed : trimmed.Substring(0, space);
			string argument = space < 0 ? string.Empty : trimmed.Substring(space + 1).Trim();

			switch (command)
			{
				case "frames":
					EngineLoop.RunFrames(int.Parse(argument));
					return true;
				case "click":
					return Click(argument, 0);
				case "rclick":
					return Click(argument, 1);
				case "mouse":
					string[] xy = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					EngineLoop.SetMousePosition(new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0f));
					EngineLoop.RunFrame();
					return true;
				case "hover":
					return Hover(argument);
				case "key":
				case "hold":
				case "release":
					KeyCode key;
					if (!Enum.TryParse(argument, out key))
					{
						Console.Error.WriteLine("no key " + argument);
						return false;
					}
					if (command == "hold")
					{
						EngineLoop.HoldKey(key);
					}
					else if (command == "release")
					{
						EngineLoop.ReleaseKey(key);
					}
					else
					{
						EngineLoop.PressKey(key);
					}
					EngineLoop.RunFrame();
					return true;
				case "focus":
					EngineLoop.SendApplicationFocus(bool.Parse(argument));
					EngineLoop.RunFrame();
					return true;
				case "menu":
					return Menu(argument);
				case "type":
					EngineLoop.SetInputString(argument);
					EngineLoop.RunFrame();
					return true;
				case "screen":
					output.Write(Screen());
					return true;
				default:
					Console.Error.WriteLine("unknown command " + command);
					return false;
			}
		}

		/// <summary>
		/// The Unity editor's menu items that start the studio's tools on the running game: the
		/// level editor on level N (over a loaded level), the composite animation editor (over the
		/// current screen) and the animation importer.
		/// </summary>
		public static bool Menu(string item)
		{
			string[] parts = item.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (parts.Length > 0 ? parts[0] : string.Empty)
				{
					case "level-editor":
						CheatCommands.LoadTempLevel(int.Parse(parts[1]));
						break;
					case "animation-editor":
						GameContext.Windows.openWindow<SceneView>(SceneView.WindowPath);
						break;
					case "import-animations":
						AnimatorImporter.importAnimation();
						break;
					default:
						Console.Error.WriteLine("no menu item " + item);
						return false;
				}
			}
			catch (Exception exception)
			{
				// As in the editor, an exception of a menu item goes to the console.
				Debug.LogException(exception);
			}
			EngineLoop.RunFrame();
			return true;
		}

		/// <summary>
		/// The mouse moved onto the active object with that name, at the point a click on it
		/// would take, and a frame run so that it is hovered.
		/// </summary>
		public static bool Hover(string name)
		{
			Collider target = FindTarget(name);
			if (target == null)
			{
				Console.Error.WriteLine("nothing to hover named " + name);
				return false;
			}
			EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(target.bounds.center));
			EngineLoop.RunFrame();
			return true;
		}

		/// <summary>
		/// A click (down one frame, up the next) at the screen point of the collider centre of the
		/// active object with that name nearest the camera (its own collider, else the first in its
		/// children, such as its animator's); the game's own raycast decides what is hit.
		/// </summary>
		public static bool Click(string name, int button)
		{
			Collider target = FindTarget(name);
			if (target == null)
			{
				Console.Error.WriteLine("nothing to click named " + name);
				return false;
			}

			EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(target.bounds.center));
			EngineLoop.SetMouseButton(button, true);
			EngineLoop.RunFrame();
			EngineLoop.SetMouseButton(button, false);
			EngineLoop.RunFrame();
			return true;
		}

		/// <summary>
		/// The enabled collider of the active object with that name nearest the camera: its own,
		/// else the first in its children, such as its animator's.
		/// </summary>
		private static Collider FindTarget(string name)
		{
			Collider target = null;
			foreach (GameObject gameObject in AllObjects())
			{
				if (gameObject.name != name || !gameObject.activeInHierarchy)
				{
					continue;
				}
				Collider collider = gameObject.GetComponent<Collider>() ?? gameObject.GetComponentInChildren<Collider>();
				if (collider != null && collider.enabled &&
					(target == null || collider.bounds.center.z < target.bounds.center.z))
				{
					target = collider;
				}
			}
			return target;
		}

		/// <summary>
		/// The open windows, top first (the window manager's layers from the top, each newest
		/// first), each with its active objects that show a renderer or text, indented by depth;
		/// then the popups shown under the game's root object, then this frame's OnGUI labels. A
		/// window paused under a fog screen is marked so.
		/// </summary>
		public static string Screen()
		{
			StringBuilder text = new StringBuilder();
			HashSet<BaseObject> printed = new HashSet<BaseObject>();
			IList layers = (IList)typeof(WindowManager).GetField("myLayers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameContext.Windows);
			FieldInfo windowsField = typeof(WindowsLayer).GetField("myWindows", BindingFlags.NonPublic | BindingFlags.Instance);
			for (int i = layers.Count - 1; i >= 0; i--)
			{
				IList windows = (IList)windowsField.GetValue(layers[i]);
				for (int j = windows.Count - 1; j >= 0; j--)
				{
					BaseObject window = windows[j] as BaseObject;
					if (window == null || !printed.Add(window))
					{
						continue;
					}
					SceneBaseObject scene = window as SceneBaseObject;
					string title = scene != null && scene.getPath() != null ? scene.getPath().String : window.name;
					text.Append("window ").Append(title);
					text.Append(window.gameObject.activeSelf ? "\n" : " (paused, behind the fog)\n");
					foreach (Transform child in window.transform)
					{
						Describe(child, 1, text);
					}
				}
			}
			// Popups and tooltips the game keeps under its root object rather than in a window layer.
			BaseObject root = GameContext.RootObject();
			if (root != null)
			{
				foreach (Transform child in root.transform)
				{
					BaseObject popup = child.GetComponent<BaseObject>();
					if (popup != null && !printed.Contains(popup) && child.gameObject.activeInHierarchy)
					{
						StringBuilder content = new StringBuilder();
						foreach (Transform part in child)
						{
							Describe(part, 1, content);
						}
						if (content.Length > 0)
						{
							text.Append("popup ").Append(child.name).Append('\n').Append(content);
						}
					}
				}
			}
			foreach (EngineLoop.GuiLabel label in EngineLoop.GuiLabels)
			{
				text.Append("gui ").Append(label.Text).Append('\n');
			}
			return text.ToString();
		}

		/// <summary>
		/// An object that shows its art through one animator child ("MA: name") is printed under its
		/// own name; animators standing on their own, such as a level's entities, under theirs.
		/// </summary>
		private static void Describe(Transform node, int depth, StringBuilder text, bool folded = false)
		{
			GameObject gameObject = node.gameObject;
			if (!gameObject.activeSelf || folded)
			{
				return;
			}

			Transform animator = null;
			int animators = 0;
			foreach (Transform child in node)
			{
				if (child.gameObject.activeSelf && child.name.StartsWith("MA: ") && IsDrawn(child.gameObject))
				{
					animator = child;
					animators++;
				}
			}
			if (animators != 1)
			{
				animator = null;
			}

			TMP_Text label = gameObject.GetComponent<TMP_Text>();
			bool shown = (label != null && label.enabled) || IsDrawn(gameObject) || animator != null;
			if (shown)
			{
				text.Append(' ', depth * 2).Append(gameObject.name);
				if (label != null && !string.IsNullOrEmpty(label.text))
				{
					text.Append(": \"").Append(label.text.Replace("\n", "\\n")).Append('"');
				}
				text.Append('\n');
			}
			foreach (Transform child in node)
			{
				Describe(child, shown ? depth + 1 : depth, text, child == animator);
			}
		}

		private static bool IsDrawn(GameObject gameObject)
		{
			Renderer renderer = gameObject.GetComponent<Renderer>();
			return renderer != null && renderer.enabled;
		}

		private static IEnumerable<GameObject> AllObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				roots.AddRange(SceneManager.GetSceneAt(i).GetRootGameObjects());
			}
			if (ourLauncher != null && !roots.Contains(ourLauncher))
			{
				roots.Add(ourLauncher);
			}

			Stack<Transform> stack = new Stack<Transform>();
			foreach (GameObject root in roots)
			{
				if (root != null)
				{
					stack.Push(root.transform);
				}
			}
			while (stack.Count > 0)
			{
				Transform node = stack.Pop();
				yield return node.gameObject;
				for (int i = node.childCount - 1; i >= 0; i--)
				{
					stack.Push(node.GetChild(i));
				}
			}
		}
	}
}
