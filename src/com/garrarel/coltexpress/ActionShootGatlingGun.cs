/*
 * Carries out a gatling-gun shot from the shooter's wagon. Target search works on a
 * character-to-position map: everyone on the roof beyond the gun wagon in the gun's firing
 * direction, plus everyone inside the next wagon that way if it has no roof. SetUpAction stores
 * those targets in Data and frames the camera, then waits for the player's agent. ExecuteAction
 * reads the stored targets and builds one CharacterActionSequence that walks the shooter to the
 * gun, plays either the hits or a confused effect, then returns everyone to the back layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ActionShootGatlingGun : GameAction
	{
		/// <summary>
		/// Strict index comparisons keep the gun wagon, and so the shooter, out of the roof
		/// targets: with the gun on wagon 2 facing Left, roof characters on wagons 3 and up are
		/// hit; facing Right, wagons 1 and 0. Throws ArgumentException when the shooter's wagon has
		/// no gatling gun, so callers must check first.
		/// </summary>
		public static List<BaseController> GetPossibleTargets (Dictionary<ECharacter, CharacterPosition> positions, ECharacter executioner)
		{
			var targets = new List<BaseController> (positions.Count);
			CharacterPosition executionerPosition = positions [executioner];
			int gunWagonIndex = executionerPosition.WagonIndex;
			Wagon gatlingGunWagon = Game.Instance.Logic.Train.Wagons [gunWagonIndex];
			if (!gatlingGunWagon.HasGatlingGun) throw new ArgumentException ("Wagon doesn't have a gatling gun");
			ESide direction = gatlingGunWagon.GatlingGunDirection;
			var characters = direction == ESide.Left
				? positions.Where (x => x.Value.WagonIndex > gunWagonIndex && x.Value.IsOnTop)
				: positions.Where (x => x.Value.WagonIndex < gunWagonIndex && x.Value.IsOnTop);
			
			foreach (var c in characters)
				targets.Add (Game.Instance.Logic.Desperados [c.Key]);
			// Only the single next wagon's interior is reachable, and only when it has no roof;
			// characters in it may also be on its roof, and those already added are skipped.
			targets.AddRange (GetTargetsInFlatBeds (positions, gatlingGunWagon, gunWagonIndex).Where (t => !targets.Contains (t)).ToList ());
			return targets;
		}

		static List<BaseController> GetTargetsInFlatBeds (Dictionary<ECharacter, CharacterPosition> positions, Wagon gatlingGunWagon, int gatlingWagonIndex)
		{
			var targets = new List<BaseController> ();
			// Left maps to +1, matching the roof rule where Left means higher indices; with the
			// gun on wagon 2 facing Left only wagon 3 is checked, and nothing when that index
			// falls outside 0..LastWagonIndex.
			int direction = gatlingGunWagon.GatlingGunDirection == ESide.Left ? 1 : -1;
			int wagonIndex = gatlingWagonIndex + direction;
			if (wagonIndex < 0 || wagonIndex > Game.Instance.Logic.Train.LastWagonIndex) return targets; // No wagon left/right
			var wagonInSight = Game.Instance.Logic.Train.Wagons [wagonIndex];
			if (wagonInSight.HasRoof) return targets; // Roof blocks sight

			// Any floor of that wagon counts; null positions and the Marshal are skipped.
			foreach (var position in positions) {
				if (position.Value == null)
					continue;
				
				if (position.Value.WagonIndex == wagonIndex) {
					if (position.Key == ECharacter.Marshal)
						continue;
					targets.Add (Game.Instance.Logic.Desperados [position.Key]);
				}
			}
			return targets;
		}
		public List<BaseController> GetPossibleTargets ()
		{
			// Snapshots every desperado's current position so the static overload runs on live
			// game state.
			var positions = new Dictionary<ECharacter, CharacterPosition> (Game.Instance.Logic.Desperados.Count);
			foreach (var kPair in Game.Instance.Logic.Desperados) {
				positions.Add (kPair.Key, kPair.Value.Position);
			}
			return GetPossibleTargets (positions, m_controller.Character);
		}

		protected override void SetUpAction ()
		{
			var potentialTargets = GetPossibleTargets ();
			Data.TargetCharacters = potentialTargets.Select (d => d.Character).ToList ();

			// Frames every wagon holding a target plus the shooter's own; the last argument is 1
			// only when the list ends up with a single entry.
			var linkedWagons = potentialTargets.Select (t => t.Position.WagonIndex).Distinct().ToList ();
			linkedWagons.Add (m_controller.Position.WagonIndex);
			CameraUtils.GameplayCamera.ShowWagonsOnScreen (linkedWagons, m_controller.Position.IsOnTop, linkedWagons.Count <= 1 ? 1 : 0);

			m_player.Agent.SetupAction (this, WaitAndRaiseSetupCompleted);
		}

		public override void ExecuteAction ()
		{
			// Uses the targets fixed at setup; positions that changed since then are not searched
			// again.
			var targets = Data.TargetCharacters;

			m_controller.Player.Data.NumbTimesGatlinUsed++;

			Messenger.Broadcast (EventMessages.GatlinGunUsed, m_controller.Character, targets);
			Wagon wagon = Game.Instance.Logic.Train.Wagons [m_controller.Position.WagonIndex];
			ESide direction = wagon.GatlingGunDirection;
			float continueSequenceDelay = 1.0f;

			var executioner = new CharacterActionSequence (RaiseExecuteComplete);
			// The shooter and every target are moved to the front depth layer in the same step as
			// a one-second wait.
			executioner.Append (m_controller.GetChangeDepthAction (EWagonDepthLayer.Front));
			executioner.Join (new WaitCharacterAction (continueSequenceDelay));
			
			foreach (var target in targets)
				executioner.Join (Game.Instance.Logic.Desperados [target].GetChangeDepthAction (EWagonDepthLayer.Front));
			
			int directionSign = direction == ESide.Left ? 1 : -1;
			Vector3 gunPosition = direction == ESide.Left ? wagon.GatlingGunPositionLeft.position : wagon.GatlingGunPositionRight.position;
			// Puts the shooter 0.75 units past the gun anchor in the firing direction and 0.01
			// lower on z; an anchor at x = 10 facing Left gives x = 10.75.
			gunPosition.x += 0.75f * directionSign;
			gunPosition.z -= 0.01f;

			executioner.Append (m_controller.GetRotationCharacterAction (direction == ESide.Left ? ECharacterTransformationType.RotateLeft : ECharacterTransformationType.RotateRight, null));
			executioner.Append (m_controller.GetTranslationCharacterAction (gunPosition, MonoSingleton<AnimationTimeBank>.Instance.TimeToGetToGun));

			executioner.Append (m_controller.GetAnimationAction (EAnimation.LootStart, false));

			// Starts from the targets' current wagons; GetSuccessSequence receives the list by ref
			// while building knockbacks, and the shooter's wagon is added afterwards, so the
			// camera call below frames all of them.
			var wagonsToShow = targets.Select (d => MonoSingleton<Game>.Instance.Logic.Desperados [d].Position.WagonIndex).ToList ();
			if (targets.Count == 0) {
				executioner.Append (GetFailedSequence ());
			} else {
				executioner.Append (GetSuccessSequence (targets, directionSign, ref wagonsToShow));
			}

			executioner.Append (m_controller.GetAnimationAction (EAnimation.LootEnd, false));
			executioner.Append (GetSendBackBundle (targets));
			wagonsToShow.Add (m_controller.Position.WagonIndex);
			if (CameraUtils.GameplayCamera.ShowWagonsOnScreen (wagonsToShow, m_controller.Position.IsOnTop, 0)) {
				continueSequenceDelay = 0;
			}

			executioner.Execute ();
		}

		public override string GetActionLogInfo () {
			string log = Data.Owner.ToString() + " execute action " + Data.ActionType.ToString ();

			return log;
		}

		/// <summary>
		/// Lists wagon indices from the gun wagon outward to the train's end, gun wagon included:
		/// with five wagons and the gun on wagon 2, Left gives 2, 3, 4 and Right gives 2, 1, 0.
		/// </summary>
		public List<int> GetWagonsInSight ()
		{
			var wagonsInSight = new List<int>();
			int wagonIndex = m_controller.Position.WagonIndex;
			Wagon gatlingGunWagon = Game.Instance.Logic.Train.Wagons [wagonIndex];
			ESide direction = gatlingGunWagon.GatlingGunDirection;
			int end = direction == ESide.Left ? Game.Instance.Logic.Train.Wagons.Count : -1;
			int directionSign = direction == ESide.Left ? 1 : -1;
			int i = wagonIndex;
			while (i != end)
			{
				wagonsInSight.Add(i);
				i += directionSign;
			}
			return wagonsInSight;
		}

		CharacterActionSequence GetFailedSequence ()
		{
			var sequence = new CharacterActionSequence ();
			sequence.Append (m_controller.GetShowConfusedFXAction ());
			return sequence;
		}

		/// <summary>
		/// knockbackDir is the sign of the gun's facing, so each target is knocked one wagon
		/// further along the firing direction; a Deputy is hit but not knocked back. Each target's
		/// sound, hit, knockback and shot are joined after the one-second wait, and a final wait
		/// stops the gun animation.
		/// </summary>
		CharacterActionSequence GetSuccessSequence (List<ECharacter> targets, int knockbackDir, ref List<int> wagonsToShow)
		{
			var sequence = new CharacterActionSequence ();
			sequence.Append (new WaitCharacterAction (0f, StartGunAnim));
			sequence.Append (new WaitCharacterAction (1, null, false));
			for (int i = 0; i < targets.Count; i++) {
				var target = Game.Instance.Logic.Desperados [targets [i]];
				// Belle and Sniper get the female hurt sound, every other target the male one.
				sequence.Join (target.Character == ECharacter.Belle || target.Character == ECharacter.Sniper ? new PlaySoundCharacterAction ("SFX_Action_FemaleHurt") : new PlaySoundCharacterAction ("SFX_Action_MaleHurt"));
				sequence.Join (target.GetAnimationAction (EAnimation.Hit));
				if (targets [i] != ECharacter.Deputy)
					sequence.Join (DesperadoController.KnockBack (target, target.Position.WagonIndex, target.Position.WagonIndex + knockbackDir, target.Position.Floor, ref wagonsToShow, EAnimation.Hit, true, 0f, null, m_controller));
				sequence.Join (new CharacterGetShotAction (Game.Instance.Logic.Desperados [targets [i]].Player));
			}
			sequence.Append (new WaitCharacterAction (1, StopGunAnim));
			return sequence;
		}
		CharacterActionBundle GetSendBackBundle (List<ECharacter> targets)
		{
			var actions = new CharacterActionBundle ();
			actions.Add (GetSendBackBundle(m_controller.Character));
			for (int i = 0; i < targets.Count; i++) {
				actions.Add (GetSendBackBundle(targets[i]));
			}
			return actions;
		}

		/// <summary>
		/// Anyone on the roof is also turned to face right, whichever way they faced during the
		/// shot.
		/// </summary>
		CharacterActionBundle GetSendBackBundle (ECharacter aCharacter)
		{
			CharacterActionBundle subGroup = new CharacterActionBundle ();
			DesperadoController targetController = Game.Instance.Logic.Desperados [aCharacter];
			subGroup.Add (targetController.GetChangeDepthAction (EWagonDepthLayer.Back));
			if (targetController.Position.IsOnTop) {
				subGroup.Add(targetController.GetRotationCharacterAction (ECharacterTransformationType.RotateRight, null));
			}
			return subGroup;
		}

		void StartGunAnim()
		{
			FireGun (true);
		}

		void StopGunAnim()
		{
			FireGun (false);
		}

		/// <summary>
		/// Does nothing when the wagon has no gun object or the gun has no Animator; the firing
		/// sound plays only when firing starts.
		/// </summary>
		void FireGun(bool fire)
		{
			Wagon wagon = Game.Instance.Logic.Train.Wagons [m_controller.Position.WagonIndex];
			if (wagon.GatlingGun == null)
				return;
			Animator anim = wagon.GatlingGun.GetComponent<Animator> ();
			if (anim == null)
				return;
			anim.SetBool ("IsFiring", fire);
			if (fire) {
				MonoSingleton<SoundManager>.Instance.PlaySound ("SFX_Story_Tuco_Gatling");
			}
		}
	}
}
