using System;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class PlayerPoints : MonoBehaviour
	{
		public Action OnAnimationCompleted;

		/// <summary>
		/// Called by an animation event; it hides the points and then notifies the listener.
		/// </summary>
		protected void OnAnimationCompletedHandler()
		{
			base.gameObject.SetActive(false);
			if (OnAnimationCompleted != null)
			{
				OnAnimationCompleted();
			}
		}

		public void PlayAnim()
		{
			if (!MonoSingleton<Game>.Instance.Setup.IsOnline)
			{
				// Offline, completion is reported at once and the animation is not played.
				OnAnimationCompletedHandler();
				return;
			}
			base.gameObject.SetActive(true);
			base.GetComponent<Animator>().SetTrigger("Show");
		}
	}
}
