using UnityEngine;
using UnityEngine.EventSystems;
using BelmeZa.Extension.Dotnet;

namespace BelmeZa
{
	/// <summary>
	/// Drag behaviour that keeps the last drag speed as momentum and, after release, decelerates
	/// the list in LateUpdate while clamping it into bounds.
	/// </summary>
	public class MomentumDragBehaviour : AbstractDragBehaviour
	{
		#region Constants

		// The maximum number of pixels you can go out of the bounds while dragging.
		protected const int MAX_OUT_OF_BOUNDS_TOLERANCE	= 100;

		// Below that value, momentum is set to 0
		protected const float MAGNITUDE_EPSILON = 0.01f;

		#endregion

		#region Fields

		[Tooltip("The momentum velocity the list accumulates while dragging it.")]
		public float m_MomentumVelocity = 10.0f;
		[Tooltip("The deceleration when the drag ends")]
		public float m_Deceleration = 500.0f;
		protected IClampBehaviour m_ClampBehaviour;
		protected Vector2 m_Momentum;
		protected DampVector2 m_PositionDamping;
		private Vector3 m_Translate;
		private bool m_Enabled;

		#endregion

		#region Properties

		/// <summary>
		/// Setting Enabled either way drops momentum and any pending animation and reports the list
		/// as not moving.
		/// </summary>
		public override bool Enabled 
		{ 
			get 
			{ 
				return m_Enabled; 
			} 
			set 
			{
				m_Enabled = value;
				Reset(); 
			}
		}

		#endregion

		#region Behaviour Lifecycle

		public override void Init(IVirtualScrollListConfig aConfig)
		{
			base.Init (aConfig);

			m_ClampBehaviour	= m_Config.GetBehaviour<IClampBehaviour>();

			// Any StopMoving request on the container cancels the momentum animation.
			m_ItemContainer.StopMovingRequested += Reset;
		}

		protected void OnDestroy()
		{
			m_ClampBehaviour = null;

			base.OnDestroy();
		}

		#endregion

		#region AbstractDragBehaviour overrides

		protected override void OnDrag(PointerEventData aEventData)
		{
			if (!Enabled)
			{
				return;
			}

			// Only the first drag event of a gesture stops previous movement; later ones keep
			// dragging.
			if ( !IsDragging )
			{
				m_ItemContainer.StopMoving();
			}
			IsDragging = true;

			SetIsMoving_Internal(true);

			// Calculate the target position - ie, where we will be if the drag ended now. Then clamp that.
			Vector2	 delta 			= Vector2.Scale(aEventData.delta, m_Config.ScrollMultiplier);
			delta 					= Vector2.Scale(delta, m_Scroller.ScrollSpeedScaler);

			m_ScrollBehaviour.ScrollTo( true,  m_ItemContainer.LocalPosition + (Vector3)delta);

			// Calculate the momentum.
			Vector2	 cachedDeltaTime 	= Vector2.Scale(aEventData.delta, m_Scroller.ScrollSpeedScaler);

			// Momentum comes from the latest drag delta only, without the ScrollMultiplier, e.g. a
			// 3 px delta at scaler 1 and velocity 10 gives 30.
			m_Momentum 				= cachedDeltaTime * m_MomentumVelocity;

			base.OnDrag (aEventData);
		}

		protected override void OnEndDrag(PointerEventData aEventData)
		{
			IsDragging = false;

			// Kick off the momentum animation.
			Vector2		 decels						= new Vector2(m_Deceleration, m_Deceleration);

			// Create a DampVector2 object that will be updated LateUpdate to move the list to its target position smoothly.
			m_PositionDamping 					= DampVector2.Start(m_Momentum, decels, Time.time, m_ItemContainer.LocalPosition, 
				(a)=>(Vector2)m_ClampBehaviour.Clamp(a) );

			// A null damping means nothing is left to animate, so movement ends right away.
			if (m_PositionDamping == null)
			{
				SetIsMoving_Internal(false);
			}

			// Cleared so a later release without a new drag starts no leftover momentum.
			m_Momentum 		= Vector2.zero;

			base.OnEndDrag(aEventData);
		}

		#endregion

		#region MonoBehaviour Method

		public void LateUpdate()
		{
			// This is where the list is animated smoothly back into bounds, and also where the momentum is dampened.
			if(m_PositionDamping.IsNullExt())
			{
				return;
			}

			Vector2 value;

			// Update reports completion; the final value is still applied below so the list lands
			// on the target.
			if (m_PositionDamping.Update (Time.time, out value))
			{
				m_PositionDamping	= null;

				SetIsMoving_Internal(false);
			}

			m_Translate.x = value.x;
			m_Translate.y = value.y;
			m_Translate.z = m_ItemContainer.LocalPosition.z;

			m_ScrollBehaviour.ScrollTo(m_Translate);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Called from Enabled, from StopMovingRequested and so from every OnPointerDown.
		/// </summary>
		protected void Reset()
		{
			m_Momentum 				= Vector2.zero;
			m_PositionDamping 		= null;

			SetIsMoving_Internal(false);
		}

		#endregion
	}
}
