using UnityEngine;
using UnityEngine.EventSystems;

namespace BelmeZa
{
	/// <summary>
	/// Momentum variant whose deceleration target snaps to the nearest item instead of only
	/// clamping to bounds.
	/// </summary>
	public class CenterOnChildDragBehaviour : MomentumDragBehaviour
	{
		#region Protected methods

		/// <summary>
		/// Does not call the base OnEndDrag, so momentum is kept, and DragEnd is dispatched
		/// directly.
		/// </summary>
		protected override void OnEndDrag(PointerEventData aEventData)
		{
			// Kick off the momentum animation.
			Vector2	decels						= new Vector2(m_Deceleration, m_Deceleration);

			// Create a DampVector2 object that will be updated LateUpdate to move the list to its target position smoothly.
			m_PositionDamping 					= DampVector2.Start(m_Momentum, decels, Time.time, 
				m_ItemContainer.LocalPosition, ClampOnChild );

			// A null damping means nothing is left to animate, so movement ends right away.
			if (m_PositionDamping == null)
			{
				SetIsMoving_Internal(false);
			}
			
			IsDragging 		= false;

			DispatchDragEnd(aEventData);
		}

		/// <summary>
		/// Clamp function passed to the damping; it replaces the target per axis with the nearest
		/// item position.
		/// </summary>
		private Vector2 ClampOnChild(Vector2 aCurrentTarget)
		{
			Vector2 itemPositionCloserTo = m_PositioningBehaviour.ItemPositionCloserTo(aCurrentTarget);
			Vector2 minValue = m_ClampBehaviour.LowClampBounds;
			Vector2 maxValue = m_ClampBehaviour.HighClampBounds;

			// Item positions are negated to turn them into the container offset that shows that
			// item.
			itemPositionCloserTo = itemPositionCloserTo * -1f;

			// Loops on the x and y axis
			for(var i = 0; i < 2; i++)
			{
				// Check if we are currently in the bounds to ensure we don't want to position the parent off bounds
				var isInsideBounds = aCurrentTarget[i] >= minValue[i] && itemPositionCloserTo[i] >= minValue[i] &&
									 aCurrentTarget[i] <= maxValue[i] && itemPositionCloserTo[i] <= maxValue[i];
				
				// An axis snaps only when both the current target and the snapped position lie
				// within the clamp bounds.
				if(isInsideBounds)
				{
					aCurrentTarget[i] = itemPositionCloserTo[i];
				}
			}

			return (Vector2)m_ClampBehaviour.Clamp(aCurrentTarget);
		}

		#endregion
	}
}
