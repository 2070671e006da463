// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not rebuilt): script component; keeps its started coroutines for the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator aRoutine)
		{
			if (aRoutine == null)
			{
				throw new ArgumentNullException(nameof(aRoutine));
			}
			Coroutine coroutine = new Coroutine(this, aRoutine);
			m_Coroutines.Add(coroutine);
			return coroutine;
		}

		public void StopCoroutine(Coroutine aCoroutine)
		{
			if (aCoroutine != null && m_Coroutines.Remove(aCoroutine))
			{
				aCoroutine.m_Done = true;
			}
		}

		public void StopCoroutine(IEnumerator aRoutine)
		{
			StopCoroutine(m_Coroutines.Find(aItem => aItem.m_Routine == aRoutine));
		}

		public void StopCoroutine(string aMethodName)
		{
			// As in Unity, only coroutines started by name stop by name, and none is started so.
		}
	}
}
