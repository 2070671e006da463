/*
 * Resolves a shoot action into one of three weapon-specific sub-actions and relays their
 * lifecycle. SetUpAction picks the weapon from the shooter's state, rewrites the action type for
 * the volley and gatling variants, then hands the shared Data to the chosen sub-action.
 * ExecuteAction later drives that same sub-action, so setup must run first. Completion is relayed
 * by subscribing to the end events of all three sub-actions and dropping every subscription when
 * the first one fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ActionShoot : GameAction
	{
		public enum EShootType
		{
			Normal,
			VolleyGun,
			GatlingGun
		}

		ActionShootHandGun m_handGun = new ActionShootHandGun();
		ActionShootGatlingGun m_gatling = new ActionShootGatlingGun();
		ActionShootVolleyGun m_volleyGun = new ActionShootVolleyGun();
		EShootType m_shootType;

		public EShootType CurrentShootType { get { return m_shootType; } }

		void RegisterToSetupEnd ()
		{
			m_handGun.OnSetupEnd += OnSetupEnd;
			m_gatling.OnSetupEnd += OnSetupEnd;
			m_volleyGun.OnSetupEnd += OnSetupEnd;
		}

		void UnregisterToSetupEnd ()
		{
			m_handGun.OnSetupEnd -= OnSetupEnd;
			m_gatling.OnSetupEnd -= OnSetupEnd;
			m_volleyGun.OnSetupEnd -= OnSetupEnd;
		}

		void RegisterToExecuteEnd ()
		{
			m_handGun.OnExecuteEnd += OnExecuteEnd;
			m_gatling.OnExecuteEnd += OnExecuteEnd;
			m_volleyGun.OnExecuteEnd += OnExecuteEnd;
		}

		void UnregisterToExecuteEnd ()
		{
			m_handGun.OnExecuteEnd -= OnExecuteEnd;
			m_gatling.OnExecuteEnd -= OnExecuteEnd;
			m_volleyGun.OnExecuteEnd -= OnExecuteEnd;
		}

		/// <summary>
		/// Works without an action instance: it gathers every desperado and deputy controller and
		/// lets the matching weapon's static filter judge them against the executor's controller.
		/// The Belle flag reaches only the volley gun filter.
		/// </summary>
		public static List<BaseController> GetPossibleTargets (Dictionary<ECharacter, CharacterPosition> positions, ECharacter executor
			, bool aForceCanTargetBelle = false
			, EShootType type = EShootType.Normal
			)
		{
			var nAllControllers = new List<BaseController>();
			foreach (var desperado in Game.Instance.Logic.Desperados.Values) {
				nAllControllers.Add(desperado);
			}
			foreach (var deputy in Game.Instance.Logic.Deputies) {
				nAllControllers.Add(deputy);
			}

			switch (type)
			{
			case EShootType.Normal:
				return ActionShootHandGun.GetPossibleTargets (nAllControllers, Game.Instance.Logic.Desperados [executor]);
			case EShootType.VolleyGun:
				return ActionShootVolleyGun.GetPossibleTargets(nAllControllers, Game.Instance.Logic.Desperados [executor]
					, aForceCanTargetBelle
				);
			case EShootType.GatlingGun:
				throw new ArgumentOutOfRangeException ("type", type, null);
			default:
				throw new ArgumentOutOfRangeException ("type", type, null);
			}
		}

		public List<BaseController> GetPossibleTargets ()
		{
			switch (m_shootType)
			{
			case EShootType.Normal:
				return m_handGun.GetPossibleTargets ();
			case EShootType.VolleyGun:
				return m_volleyGun.GetPossibleTargets (false).Cast<BaseController>().ToList();
			case EShootType.GatlingGun:
				return new List<BaseController> ();
			default:
				throw new ArgumentOutOfRangeException ();
			}
		}

		/// <summary>
		/// Subscribing before the sub-action's setup starts means an end event raised during that
		/// call is still relayed. The hand gun keeps whatever ActionType Data already carries.
		/// </summary>
		protected override void SetUpAction ()
		{
			EvaluateShootType ();
			RegisterToSetupEnd ();
			switch (m_shootType)
			{
			case EShootType.Normal:
				m_handGun.SetUpAction (Data);
				break;
			case EShootType.VolleyGun:
				Data.ActionType = EActionType.ShootVolleyGun;
				m_volleyGun.SetUpAction (Data);
				break;
			case EShootType.GatlingGun:
				Data.ActionType = EActionType.ShootGatlingGun;
				m_gatling.SetUpAction (Data);
				break;
			default:
				throw new ArgumentOutOfRangeException ();
			}
		}

		public override void ExecuteAction ()
		{
			RegisterToExecuteEnd ();
			switch (m_shootType)
			{
			case EShootType.Normal:
				m_handGun.ExecuteAction ();
				break;
			case EShootType.VolleyGun:
				m_volleyGun.ExecuteAction ();
				break;
			case EShootType.GatlingGun:
				m_gatling.ExecuteAction ();
				break;
			default:
				throw new ArgumentOutOfRangeException ();
			}
		}

		/// <summary>
		/// With targets Belle and Sniper the tail reads " on target Belle Sniper ", trailing space
		/// included; an empty list gives " with no target".
		/// </summary>
		public override string GetActionLogInfo () {
			string log = Data.Owner.ToString() + " execute action " + Data.ActionType.ToString ();

			if (Data.TargetCharacters.Count == 0) {
				log += " with no target";
			} else {
				log += " on target ";
				foreach (ECharacter target in Data.TargetCharacters) {
					log += target.ToString () + " ";
				}

			}
			return log;
		}
			

		/// <summary>
		/// The order sets precedence: standing on the roof of a wagon with a gatling gun wins even
		/// when the player holds a volley gun, and the hand gun is the fallback.
		/// </summary>
		void EvaluateShootType ()
		{
			if (m_controller.Position.IsOnTop && Game.Instance.Logic.Train.Wagons [m_controller.Position.WagonIndex].HasGatlingGun) {
				m_shootType = EShootType.GatlingGun;
				return;
			}

			if (m_player.Data.HasVolleyGun) {
				m_shootType = EShootType.VolleyGun;
				return;
			}

			m_shootType = EShootType.Normal;
		}

		/// <summary>
		/// Unsubscribing first keeps the next SetUpAction's registration from stacking a second
		/// handler, which would raise completion twice.
		/// </summary>
		void OnSetupEnd()
		{
			UnregisterToSetupEnd ();
			RaiseSetupComplete ();
		}

		/// <summary>
		/// The finished sub-action passed in is not used; completion is reported as this action's
		/// own.
		/// </summary>
		void OnExecuteEnd(GameAction action)
		{
			UnregisterToExecuteEnd ();
			RaiseExecuteComplete ();
		}
	}
}
