using System;
using System.Collections;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A coroutine that also produces a value: the routine yields it like any other step, and
    /// Value keeps the last one. Yield on this object to wait for the routine's end.
    /// </summary>
    public class Coroutine<T> : IEnumerator
    {
        private readonly IEnumerator m_Routine;
        private bool m_IsDone;
        private T m_Value;

        public Coroutine(MonoBehaviour aOwner, IEnumerator aRoutine)
        {
            m_Routine = aRoutine;
            aOwner.StartCoroutine(Run());
        }

        public T Value
        {
            get { return m_Value; }
        }

        private IEnumerator Run()
        {
            while (m_Routine.MoveNext())
            {
                if (m_Routine.Current is T)
                {
                    m_Value = (T)m_Routine.Current;
                }
                else
                {
                    yield return m_Routine.Current;
                }
            }
            m_IsDone = true;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !m_IsDone;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
}
