/*
 * Holds scene references for a chat profile icon: the button, shadow and icon images, one object
 * each for online, busy and offline status, and the karma objects.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ChatMessageProfileIcon : MonoBehaviour
	{
		public ImageIgloo                 m_RoundButton;
		public ImageIgloo                 m_RoundShadow;
		public ImageIgloo                 m_Ico;
		
		public GameObject                 m_OnlineStatus;
		public GameObject                 m_BusyStatus;
		public GameObject                 m_OfflineStatus;
		public List<GameObject>           m_Karma;
	}
}
