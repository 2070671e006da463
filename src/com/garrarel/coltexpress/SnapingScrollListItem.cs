using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Base of a snapping list row: told when it becomes the selected row, loses it, or goes back
	/// to the pool.
	/// </summary>
	public class SnapingScrollListItem : MonoBehaviour
	{
		public virtual void OnSelected()
		{
		}

		public virtual void OnDeselected()
		{
		}

		public virtual void ReturnToPool()
		{
		}
	}
}
