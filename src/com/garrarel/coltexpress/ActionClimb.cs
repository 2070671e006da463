/*
 * Runs a climb action for a character. Setup gets the agent's choice: a human's turn first frames
 * the current wagon and moves the character to the Front depth layer, while an AI goes straight to
 * its agent. ExecuteAction builds a CharacterActionSequence that ends in EndActionExecute, which
 * runs HitCharactersOnFire and then RaiseExecuteComplete. The sequence follows one of four paths:
 * a blocked climb, hiding under the wagon with the Cover attribute, climbing back inside from
 * Under, or an ordinary climb. Position checks read m_controller, while the moving steps act on
 * the controller of the player named by Data.Owner.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ActionClimb : GameAction
	{
		public ActionClimb() 
		{
		}

		protected override void SetUpAction()
		{
			// The agent gets WaitAndRaiseSetupCompleted as its callback, so setup ends only when
			// the agent calls it back.
			if(m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
			{
				List<int> wagonsIndex = new List<int>();
				wagonsIndex.Add(m_controller.Position.WagonIndex);

				CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsIndex, false, 2);


				// The depth change runs first, and its completion callback hands over to the
				// agent, so the choice starts only once the character stands at the Front layer.
				m_controller.GetChangeDepthAction(EWagonDepthLayer.Front, delegate
					{
						m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
					}).Execute();
			}
			else
			{
				m_player.Agent.SetupAction(this, WaitAndRaiseSetupCompleted);
			}
		}

		/// <summary>
		/// This is the completion callback of every sequence that ExecuteAction builds, so the fire
		/// check runs after all the animation steps.
		/// </summary>
		private void EndActionExecute()
		{
			HitCharactersOnFire(new List<BaseController>(){ m_controller }, RaiseExecuteComplete);
		}

		public override void ExecuteAction()
		{
			List<int> wagonsIndex = new List<int>();
			wagonsIndex.Add(m_controller.Position.WagonIndex);

			// The action's owner is looked up through Logic and cast to DesperadoController; the
			// animation steps in the last three branches move this controller.
			DesperadoController targetController = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(Data.Owner, false).Controller as DesperadoController;

			CharacterActionSequence actionSequence = new CharacterActionSequence(EndActionExecute);

			// The wait defaults to 1 second and becomes m_NoCamMovementWaitTime when
			// ShowWagonsOnScreen returns true; only the AI path below uses it.
			float wait = 1.0f;
			if(CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsIndex, false, 2))
			{
				wait = MonoSingleton<Game>.Instance.m_NoCamMovementWaitTime;
			}
			// A human's character was moved to the Front layer during setup, so only an AI's
			// character needs the depth step here; the wait is joined to that step instead of
			// appended after it.
			if(m_player.IntelligenceLevel != EPlayerIntelligenceLevel.Human)
			{
				actionSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Front));
				actionSequence.Join(new WaitCharacterAction(wait));
			}

			Wagon w = MonoSingleton<Game>.Instance.Logic.Train.Wagons[m_controller.Position.WagonIndex];

			// The climb is blocked by the NoClimb attribute, or by standing inside a wagon that
			// has no roof; the position stays as it is.
			if(m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.NoClimb)
				|| (m_controller.Position.Floor == EWagonHeightLayer.Inside && !w.HasRoof))
			{
				actionSequence.Append(m_controller.GetShowConfusedFXAction());

				// The character turns away and back: facing Left, it joins RotateRight to the
				// confused effect and then appends RotateLeft, and the reverse when facing Right.
				if(m_controller.Position.Rotation == ESide.Left)
				{
					actionSequence.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
					actionSequence.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
				}
				else
				{
					actionSequence.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
					actionSequence.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
				}

				actionSequence.Append(m_controller.GetChangeDepthAction(EWagonDepthLayer.Back));

				// This branch executes the sequence here and returns before the if/else chain ends,
				// so the sequence gets Execute called once.
				actionSequence.Execute();
				return;
			}
			else if(m_controller.AttributeSystem.HasAttribute(ECharacterAttribute.Cover) 
				&& (Data.TargetPosition.Floor == EWagonHeightLayer.Under))
			{
				actionSequence.Append(targetController.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
				actionSequence.Append(targetController.GetTranslationCharacterAction(new UnityEngine.Vector3(MonoSingleton<Game>.Instance.Logic.Train.Wagons[targetController.Position.WagonIndex].WagonClimbLeft.position.x, m_controller.transform.position.y, m_controller.transform.position.z), MonoSingleton<AnimationTimeBank>.Instance.MoveToEdgeOfWagonTime));
				actionSequence.Join(targetController.GetAnimationAction(EAnimation.Move, false));
				actionSequence.Append(targetController.GetAnimationAction(EAnimation.ClimbStart, false));
				actionSequence.Join(targetController.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
				actionSequence.Append(targetController.GetAnimationAction(EAnimation.CoverClimbDown, false, () =>
				{
					targetController.RemoveCharacterFromAllWagons();
					targetController.Position.Floor = EWagonHeightLayer.Under;
				}));
				actionSequence.Join(new PlaySoundCharacterAction("SFX_Story_Ghost_Cover"));
				// The x is the midpoint of the wagon's two extremes; for example, extremes at 2
				// and 8 give 5. The y and z come from m_controller's transform.
				actionSequence.Append(targetController.GetTranslationCharacterAction(new UnityEngine.Vector3(
						(MonoSingleton<Game>.Instance.Logic.Train.Wagons[targetController.Position.WagonIndex].PositionLeftExtreme.position.x + MonoSingleton<Game>.Instance.Logic.Train.Wagons[targetController.Position.WagonIndex].PositionRightExtreme.position.x)/2.0f,
						m_controller.transform.position.y,
						m_controller.transform.position.z)));
				actionSequence.Append(targetController.GetAnimationAction(EAnimation.CoverFadeIn, false));

			}
			else if (m_controller.Position.Floor == EWagonHeightLayer.Under)
			{
				actionSequence.Append(targetController.GetAnimationAction(EAnimation.CoverFadeOut, false));
				actionSequence.Append(targetController.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
				actionSequence.Append(targetController.GetTranslationCharacterAction(new UnityEngine.Vector3(MonoSingleton<Game>.Instance.Logic.Train.Wagons[targetController.Position.WagonIndex].WagonClimbLeft.position.x, m_controller.transform.position.y, m_controller.transform.position.z)));
				actionSequence.Append(targetController.GetAnimationAction(EAnimation.CoverClimbUp, false, () => {
					targetController.Position.Floor = EWagonHeightLayer.Inside;
				}));
				actionSequence.Append(targetController.GetAnimationAction(EAnimation.ClimbEnd, false));
				List<int> cleanedWagonIndexes = new List<int>();
				actionSequence.Append(DesperadoController.GetOfficerSeq(targetController, targetController.Position.WagonIndex, EWagonHeightLayer.Inside, ref cleanedWagonIndexes));
			}
			else
			{
				// An ordinary climb turns left, plays the climb action and returns the character
				// to the Back depth layer.
				actionSequence.Append(targetController.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));

				actionSequence.Append(targetController.GetClimbCharacterAction());
				actionSequence.Append(targetController.GetChangeDepthAction(EWagonDepthLayer.Back));
			}
			// This runs for the three branches that did not return early.
			actionSequence.Execute();
		}

		public override string GetActionLogInfo()
		{
			return Data.Owner.ToString() + " execute action " + Data.ActionType.ToString();
		}
	}
}
