/*
 * Moves a camera focus object along a train's wagons in response to touch drags, flings and double
 * taps, by switching between a few movement modes. Initialize builds the list of wagon focus
 * points, places the object over a middle wagon and subscribes to input; before that, Update and
 * ControlledLateUpdate return at once. Input handlers set a target position and a mode, Update
 * decays the fling velocity, and ControlledLateUpdate, which is not a Unity message and runs only
 * when another object calls it, applies the mode and writes transform.position. When a motion
 * ends, SetCameraToClosestWagon picks a wagon and SetCameraFocus sets the target that Follow mode
 * eases toward.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using allalor.coltexpress.input;

namespace com.garrarel.coltexpress
{
	public class CameraFocusTarget : MonoBehaviour
	{
		/// <summary>
		/// Drag pins the position to the finger, Velocity coasts from a fling, VelocityEnd coasts
		/// on to a chosen wagon, Follow eases to the target, and Entrance plays
		/// EntranceAnimationCurve.
		/// </summary>
		private enum ECameraMovementType : int
		{
			Drag = 0,
			Velocity,
			VelocityEnd,
			Follow,
			Entrance,
		}

		/// <summary>
		/// Index into CameraPositions, not a world position, unlike the private
		/// m_CurrentCameraPosition.
		/// </summary>
		public int CurrentCameraPosition { get; private set; }

		/// <summary>
		/// Rebuilt by Initialize from each wagon's FocusPoint in train order; the clamps in
		/// ControlledLateUpdate treat index 0 as the largest x and the last index as the smallest
		/// x.
		/// </summary>
		[HideInInspector]
		public List<Transform> CameraPositions;
		public float MiddlePoint;

		public EWagonHeightLayer CurrentTargetHeight { get; private set; }
		private CameraMovement mCameraMovement;

		/// <summary>
		/// Filled in Start with only the Inside and Roof keys, so looking up any other layer throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<EWagonHeightLayer, float> mCameraHeights;

		public float CloseYDown = 1f;
		public float CloseYUp = 2.75f;
		public float TranslationSpeed = 0.3f;
		public float SwipeCameraHeightThresholdPercentage = 0.2f;
		public float SwipeCameraWidthThresholdPercentage = 0.2f;

		private bool m_TUTORIAL_BlockHorizontal;
		private bool m_TUTORIAL_BlockVertical;
		private bool m_BlockInput;

		private bool m_IsInitialize;

		/// <summary>
		/// Turns a screen-space drag delta into world units: a 100-pixel drag moves the target 0.5
		/// along x.
		/// </summary>
		private float DragOffsetScale = 0.005f;
		private float m_VelocityForce = 0.01f;
		private float m_MinimumVelocity = 10f;
		private float m_forcedMinimum = 10f;
		private float m_VelocityFriction = 10f;

		private float m_MovementSpeed = 5f;
		private float m_EntranceMovementSpeed = 0.5f;

		/// <summary>
		/// -1 means no touch is being tracked; OnInputDown sets it and OnInputUp clears it.
		/// </summary>
		private int TouchId = -1;
		private Vector3 m_TargetCameraPosition;
		private Vector3 m_CurrentCameraPosition;
		private float m_CurrentVelocity;

		private ECameraMovementType m_CurrentCameraMovementType = ECameraMovementType.Follow;

		public AnimationCurve EntranceAnimationCurve;
		private float m_EntranceStartTime;
		/// <summary>
		/// Entrance duration in seconds.
		/// </summary>
		private float m_EntranceAnimationTime = 4f;
		private Vector3 m_InitialEntranceAnimationPosition;

		void Start()
		{
			CurrentTargetHeight = EWagonHeightLayer.Inside;
			mCameraHeights = new Dictionary<EWagonHeightLayer, float>()
			{
				{ EWagonHeightLayer.Inside, CloseYDown},
				{ EWagonHeightLayer.Roof, CloseYUp}
			};
		}

		void Update()
		{
			if (!m_IsInitialize)
			{
				return;
			}
			// Lerp toward zero at rate deltaTime * 10; at 60 fps about a sixth of the velocity is
			// lost each frame, and at frame times of 0.1 s or more the Lerp factor clamps to 1 and
			// the velocity drops to zero at once.
			m_CurrentVelocity = Mathf.Lerp(m_CurrentVelocity, 0f, Time.deltaTime * m_VelocityFriction);

			// During VelocityEnd the speed is held at no less than m_forcedMinimum with its sign
			// kept, so the coast reaches the target instead of stalling: -3 becomes -10, and 0
			// becomes +10.
			if (m_CurrentCameraMovementType == ECameraMovementType.VelocityEnd)
			{
				if (Mathf.Abs(m_CurrentVelocity) < m_forcedMinimum)
				{
					if (m_CurrentVelocity < 0)
					{
						m_CurrentVelocity = -m_forcedMinimum;
					}
					else
					{
						m_CurrentVelocity = m_forcedMinimum;
					}
				}
			}
		}

		/// <summary>
		/// Uses Time.deltaTime and Time.time, so it is meant to be called once per frame.
		/// </summary>
		public void ControlledLateUpdate()
		{
			if (!m_IsInitialize)
			{
				return;
			}

			switch (m_CurrentCameraMovementType)
			{
				case ECameraMovementType.Drag:
					// The target comes from OnInputMove and is clamped to the span between the
					// first and last focus points.
					m_CurrentCameraPosition = m_TargetCameraPosition;
					if (m_CurrentCameraPosition.x > CameraPositions[0].position.x)
					{
						m_CurrentCameraPosition.x = CameraPositions[0].position.x;
					}
					else if (m_CurrentCameraPosition.x < CameraPositions[CameraPositions.Count - 1].position.x)
					{
						m_CurrentCameraPosition.x = CameraPositions[CameraPositions.Count - 1].position.x;
					}
					break;

				case ECameraMovementType.Velocity:
					// Positive velocity moves toward -x; with velocity 200 and force 0.01 the
					// position moves 2 units left this frame.
					m_CurrentCameraPosition += Vector3.left * m_CurrentVelocity * m_VelocityForce;
					// Hitting either end of the train snaps to that end, drops the velocity and
					// returns to Follow.
					if (m_CurrentCameraPosition.x > CameraPositions[0].position.x)
					{
						m_CurrentCameraPosition.x = CameraPositions[0].position.x;
						SetCameraToClosestWagon(m_CurrentVelocity);
						m_CurrentVelocity = 0f;
						m_CurrentCameraMovementType = ECameraMovementType.Follow;
					}
					else if (m_CurrentCameraPosition.x < CameraPositions[CameraPositions.Count - 1].position.x)
					{
						m_CurrentCameraPosition.x = CameraPositions[CameraPositions.Count - 1].position.x;
						SetCameraToClosestWagon(m_CurrentVelocity);
						m_CurrentVelocity = 0f;
						m_CurrentCameraMovementType = ECameraMovementType.Follow;
					}
					else if (Mathf.Abs(m_CurrentVelocity) < m_MinimumVelocity)
					{
						SetCameraToClosestWagon(m_CurrentVelocity);
						m_CurrentCameraMovementType = ECameraMovementType.VelocityEnd;
					}
					break;

				case ECameraMovementType.VelocityEnd:
					m_CurrentCameraPosition += Vector3.left * m_CurrentVelocity * m_VelocityForce;
					// Stops once the target is passed in the direction of travel; positive
					// velocity moves left, so passing means x below the target.
					if (m_CurrentVelocity > 0f)
					{
						if (m_CurrentCameraPosition.x < m_TargetCameraPosition.x)
						{
							m_CurrentCameraPosition.x = m_TargetCameraPosition.x;
							SetCameraToClosestWagon(m_CurrentVelocity);
							m_CurrentVelocity = 0f;
							m_CurrentCameraMovementType = ECameraMovementType.Follow;
						}
					}
					else
					{
						if (m_CurrentCameraPosition.x > m_TargetCameraPosition.x)
						{
							m_CurrentCameraPosition.x = m_TargetCameraPosition.x;
							SetCameraToClosestWagon(m_CurrentVelocity);
							m_CurrentVelocity = 0f;
							m_CurrentCameraMovementType = ECameraMovementType.Follow;
						}
					}
					break;

				case ECameraMovementType.Follow:
					// Exponential ease; at 60 fps a speed of 5 closes about 8% of the remaining
					// gap each frame.
					m_CurrentCameraPosition = Vector3.Lerp(m_CurrentCameraPosition, m_TargetCameraPosition, m_MovementSpeed * Time.deltaTime);
					break;

				case ECameraMovementType.Entrance:
					// Progress runs from 0 to 1 over m_EntranceAnimationTime; the curve maps it to
					// the blend between start and target, and reaching 1 hands over to Follow.
					float timeElapsed = Mathf.Clamp(Time.time - m_EntranceStartTime, 0, m_EntranceAnimationTime) / m_EntranceAnimationTime;
					m_CurrentCameraPosition = Vector3.Lerp(m_InitialEntranceAnimationPosition, m_TargetCameraPosition, EntranceAnimationCurve.Evaluate(timeElapsed));
					if (timeElapsed >= 1)
					{
						m_CurrentCameraMovementType = ECameraMovementType.Follow;
					}
					break;
			}

			// Written only here, so SetCameraToClosestWagon calls inside the switch measure from
			// the previous frame's transform.
			transform.position = m_CurrentCameraPosition;
		}

		void OnDestroy()
		{
			// Removing OnMove is harmless if it was never added, since removing an absent delegate
			// does nothing.
			if (InputManager.IsInstantiated)
			{
				InputManager.Instance.OnDown -= OnInputDown;
				InputManager.Instance.OnUp -= OnInputUp;
				InputManager.Instance.OnMove -= OnInputMove;
			}
		}

		/// <summary>
		/// Reads mCameraHeights, so it needs Start to have run. The start index is Count / 2,
		/// giving wagon 2 for both 4 and 5 wagons. OnMove is not subscribed here; OnInputDown adds
		/// it per touch.
		/// </summary>
		public void Initialize(CameraMovement aCameraScript)
		{
			mCameraMovement = aCameraScript;
			CameraPositions = new List<Transform>();

			List<Wagon> Wagons = MonoSingleton<Game>.Instance.Logic.Train.Wagons;

			for (int i = 0; i < Wagons.Count; ++i)
			{
				CameraPositions.Add(Wagons[i].FocusPoint);
			}
			ResetMiddlePoint();

			CurrentCameraPosition = CameraPositions.Count / 2;
			gameObject.transform.position = new Vector3(CameraPositions[CurrentCameraPosition].position.x, mCameraHeights[CurrentTargetHeight], CameraPositions[CurrentCameraPosition].position.z);

			InputManager.Instance.OnDown += OnInputDown;
			InputManager.Instance.OnUp += OnInputUp;
			m_IsInitialize = true;
		}

		public void ResetMiddlePoint()
		{
			// Halfway between the first wagon's TopRightExtreme and the last wagon's
			// TopLeftExtreme.
			MiddlePoint = (MonoSingleton<Game>.Instance.Logic.Train.Wagons[0].TopRightExtreme.position.x + MonoSingleton<Game>.Instance.Logic.Train.Wagons[MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count - 1].TopLeftExtreme.position.x) / 2;
		}

		public void FocusCameraOnWagon(int aWagonID)
		{
			CurrentCameraPosition = aWagonID;
			// The chained assignment sets transform, target and current position together, so
			// there is no easing; z is kept.
			gameObject.transform.position = m_TargetCameraPosition = m_CurrentCameraPosition = new Vector3(CameraPositions[CurrentCameraPosition].position.x, mCameraHeights[CurrentTargetHeight], gameObject.transform.position.z);
		}

		public void FocusCameraInFrontOfTrain()
		{
			CurrentCameraPosition = 0;
			m_CurrentCameraMovementType = ECameraMovementType.Entrance;
			// Reads focus points 1 and 2, so at least three wagons are needed. The start lies five
			// wagon spacings beyond wagon 0 in +x. Start and target begin equal, so Entrance shows
			// motion only after something such as SetCameraFocus moves m_TargetCameraPosition.
			float spaceBetweenWagons = Mathf.Abs(CameraPositions[2].position.x - CameraPositions[1].position.x);
			m_EntranceStartTime = Time.time;
			gameObject.transform.position = m_InitialEntranceAnimationPosition = m_TargetCameraPosition = m_CurrentCameraPosition = new Vector3(CameraPositions[0].position.x + spaceBetweenWagons * 5f, mCameraHeights[CurrentTargetHeight], gameObject.transform.position.z);
		}

		public void SetEntranceMovementType()
		{
			// Does not reset m_EntranceStartTime, so progress continues from the last
			// FocusCameraInFrontOfTrain call; if more than 4 s have passed, Entrance ends on the
			// first frame.
			m_CurrentCameraMovementType = ECameraMovementType.Entrance;
		}

		public void SetCameraFocus(float aWagonIndex)
		{
			// A fractional index aims at the midpoint between wagon floor(index) and the next one:
			// 2.5 or 2.3 both target halfway between wagons 2 and 3, which needs index + 1 to
			// exist.
			if (aWagonIndex % 1 != 0)
			{
				CurrentCameraPosition = (int)aWagonIndex;
				m_TargetCameraPosition = new Vector3((CameraPositions[CurrentCameraPosition].position.x + CameraPositions[CurrentCameraPosition + 1].position.x) / 2, mCameraHeights[CurrentTargetHeight], gameObject.transform.position.z);
			}
			else
			{
				CurrentCameraPosition = (int)aWagonIndex;

				m_TargetCameraPosition = new Vector3(CameraPositions[CurrentCameraPosition].position.x, mCameraHeights[CurrentTargetHeight], gameObject.transform.position.z);
			}
		}

		public void SetCurrentCameraHeight(EWagonHeightLayer aNewHeight)
		{
			CurrentTargetHeight = aNewHeight;
		}

		/// <summary>
		/// When true, OnWagonTapDetected refuses double taps; drag handling does not read it.
		/// </summary>
		public void SetTutorialCameraHorizontalTranslationActive(bool aBlockHorizontal)
		{
			m_TUTORIAL_BlockHorizontal = aBlockHorizontal;
		}

		/// <summary>
		/// Like the horizontal flag, this only disables double taps in OnWagonTapDetected.
		/// </summary>
		public void SetTutorialCameraVerticalTranslationActive(bool aBlockVertical)
		{
			m_TUTORIAL_BlockVertical = aBlockVertical;
		}

		public void BlockAllInputs()
		{
			m_BlockInput = true;
			// Returning to Follow stops a drag or fling at once, and the current target stays.
			m_CurrentCameraMovementType = ECameraMovementType.Follow;
		}

		public void UnblockAllInputs()
		{
			m_BlockInput = false;
		}

		/// <summary>
		/// Every depth change resets the height to Inside; Far centres on MiddlePoint and keeps y,
		/// while any other depth aims at the current wagon at CloseYDown.
		/// </summary>
		public void OnCameraDepthChange(int newDepthLayer)
		{
			CurrentTargetHeight = EWagonHeightLayer.Inside;
			if (newDepthLayer == mCameraMovement.CameraDepthIndexes[ECameraDepthLayer.Far])
			{
				m_TargetCameraPosition = new Vector3(MiddlePoint, gameObject.transform.position.y, gameObject.transform.position.z);
				return;
			}
			m_TargetCameraPosition = new Vector3(CameraPositions[CurrentCameraPosition].position.x, CloseYDown, gameObject.transform.position.z);
		}

		private void MoveCameraTargetXAxis(bool MoveLeft)
		{
			if (CameraPositions.Count == 0 || mCameraMovement.CurrentDepthLayer == mCameraMovement.CameraDepthIndexes[ECameraDepthLayer.Far])
				return;
			CurrentCameraPosition += MoveLeft ? 1 : -1;
			if (mCameraMovement.CurrentDepthLayer <= mCameraMovement.CameraDepthIndexes[ECameraDepthLayer.Mid])
			{
				if (CurrentCameraPosition < 0)
					CurrentCameraPosition = 0;
				if (CurrentCameraPosition >= CameraPositions.Count)
					CurrentCameraPosition = CameraPositions.Count - 1;
			}
		}

		private void MoveCameraTargetYAxis(bool aMoveUp)
		{
			if (mCameraMovement.CurrentDepthLayer != mCameraMovement.CameraDepthIndexes[ECameraDepthLayer.Close])
				return;

			if (aMoveUp)
			{
				CurrentTargetHeight = EWagonHeightLayer.Roof;
			}
			else
			{
				CurrentTargetHeight = EWagonHeightLayer.Inside;
			}
		}

		/// <summary>
		/// Returns early when a round exists and its phase is not Scheming. Distance is measured to
		/// each wagon's MiddlePosition, but the direction check uses CameraPositions.
		/// </summary>
		private void SetCameraToClosestWagon(float velocityDirection = 0)
		{
			if (MonoSingleton<Game>.Instance.Logic != null && MonoSingleton<Game>.Instance.Logic.CurrentRound != null && MonoSingleton<Game>.Instance.Logic.CurrentRound.CurrentPhase != ERoundPhase.Scheming)
			{
				return;
			}
			int i;
			float closest = 100000000000f;
			Train train = MonoSingleton<Game>.Instance.Logic.Train;
			int closestWagon = 0;
			for (i = 0; i < train.Wagons.Count; i++)
			{
				float distance = Vector3.Distance(transform.position, train.Wagons[i].MiddlePosition);
				if (distance < closest)
				{
					closest = distance;
					closestWagon = i;
				}
			}

			// Steps one wagon further when the nearest one is behind the motion: moving left
			// (velocity > 0) from x = 3 with the nearest focus at x = 4 selects the next index,
			// clamped to LastWagonIndex or 0. Zero velocity keeps the nearest wagon.
			if (velocityDirection != 0)
			{
				if (velocityDirection > 0)
				{
					if (CameraPositions[closestWagon].position.x > transform.position.x)
					{
						closestWagon++;
						int lastWagonIndex = MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex;
						if (closestWagon > lastWagonIndex)
						{
							closestWagon = lastWagonIndex;
						}
					}
				}
				else
				{
					if (CameraPositions[closestWagon].position.x < transform.position.x)
					{
						closestWagon--;
						if (closestWagon < 0)
						{
							closestWagon = 0;
						}
					}
				}
			}

			SetCameraFocus(closestWagon);
		}

		#region InputManager

		private void OnInputDown(TouchInfo touchInfo)
		{
			// Presses held over GUI are ignored.
			if (m_BlockInput || (touchInfo.m_IsOverGUI && touchInfo.m_IsHeldDown))
				return;
			// Claims only the first single touch that is not on a card, and only then listens to
			// OnMove, so one touch is tracked at a time.
			if (TouchId == -1 && Input.touchCount <= 1 && !MonoSingleton<Game>.Instance.Logic.HUDManager.HasTouchedCardObject())
			{
				TouchId = touchInfo.m_TouchID;
				InputManager.Instance.OnMove += OnInputMove;
			}
		}

		private void OnInputMove(TouchInfo touchInfo)
		{
			// Blocking or a second finger cancels the gesture and snaps to the nearest wagon;
			// TouchId stays set until OnInputUp for that touch.
			if (m_BlockInput || Input.touchCount > 1)
			{
				InputManager.Instance.OnMove -= OnInputMove;
				m_CurrentCameraMovementType = ECameraMovementType.Follow;
				SetCameraToClosestWagon();
				return;
			}
			// Dragging works only at Mid depth.
			if (mCameraMovement.CurrentDepthLayer != mCameraMovement.CameraDepthIndexes[ECameraDepthLayer.Mid])
			{
				InputManager.Instance.OnMove -= OnInputMove;
				m_CurrentCameraMovementType = ECameraMovementType.Follow;
				return;
			}
			if (Input.touchCount <= 1 && touchInfo.m_TouchID == TouchId)
			{
				// The first move after 0.01 s of touch enters Drag from the current transform;
				// after that, a 20 px delta adds 20 to the velocity and shifts the target 0.1
				// toward -x.
				if (m_CurrentCameraMovementType == ECameraMovementType.Drag)
				{
					m_CurrentVelocity += touchInfo.m_ScreenPosDelta.x;
					m_TargetCameraPosition = m_CurrentCameraPosition - new Vector3(touchInfo.m_ScreenPosDelta.x, 0, 0) * DragOffsetScale;
				}
				else
				{
					if (touchInfo.m_TimeTouch > 0.01f)
					{
						m_CurrentCameraPosition = m_TargetCameraPosition = transform.position;
						m_CurrentCameraMovementType = ECameraMovementType.Drag;
					}
				}
			}
		}

		private void OnInputUp(TouchInfo touchInfo)
		{
			// Releasing while blocked or on a card clears tracking without snapping.
			if (m_BlockInput || MonoSingleton<Game>.Instance.Logic.HUDManager.HasTouchedCardObject())
			{
				InputManager.Instance.OnMove -= OnInputMove;
				TouchId = -1;
				return;
			}

			// OnWagonTapDetected runs only for double taps, because && short-circuits; a handled
			// tap skips the release logic below.
			if (touchInfo.m_DoubleTap && OnWagonTapDetected(touchInfo))
			{
				InputManager.Instance.OnMove -= OnInputMove;
				TouchId = -1;
				return;
			}

			if (touchInfo.m_TouchID == TouchId)
			{
				InputManager.Instance.OnMove -= OnInputMove;
				TouchId = -1;
				// A fast release above m_MinimumVelocity becomes a fling; a slower one snaps to a
				// wagon in the direction of the remaining velocity.
				if (Mathf.Abs(m_CurrentVelocity) > m_MinimumVelocity)
				{
					m_CurrentCameraMovementType = ECameraMovementType.Velocity;
				}
				else
				{
					SetCameraToClosestWagon(m_CurrentVelocity);
					m_CurrentCameraMovementType = ECameraMovementType.Follow;
				}
			}
		}

		/// <summary>
		/// During Scheming, a double tap switches Mid to Far, centring on MiddlePoint, or Far to
		/// Mid, aiming at the wagon whose middle projects nearest the tap on screen. It returns
		/// true only when it handled the tap; Close depth returns false.
		/// </summary>
		private bool OnWagonTapDetected(TouchInfo touchInfo)
		{
			if (m_BlockInput || MonoSingleton<Game>.Instance.Logic.CurrentRound == null || m_TUTORIAL_BlockHorizontal || m_TUTORIAL_BlockVertical)
			{
				return false;
			}

			if (MonoSingleton<Game>.Instance.Logic.CurrentRound.CurrentPhase != ERoundPhase.Scheming)
			{
				return false;
			}

			if (touchInfo.m_DoubleTap && !touchInfo.m_IsOverGUI && !MonoSingleton<Game>.Instance.Logic.HUDManager.HasTouchedCardObject())
			{
				if (mCameraMovement.CurrentDepthLayer == mCameraMovement.CameraDepthIndexes[ECameraDepthLayer.Mid])
				{
					mCameraMovement.ForceChangeDepth(ECameraDepthLayer.Far);
					OnCameraDepthChange(mCameraMovement.CameraDepthIndexes[ECameraDepthLayer.Far]);
					return true;
				}
				if (mCameraMovement.CurrentDepthLayer == mCameraMovement.CameraDepthIndexes[ECameraDepthLayer.Far])
				{
					CurrentTargetHeight = EWagonHeightLayer.Inside;
					Vector3 touchPos = touchInfo.m_ScreenPosCur;
					int index = 0;
					float min = 100000000000f;
					Train train = MonoSingleton<Game>.Instance.Logic.Train;
					for (int i = 0; i < train.Wagons.Count; ++i)
					{
						Vector3 screenPos = mCameraMovement.Camera.WorldToScreenPoint(train.Wagons[i].MiddlePosition);
						float dist = Vector3.Distance(touchPos, screenPos);
						if (dist < min)
						{
							min = dist;
							index = i;
						}
					}
					mCameraMovement.ForceChangeDepth(ECameraDepthLayer.Mid);
					SetCameraFocus(index);
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
