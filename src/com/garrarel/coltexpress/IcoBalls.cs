/*
 * Plays the bullet result animation. PlayAnim activates the icon, shows points only when online,
 * fires the PlayShoot trigger and a sound, and OnBallsAnimCompletedHandler relays completion to
 * OnAnimCompleted subscribers.
 */
using System;
using BelmeZa;
using TMPro;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class IcoBalls : MonoBehaviour
	{
		public TextMeshProUGUI Points;

		public GameObject Balls;

		private Animator m_animator;

		public event Action OnAnimCompleted;

		private void Awake()
		{
			m_animator = base.GetComponent<Animator>();
			if (m_animator == null)
			{
				Debug.LogError("No animator == no bag anim");
			}
		}

		protected void OnBallsAnimCompletedHandler()
		{
			if (this.OnAnimCompleted != null)
			{
				this.OnAnimCompleted();
			}
		}

		public void PlayAnim()
		{
			// Activating first lets Awake run on a first activation under an active parent, so
			// m_animator is set before SetTrigger.
			base.gameObject.SetActive(true);
			Points.gameObject.SetActive(MonoSingleton<Game>.Instance.Setup.IsOnline);
			m_animator.SetTrigger("PlayShoot");
			MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Result_Bullet_in", null);
		}
	}
}
