// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not rebuilt): script component; the frame loop calls its lifecycle methods by name and runs its coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized]
		internal bool m_Awoken;
		[NonSerialized]
		internal bool m_OnEnableCalled;
		[NonSerialized]
		internal bool m_Started;
		[NonSerialized]
		internal bool m_OnDestroyCalled;

		public Coroutine StartCoroutine(IEnumerator aRoutine)
		{
			if (aRoutine == null)
			{
				throw new ArgumentNullException(nameof(aRoutine));
			}
			if (m_Destroyed || gameObject == null || gameObject.m_IsAsset || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, aRoutine);
			EngineLoop.s_Coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(Coroutine aCoroutine)
		{
			if (aCoroutine != null && aCoroutine.m_Owner == this)
			{
				aCoroutine.Stop();
			}
		}

		public void StopCoroutine(IEnumerator aRoutine)
		{
			StopCoroutine(EngineLoop.s_Coroutines.Find(aItem => aItem.m_Owner == this && aItem.m_Routine == aRoutine && !aItem.m_Done));
		}

		public void StopCoroutine(string aMethodName)
		{
			// As in Unity, only coroutines started by name stop by name, and none is started so.
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this);
		}
	}
}
