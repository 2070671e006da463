/*
 * Drives one character on the train: it keeps its ECharacter and CharacterPosition, finds its
 * attribute and animation systems, and places it in wagon slots. Each position change first clears
 * the character from every wagon, then adds it to the target wagon only when the floor is Inside
 * or Roof; any other floor only updates Position. The other methods build
 * TransformationCharacterAction objects for animations, rotations, depth changes, translations,
 * wagon moves and effects, each with an optional callback. The position methods reach the train
 * through the Game singleton, so its Logic must exist before they run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
using com.garrarel.coltexpress.templates.Animation;
using com.garrarel.coltexpress.templates.Character;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Base of every character on the train: its place on the train, its attribute and animation
	/// systems, and the factories of the character actions that move and animate it.
	/// </summary>
	public class BaseController : MonoBehaviour
	{
		public GameObject CharacterVisual;

		public GameObject ExclamationPoint;

		public GameObject InterrogationPoint;

		public GameObject ObjectiveMarkerContainer;

		/// <summary>
		/// Left empty in the inspector, this is filled from the same object by FindSystems.
		/// </summary>
		public AttributeSystem AttributeSystem;

		/// <summary>
		/// Searched in the children as well, so the animation system can sit on the visual child.
		/// </summary>
		public AnimationSystem AnimationSystem;

		/// <summary>
		/// Id of the TAnimationBundle template that gives the character its animations.
		/// </summary>
		[SerializeField]
		private string m_AnimationBundle;

		/// <summary>
		/// Set from the template in Initialize.
		/// </summary>
		public ECharacter Character { get; protected set; }

		/// <summary>
		/// Null while the character is off the train.
		/// </summary>
		public CharacterPosition Position { get; set; }

		protected virtual void Awake()
		{
			this.FindSystems();
		}

		public virtual void Initialize(TCharacter aCharacterTemplate)
		{
			// Run again because Initialize can reach an object whose Awake has not run yet, such
			// as an inactive one.
			this.FindSystems();
			this.Character = (ECharacter)aCharacterTemplate.character;
			// An empty default attribute list replaces a null one, so later reads never get null.
			if (this.AttributeSystem != null && this.AttributeSystem.DefaultAttribute == null)
			{
				this.AttributeSystem.DefaultAttribute = new List<ECharacterAttribute>();
			}
			if (this.AnimationSystem != null)
			{
				// An empty bundle id gives a null bundle, and AnimationSystem.Initialize still
				// receives it.
				TAnimationBundle lBundle = string.IsNullOrEmpty(this.m_AnimationBundle) ? null : MonoSingleton<TemplateManager>.Instance.GetTemplate<TAnimationBundle>(this.m_AnimationBundle);
				this.AnimationSystem.Initialize(lBundle, this);
			}
		}

		private void FindSystems()
		{
			if (this.AttributeSystem == null)
			{
				this.AttributeSystem = this.GetComponent<AttributeSystem>();
			}
			if (this.AnimationSystem == null)
			{
				this.AnimationSystem = this.GetComponentInChildren<AnimationSystem>();
			}
		}

		#region Position
		/// <summary>
		/// Takes the character out of every wagon slot, since Position may already have been
		/// edited, and walks it to its slot in the new position; aCallback runs once it is there.
		/// The facing side is kept.
		/// </summary>
		public void ChangeCharacterPosition(CharacterPosition aNewPosition, float aTime, Action aCallback)
		{
			// The character is cleared from every wagon, not just the one in Position, because
			// Position may already have been changed.
			this.RemoveCharacterFromAllWagons();
			if (this.Position != null)
			{
				// The old facing overwrites the Rotation of aNewPosition, so a rotation set by the
				// caller is lost whenever the character already had a position.
				aNewPosition.Rotation = this.Position.Rotation;
			}
			this.Position = aNewPosition;
			if (IsSlotFloor(aNewPosition.Floor))
			{
				MonoSingleton<Game>.Instance.Logic.Train.Wagons[aNewPosition.WagonIndex].AddDesperadoToWagon(this.gameObject, aNewPosition.Floor, aNewPosition.Depth, aTime, false, aCallback);
			}
			else if (aCallback != null)
			{
				aCallback();
			}
		}

		/// <summary>
		/// Puts the character straight into its slot in aPosition, with no movement.
		/// </summary>
		public void TeleportDesperadoToPosition(CharacterPosition aPosition)
		{
			this.RemoveCharacterFromAllWagons();
			if (this.Position != null)
			{
				aPosition.Rotation = this.Position.Rotation;
			}
			this.Position = aPosition;
			if (IsSlotFloor(aPosition.Floor))
			{
				// Zero time, true for the teleport flag and no callback, while
				// ChangeCharacterPosition passes aTime and false.
				MonoSingleton<Game>.Instance.Logic.Train.Wagons[aPosition.WagonIndex].AddDesperadoToWagon(this.gameObject, aPosition.Floor, aPosition.Depth, 0f, true, null);
			}
		}

		public void RemoveCharacterFromAllWagons()
		{
			List<Wagon> lWagons = MonoSingleton<Game>.Instance.Logic.Train.Wagons;
			for (int i = 0; i < lWagons.Count; i++)
			{
				lWagons[i].CompletelyRemoveDesperadoFromWagon(this.gameObject);
			}
		}

		private static bool IsSlotFloor(EWagonHeightLayer aFloor)
		{
			// Only these two floors have wagon slots; every other floor value keeps the character
			// out of the wagons.
			return aFloor == EWagonHeightLayer.Inside || aFloor == EWagonHeightLayer.Roof;
		}
		#endregion

		#region Character actions
		public TransformationCharacterAction GetAnimationAction(EAnimation aAnimation, bool aTriggerCallbackOnStart = false, Action aCallback = null, float aTime = 1f)
		{
			// With aTriggerCallbackOnStart, the callback is meant to run when the animation starts
			// rather than when it ends.
			TransformationCharacterAction.TransformationInfo lInfo = new TransformationCharacterAction.TransformationInfo(ECharacterTransformationType.Animation, aAnimation, aTriggerCallbackOnStart);
			lInfo.TransformationTime = aTime;
			return new TransformationCharacterAction(this, lInfo, aCallback);
		}

		public TransformationCharacterAction GetRotationCharacterAction(ECharacterTransformationType aRotation, Action aCallback = null)
		{
			return new TransformationCharacterAction(this, new TransformationCharacterAction.TransformationInfo(aRotation), aCallback);
		}

		public TransformationCharacterAction GetChangeDepthAction(EWagonDepthLayer aDepth, Action aCallback = null, string aDebugName = "")
		{
			TransformationCharacterAction.TransformationInfo lInfo = new TransformationCharacterAction.TransformationInfo(ECharacterTransformationType.ChangeDepth);
			lInfo.TargetDepth = aDepth;
			lInfo.ActionDebugName = aDebugName;
			TransformationCharacterAction lAction = new TransformationCharacterAction(this, lInfo, aCallback);
			// The debug name is set on both the info and the action.
			lAction.DebugName = aDebugName;
			return lAction;
		}

		public TransformationCharacterAction GetTranslationCharacterAction(Vector3 aTargetPosition, float aTime = 1f, Action aCallback = null)
		{
			return new TransformationCharacterAction(this, new TransformationCharacterAction.TransformationInfo(ECharacterTransformationType.Translation, aTargetPosition, aTime), aCallback);
		}

		/// <summary>
		/// Walks the character wagon by wagon to aTargetWagonIndex, on its current floor.
		/// </summary>
		public TransformationCharacterAction GetMovementCharacterAction(int aTargetWagonIndex, Action aCallback = null)
		{
			// Moving from wagon 3 to wagon 1 gives MoveLeft; the same index or a null Position
			// gives MoveRight.
			ECharacterTransformationType lDirection = (this.Position != null && this.Position.WagonIndex > aTargetWagonIndex) ? ECharacterTransformationType.MoveLeft : ECharacterTransformationType.MoveRight;
			return new TransformationCharacterAction(this, new TransformationCharacterAction.TransformationInfo(lDirection, aTargetWagonIndex), aCallback);
		}

		public TransformationCharacterAction GetClimbCharacterAction(Action aCallback = null)
		{
			return new TransformationCharacterAction(this, new TransformationCharacterAction.TransformationInfo(ECharacterTransformationType.Climb), aCallback);
		}

		public TransformationCharacterAction GetHitClimbAction(Action aCallback = null)
		{
			return new TransformationCharacterAction(this, new TransformationCharacterAction.TransformationInfo(ECharacterTransformationType.HitClimb), aCallback);
		}

		public TransformationCharacterAction GetComeBackOnHorseAction(Action aCallback = null)
		{
			return new TransformationCharacterAction(this, new TransformationCharacterAction.TransformationInfo(ECharacterTransformationType.ComeBackOnHorse), aCallback);
		}

		public TransformationCharacterAction GetShowConfusedFXAction(Action aCallback = null)
		{
			return new TransformationCharacterAction(this, new TransformationCharacterAction.TransformationInfo(ECharacterTransformationType.CharacterConfused), aCallback);
		}

		public TransformationCharacterAction GetAlertAction(Action aCallback = null)
		{
			return new TransformationCharacterAction(this, new TransformationCharacterAction.TransformationInfo(ECharacterTransformationType.CharacterAlert), aCallback);
		}
		#endregion
	}
}
