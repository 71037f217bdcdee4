// Stand-in for the Unity engine: MonoBehaviour, scripts with messages called by name and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// As in Unity, the engine calls a script's Awake, OnEnable, Start, Update, LateUpdate, OnGUI,
	/// OnDisable, OnDestroy, OnApplicationFocus and OnApplicationPause by name, whatever their
	/// access; exceptions they throw are logged and the frame goes on.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();

		internal bool m_Awoken;
		internal bool m_Started;
		/// <summary>OnEnable was sent and OnDisable not yet.</summary>
		internal bool m_OnEnableSent;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		/// <summary>The most derived method of that name taking that many arguments, any access.</summary>
		private static MethodInfo FindMessage(Type type, string name, int arguments)
		{
			if (s_Messages.TryGetValue((type, name, arguments), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == arguments)
					{
						found = m;
						break;
					}
				if (found != null) break;
			}
			s_Messages[(type, name, arguments)] = found;
			return found;
		}

		/// <summary>Calls the named message if the script has it; a coroutine message is started.</summary>
		internal void SendMessageByName(string name) => Send(name, null);

		internal void SendMessageByName(string name, bool argument) => Send(name, new object[] { argument });

		private void Send(string name, object[] args)
		{
			MethodInfo m = FindMessage(GetType(), name, args?.Length ?? 0);
			if (m == null) return;
			try
			{
				object result = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (result is IEnumerator routine) StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>The object became active: Awake once, then OnEnable if enabled.</summary>
		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				SendMessageByName("Awake");
			}
			if (m_Enabled && !m_OnEnableSent && !m_Destroyed && m_GameObject.activeInHierarchy)
			{
				m_OnEnableSent = true;
				SendMessageByName("OnEnable");
			}
		}

		/// <summary>The object became inactive: OnDisable if OnEnable was sent; coroutines stop.</summary>
		internal void Deactivate()
		{
			StopAllCoroutines();
			if (!m_OnEnableSent) return;
			m_OnEnableSent = false;
			SendMessageByName("OnDisable");
		}

		internal void SendDestroy()
		{
			if (m_Awoken) SendMessageByName("OnDestroy");
		}

		internal override void OnEnabledChanged()
		{
			if (m_GameObject == null || !m_GameObject.IsInScene || !m_GameObject.activeInHierarchy) return;
			if (m_Enabled)
			{
				if (!m_OnEnableSent)
				{
					m_OnEnableSent = true;
					SendMessageByName("OnEnable");
				}
			}
			else if (m_OnEnableSent)
			{
				m_OnEnableSent = false;
				SendMessageByName("OnDisable");
			}
		}

		internal override void ReleaseComponent()
		{
			m_Coroutines.Clear();
			base.ReleaseComponent();
		}

		/// <summary>Runs routine up to its first yield now, then once a frame after Update as it asks.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(routine);
			m_Coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			routine.Finish();
			m_Coroutines.Remove(routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines) c.Finish();
			m_Coroutines.Clear();
		}

		/// <summary>Resumes the coroutines whose wait is over (the frame loop's coroutine step).</summary>
		internal void RunCoroutines()
		{
			if (m_Coroutines.Count == 0) return;
			foreach (Coroutine c in m_Coroutines.ToArray())
			{
				if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
				if (c.IsReady) c.Step();
			}
			m_Coroutines.RemoveAll(c => c.IsDone);
		}
	}
}
