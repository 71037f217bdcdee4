// Stand-in for the Unity engine: coroutines and the waits they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine: a stack of iterators (a yielded IEnumerator runs nested).</summary>
	public sealed class Coroutine : YieldInstruction
	{
		private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		private int m_ResumeFrame;
		private float m_ResumeTime;
		private Coroutine m_WaitFor;

		internal Coroutine(IEnumerator routine)
		{
			m_Stack.Push(routine);
		}

		internal bool IsDone { get; private set; }

		internal bool IsReady =>
			!IsDone && Time.frameCount >= m_ResumeFrame && Time.time >= m_ResumeTime && (m_WaitFor == null || m_WaitFor.IsDone);

		internal void Finish()
		{
			IsDone = true;
			m_Stack.Clear();
		}

		internal void Step()
		{
			m_WaitFor = null;
			while (!IsDone)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (IsDone) return;
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) Finish();
					continue;
				}
				object current = top.Current;
				m_ResumeFrame = Time.frameCount + 1;
				m_ResumeTime = 0f;
				switch (current)
				{
					case WaitForSeconds wait:
						m_ResumeTime = Time.time + wait.m_Seconds;
						return;
					case IEnumerator nested:
						m_Stack.Push(nested);
						continue;
					case Coroutine other:
						m_WaitFor = other;
						return;
					default:
						return;
				}
			}
		}
	}

	/// <summary>Resumes the coroutine once this many seconds of scaled game time have passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}
}
