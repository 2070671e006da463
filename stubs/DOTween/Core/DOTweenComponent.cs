// Stand-in for DOTween's DG.Tweening.Core.DOTweenComponent: the hidden object that plays the tweens each frame and runs DOTween's coroutines.
using System.Collections;
using UnityEngine;

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		private static DOTweenComponent s_Instance;

		internal static DOTweenComponent Instance
		{
			get
			{
				Ensure();
				return s_Instance;
			}
		}

		// The engine's Reset destroys every object: tweens of the old run go with the old component.
		internal static void Ensure()
		{
			if (s_Instance == null)
			{
				DOTween.s_Tweens.Clear();
				GameObject owner = new GameObject("[DOTween]");
				DontDestroyOnLoad(owner);
				s_Instance = owner.AddComponent<DOTweenComponent>();
			}
		}

		private void Update()
		{
			DOTween.Update(Time.deltaTime);
		}

		internal IEnumerator WaitForCompletion(Tween aTween)
		{
			while (aTween.m_Active && !aTween.m_Complete)
			{
				yield return null;
			}
		}
	}
}
