/*
 * Moves the item container directly by each drag delta, with no momentum. It marks the list as
 * moving while a drag is active and clears that state when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BelmeZa.Extension.Dotnet;

namespace BelmeZa
{
	public class DefaultDragBehaviour : AbstractDragBehaviour
	{
		#region AbstractDragBehaviour overrides

		protected override void OnDrag(PointerEventData aEventData)
		{
			if (!Enabled)
			{
				return;
			}

			// Only the first drag event of a gesture stops movement that was already under way.
			if ( !IsDragging )
			{
				m_ItemContainer.StopMoving();
			}
			IsDragging = true;

			SetIsMoving_Internal(true);

			// Calculate the target position - ie, where we will be if the drag ended now. Then clamp that.
			Vector2	 delta 			= Vector2.Scale(aEventData.delta, m_Config.ScrollMultiplier);
			// The scaling is per component. A delta of (10,4) with a multiplier of (1,0) and a
			// scaler of (2,2) gives (20,0).
			delta 					= Vector2.Scale(delta, m_Scroller.ScrollSpeedScaler);

			m_ScrollBehaviour.ScrollTo( true,  m_ItemContainer.LocalPosition + (Vector3)delta);

			base.OnDrag (aEventData);
		}

		protected override void OnEndDrag(PointerEventData aEventData)
		{
			IsDragging 	= false;

			SetIsMoving_Internal(false);

			base.OnEndDrag(aEventData);
		}

		#endregion
	}
}
