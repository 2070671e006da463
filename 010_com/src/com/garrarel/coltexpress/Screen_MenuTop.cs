using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The bar at the top of the menus, with the chat button and its notification.
	/// </summary>
	public class Screen_MenuTop : UIScreen
	{
		public GameObject m_ChatNotification;

		public void ActivateChatNotification(bool aActive)
		{
			m_ChatNotification.SetActive(aActive);
		}
	}
}
