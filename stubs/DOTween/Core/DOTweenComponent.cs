// Stand-in for DOTween's DG.Tweening.Core.DOTweenComponent: the hidden object that runs DOTween's coroutines.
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
				if (s_Instance == null)
				{
					GameObject owner = new GameObject("[DOTween]");
					DontDestroyOnLoad(owner);
					s_Instance = owner.AddComponent<DOTweenComponent>();
				}
				return s_Instance;
			}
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
