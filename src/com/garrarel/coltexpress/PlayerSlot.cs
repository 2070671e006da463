/*
 * Holds at most one ResultPlayerRect as its child. SetPlayer releases any current rect, then
 * reparents the new one here at zero local offset and unit scale. RemovePlayer moves the rect
 * under the nearest parent Canvas and hands it back.
 */
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class PlayerSlot : MonoBehaviour
	{
		public ResultPlayerRect m_playerRect;

		public ResultPlayerRect Player
		{
			get
			{
				return m_playerRect;
			}
		}

		public bool HasPlayer
		{
			get
			{
				return m_playerRect != null;
			}
		}

		public void SetPlayer(ResultPlayerRect player)
		{
			if (m_playerRect != null)
			{
				RemovePlayer();
			}
			m_playerRect = player;
			player.transform.SetParent(base.transform);
			// SetParent keeps the world position, so the local offset and scale are reset here to
			// snap the rect onto the slot.
			player.transform.localPosition = Vector3.zero;
			player.transform.localScale = Vector3.one;
		}

		public ResultPlayerRect RemovePlayer()
		{
			if (m_playerRect == null)
			{
				return null;
			}
			Canvas componentInParent = GetComponentInParent<Canvas>();
			// Keeping world position leaves the released rect where it sat on screen.
			m_playerRect.transform.SetParent(componentInParent.transform, true);
			ResultPlayerRect playerRect = m_playerRect;
			m_playerRect = null;
			return playerRect;
		}
	}
}
