// Stand-in for Unity's UnityEngine.Coroutine (engine not rebuilt): a started coroutine; steps its routine (and the routines it yields) when what it waits for is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		private enum EWait
		{
			NextFrame,
			Seconds,
			Realtime,
			EndOfFrame,
			Coroutine,
			Operation
		}

		private const double Epsilon = 1e-5;

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		private EWait m_Wait;
		private object m_WaitOn;
		private double m_WaitUntil;
		private int m_WaitFrame;

		internal Coroutine(MonoBehaviour aOwner, IEnumerator aRoutine)
		{
			m_Owner = aOwner;
			m_Routine = aRoutine;
			m_Stack.Push(aRoutine);
		}

		internal bool IsEndOfFrame
		{
			get { return m_Wait == EWait.EndOfFrame; }
		}

		internal bool IsReady
		{
			get
			{
				switch (m_Wait)
				{
					case EWait.Seconds:
						return EngineLoop.FrameCount > m_WaitFrame && EngineLoop.s_Time + Epsilon >= m_WaitUntil;
					case EWait.Realtime:
						return EngineLoop.FrameCount > m_WaitFrame && EngineLoop.s_UnscaledTime + Epsilon >= m_WaitUntil;
					case EWait.EndOfFrame:
						return EngineLoop.FrameCount >= m_WaitFrame;
					case EWait.Coroutine:
						return ((Coroutine)m_WaitOn).m_Done;
					case EWait.Operation:
						return ((AsyncOperation)m_WaitOn).isDone;
					default:
						return EngineLoop.FrameCount > m_WaitFrame;
				}
			}
		}

		internal void Stop()
		{
			m_Done = true;
			m_Stack.Clear();
		}

		// Runs the routine until it yields something to wait for, or ends.
		internal void Step()
		{
			while (!m_Done)
			{
				IEnumerator routine = m_Stack.Peek();
				bool more;
				try
				{
					more = routine.MoveNext();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
					Stop();
					return;
				}
				if (m_Done)
				{
					return;
				}
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0)
					{
						m_Done = true;
					}
					continue;
				}
				object current = routine.Current;
				if (current is IEnumerator nested)
				{
					m_Stack.Push(nested);
					continue;
				}
				WaitFor(current);
				return;
			}
		}

		private void WaitFor(object aInstruction)
		{
			m_WaitOn = aInstruction;
			m_WaitFrame = EngineLoop.FrameCount;
			if (aInstruction is WaitForSeconds seconds)
			{
				m_Wait = EWait.Seconds;
				m_WaitUntil = EngineLoop.s_Time + seconds.m_Seconds;
			}
			else if (aInstruction is WaitForSecondsRealtime realtime)
			{
				m_Wait = EWait.Realtime;
				m_WaitUntil = EngineLoop.s_UnscaledTime + realtime.m_Seconds;
			}
			else if (aInstruction is WaitForEndOfFrame)
			{
				m_Wait = EWait.EndOfFrame;
				m_WaitFrame = EngineLoop.s_InFrame && !EngineLoop.s_InEndOfFrame ? EngineLoop.FrameCount : EngineLoop.FrameCount + 1;
			}
			else if (aInstruction is Coroutine && aInstruction != this)
			{
				m_Wait = EWait.Coroutine;
			}
			else if (aInstruction is AsyncOperation)
			{
				m_Wait = EWait.Operation;
			}
			else
			{
				m_Wait = EWait.NextFrame;
			}
		}
	}
}
