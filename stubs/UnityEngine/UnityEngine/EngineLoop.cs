// Stand-in for the Unity engine: EngineLoop, the stand-in's own frame loop (not a Unity type).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// The stand-in's frame loop, used by the host (stubs/Player) and by tests in place of the
	/// Unity editor's play mode. The host sets the input (SetMousePosition, SetMouseButton,
	/// PressKey, HoldKey, ReleaseKey, SetInputString, SetScrollWheel) and calls RunFrame. A frame, in Unity's order:
	/// Time advances by 1/60 s (scaled by Time.timeScale), the input is applied, Start for the
	/// behaviours not started yet, Update, coroutines, LateUpdate, OnGUI (labels into GuiLabels),
	/// then the destroys and scene unloads due at frame end. Only enabled behaviours of active
	/// objects of a scene get messages. Reset() clears scenes, objects, time and input.
	/// </summary>
	public static class EngineLoop
	{
		public const float FrameStep = 1f / 60f;

		private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		private static readonly List<(Object target, float time)> s_Destroys = new List<(Object, float)>();
		private static readonly List<GuiLabel> s_GuiLabels = new List<GuiLabel>();
		private static readonly bool[] s_PendingButtons = new bool[3];
		private static readonly List<KeyCode> s_PendingKeys = new List<KeyCode>();
		private static readonly HashSet<KeyCode> s_HeldKeys = new HashSet<KeyCode>();
		private static readonly List<KeyCode> s_PendingReleases = new List<KeyCode>();
		private static Vector3 s_PendingMouse;
		private static string s_PendingInputString = string.Empty;
		private static float s_PendingScroll;

		/// <summary>A label drawn by OnGUI in the last frame.</summary>
		public readonly struct GuiLabel
		{
			public readonly Rect Position;
			public readonly string Text;

			public GuiLabel(Rect position, string text)
			{
				Position = position;
				Text = text;
			}

			public override string ToString() => Text;
		}

		/// <summary>The labels OnGUI drew in the last frame.</summary>
		public static IReadOnlyList<GuiLabel> GuiLabels => s_GuiLabels;

		/// <summary>Application.Quit was called (the host may stop).</summary>
		public static bool QuitRequested { get; internal set; }

		public static void SetMousePosition(Vector3 position) => s_PendingMouse = position;

		/// <summary>Holds (down) or releases a mouse button (0 left, 1 right, 2 middle) from the next frame.</summary>
		public static void SetMouseButton(int button, bool down) => s_PendingButtons[button] = down;

		/// <summary>The key is down in the next frame and up in the one after.</summary>
		public static void PressKey(KeyCode key) => s_PendingKeys.Add(key);

		/// <summary>The key is down in the next frame and stays held until ReleaseKey.</summary>
		public static void HoldKey(KeyCode key)
		{
			s_HeldKeys.Add(key);
			s_PendingKeys.Add(key);
		}

		/// <summary>A held key goes up in the next frame.</summary>
		public static void ReleaseKey(KeyCode key)
		{
			if (s_HeldKeys.Remove(key)) s_PendingReleases.Add(key);
		}

		/// <summary>Input.inputString of the next frame.</summary>
		public static void SetInputString(string text) => s_PendingInputString = text ?? string.Empty;

		/// <summary>The "Mouse ScrollWheel" axis of the next frame.</summary>
		public static void SetScrollWheel(float delta) => s_PendingScroll = delta;

		/// <summary>Sends OnApplicationFocus(hasFocus) to the active behaviours, as when the window gains or loses focus.</summary>
		public static void SendApplicationFocus(bool hasFocus) => Broadcast("OnApplicationFocus", hasFocus);

		/// <summary>Sends OnApplicationPause(paused) to the active behaviours.</summary>
		public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) RunFrame();
		}

		public static void RunFrame()
		{
			Time.Advance(FrameStep);
			ApplyInput();

			foreach (MonoBehaviour mb in Live())
				if (!mb.m_Started && Receives(mb))
				{
					mb.m_Started = true;
					mb.SendMessageByName("Start");
				}
			foreach (MonoBehaviour mb in Live())
				if (mb.m_Started && Receives(mb)) mb.SendMessageByName("Update");
			foreach (MonoBehaviour mb in Live())
				if (!mb.m_Destroyed && mb.gameObject.IsInScene) mb.RunCoroutines();
			ParticleSystem.TickAll();
			foreach (MonoBehaviour mb in Live())
				if (mb.m_Started && Receives(mb)) mb.SendMessageByName("LateUpdate");

			s_GuiLabels.Clear();
			foreach (MonoBehaviour mb in Live())
				if (mb.m_Started && Receives(mb)) mb.SendMessageByName("OnGUI");

			RunFrameEndDestroys();
			SceneManager.ProcessUnloads();
		}

		/// <summary>Clears every scene, object, time, input and label (tests start from nothing).</summary>
		public static void Reset()
		{
			SceneManager.Reset();
			s_Destroys.Clear();
			s_Behaviours.Clear();
			s_GuiLabels.Clear();
			Time.Reset();
			Array.Clear(s_PendingButtons, 0, s_PendingButtons.Length);
			s_PendingKeys.Clear();
			s_HeldKeys.Clear();
			s_PendingReleases.Clear();
			s_PendingMouse = Vector3.zero;
			s_PendingInputString = string.Empty;
			s_PendingScroll = 0f;
			Array.Clear(Input.s_ButtonHeld, 0, 3);
			Array.Clear(Input.s_ButtonDown, 0, 3);
			Array.Clear(Input.s_ButtonUp, 0, 3);
			Input.s_KeysHeld.Clear();
			Input.s_KeysDown.Clear();
			Input.s_KeysUp.Clear();
			Input.s_MousePosition = Vector3.zero;
			Input.s_InputString = string.Empty;
			Input.s_ScrollWheel = 0f;
			QuitRequested = false;
		}

		internal static void RegisterBehaviour(MonoBehaviour behaviour) => s_Behaviours.Add(behaviour);

		internal static void AddGuiLabel(Rect position, string text) => s_GuiLabels.Add(new GuiLabel(position, text));

		internal static void ScheduleDestroy(Object target, float delay) => s_Destroys.Add((target, Time.time + Math.Max(0f, delay)));

		private static bool Receives(MonoBehaviour mb) =>
			!mb.m_Destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy && mb.gameObject.IsInScene;

		/// <summary>A snapshot of the live behaviours in creation order (dead ones are dropped).</summary>
		private static MonoBehaviour[] Live()
		{
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			return s_Behaviours.ToArray();
		}

		private static void Broadcast(string message, bool argument)
		{
			foreach (MonoBehaviour mb in Live())
				if (Receives(mb)) mb.SendMessageByName(message, argument);
		}

		private static void ApplyInput()
		{
			Input.s_MousePosition = s_PendingMouse;
			for (int b = 0; b < 3; b++)
			{
				bool was = Input.s_ButtonHeld[b];
				Input.s_ButtonHeld[b] = s_PendingButtons[b];
				Input.s_ButtonDown[b] = !was && s_PendingButtons[b];
				Input.s_ButtonUp[b] = was && !s_PendingButtons[b];
			}
			Input.s_KeysUp.Clear();
			Input.s_KeysDown.ExceptWith(s_HeldKeys);
			Input.s_KeysUp.UnionWith(Input.s_KeysDown);
			Input.s_KeysUp.UnionWith(s_PendingReleases);
			Input.s_KeysHeld.ExceptWith(Input.s_KeysUp);
			Input.s_KeysDown.Clear();
			s_PendingReleases.Clear();
			foreach (KeyCode key in s_PendingKeys)
			{
				Input.s_KeysDown.Add(key);
				Input.s_KeysHeld.Add(key);
				Input.s_KeysUp.Remove(key);
			}
			s_PendingKeys.Clear();
			Input.s_InputString = s_PendingInputString;
			s_PendingInputString = string.Empty;
			Input.s_ScrollWheel = s_PendingScroll;
			s_PendingScroll = 0f;
		}

		/// <summary>Destroys what is due; an OnDestroy may ask for more, which is done as well.</summary>
		private static void RunFrameEndDestroys()
		{
			while (true)
			{
				int index = s_Destroys.FindIndex(d => d.time <= Time.time);
				if (index < 0) return;
				Object target = s_Destroys[index].target;
				s_Destroys.RemoveAt(index);
				Object.DestroyImmediate(target);
			}
		}
	}
}
