/*
 * Opens one door of a wagon for a set time and then closes it, as a timed character action.
 * Execute starts a coroutine on the Game singleton that waits, opens the door toward m_OpenSide,
 * waits again, closes the door and only then raises the callback.
 */
using BelmeZa;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using com.garrarel.coltexpress;

public class WagonDoorAction : CharacterAction
{
	public Wagon m_Wagon;

	public ESide m_DoorSide;

	public ESide m_OpenSide;

	public float m_OpenTime;

	public float m_WaitTime;

	public WagonDoorAction(Wagon aWagon, ESide aDoorSide, ESide aOpenSide, float aWaitTime = 0f, float aOpenTime = 1f) : base()
	{
		this.m_Wagon = aWagon;
		this.m_DoorSide = aDoorSide;
		this.m_OpenSide = aOpenSide;
		this.m_WaitTime = aWaitTime;
		this.m_OpenTime = aOpenTime;
	}

	public override void Execute()
	{
		MonoSingleton<Game>.Instance.StartCoroutine(this.OpenCloseDoor());
	}

	private IEnumerator OpenCloseDoor()
	{
		yield return new WaitForSeconds(this.m_WaitTime);
		this.m_Wagon.OpenDoor(this.m_DoorSide, this.m_OpenSide);
		yield return new WaitForSeconds(this.m_OpenTime);
		this.m_Wagon.CloseDoor(this.m_DoorSide);
		// The callback fires only after the door has closed, so an action that waits on this one
		// resumes with the door shut.
		this.RaiseCallback();
		yield break;
	}
}
