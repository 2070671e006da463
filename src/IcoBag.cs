/*
 * Plays the loot-bag result animation. PlayAnim fires the PlayLoot trigger and a sound, and
 * OnAnimCompletedHandler passes the animation's end on to OnAnimCompleted subscribers.
 */
using System;
using BelmeZa;
using TMPro;
using UnityEngine;

public class IcoBag : MonoBehaviour
{
	public TextMeshProUGUI Points;

	public GameObject Bag;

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

	protected void OnAnimCompletedHandler()
	{
		if (this.OnAnimCompleted != null)
		{
			this.OnAnimCompleted();
		}
	}

	public void PlayAnim()
	{
		// The points label shows only in online games, and it is hidden again on each offline
		// play.
		Points.gameObject.SetActive(MonoSingleton<com.garrarel.coltexpress.Game>.Instance.Setup.IsOnline);
		m_animator.SetTrigger("PlayLoot");
		MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Result_CashBag_in", null);
	}
}
