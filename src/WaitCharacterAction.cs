/*
 * Waits a number of seconds and then raises the callback. The delay is either a literal value or,
 * when an EActionVariable other than None was given, a value read from GameAction.
 */
using BelmeZa;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using com.garrarel.coltexpress;

public class WaitCharacterAction : CharacterAction
{
	private float m_WaitTime;

	private EActionVariable m_ActionVariable;

	private bool m_AffectedBySpeed;

	public WaitCharacterAction(float aWaitTime, Action callback = null, bool aAffectedBySpeed = true)
	{
		this.m_WaitTime = aWaitTime;
		this.Callback = callback;
		this.m_AffectedBySpeed = aAffectedBySpeed;
	}

	public WaitCharacterAction(EActionVariable aActionVariableType, Action callback = null, bool aAffectedBySpeed = true)
	{
		this.m_ActionVariable = aActionVariableType;
		this.m_AffectedBySpeed = aAffectedBySpeed;
		this.Callback = callback;
	}

	public override void Execute()
	{
		if (this.m_ActionVariable != EActionVariable.None)
		{
			// The variable is read when the action executes, not when it is constructed, so it
			// reflects its value at run time.
			this.m_WaitTime = (float)GameAction.GetActionVariable(this.m_ActionVariable);
		}
		MonoSingleton<Game>.Instance.StartCoroutine(this.WaitTimeCoroutine());
	}

	private IEnumerator WaitTimeCoroutine()
	{
		// With speed scaling on, the delay is divided by the game speed: 1 second at speed 2 waits
		// 0.5 seconds.
		yield return new WaitForSeconds((!this.m_AffectedBySpeed) ? this.m_WaitTime : (this.m_WaitTime / MonoSingleton<Game>.Instance.m_GameSpeed));
		this.RaiseCallback();
		yield break;
	}
}
