using System;
using System.Collections;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Runs the scenery behind the train. A tunnel step puts the train into a tunnel and the next
	/// other step takes it out; while the train passes the entrance or the exit the game logic is
	/// in transition, and the end events let it resume.
	/// </summary>
	public class BackgroundAnimator : MonoBehaviour
	{
		public float TunnelTransitionTime = 1f;

		public event Action OnTunnelEntryEnded;
		public event Action OnTunnelExitEnded;

		public EEnvironment Environment { get; private set; }
		public bool IsInTunnel { get; private set; }

		private GameLogic m_Logic;

		public IEnumerator Initialize(EEnvironment aEnvironment)
		{
			Environment = aEnvironment;
			IsInTunnel = false;
			m_Logic = MonoSingleton<Game>.Instance.Logic;
			m_Logic.OnPreStepChanged += OnPreStepChanged;
			yield break;
		}

		private void OnDestroy()
		{
			if (m_Logic != null)
			{
				m_Logic.OnPreStepChanged -= OnPreStepChanged;
			}
		}

		private void OnPreStepChanged(ERoundStepType aStepType)
		{
			if (aStepType == ERoundStepType.Tunnel && !IsInTunnel)
			{
				StartTransition(true);
			}
			else if (aStepType != ERoundStepType.Tunnel && IsInTunnel)
			{
				QuitTunnel();
			}
		}

		public void QuitTunnel()
		{
			StartTransition(false);
		}

		/// <summary>
		/// The logic is put in transition at once: the action phase checks it right after raising
		/// the step change.
		/// </summary>
		private void StartTransition(bool aEntering)
		{
			IsInTunnel = aEntering;
			if (m_Logic == null)
			{
				m_Logic = MonoSingleton<Game>.Instance.Logic;
			}
			m_Logic.BackgroundTransitionState = GameLogic.EBackgroundTransitionState.InTransition;
			StartCoroutine(TransitionCoroutine(aEntering));
		}

		private IEnumerator TransitionCoroutine(bool aEntering)
		{
			yield return new WaitForSeconds(TunnelTransitionTime);
			if (aEntering)
			{
				m_Logic.Train.SetTunnelLightingOnWagons();
			}
			else
			{
				m_Logic.Train.SetEnvironmentLightingOnWagons();
			}
			m_Logic.BackgroundTransitionState = GameLogic.EBackgroundTransitionState.Ready;
			Action lEnded = aEntering ? OnTunnelEntryEnded : OnTunnelExitEnded;
			if (lEnded != null)
			{
				lEnded();
			}
		}
	}
}
