/*
 * Serializable group of widget references for one chat message row: the profile icon, the date,
 * time, sender and message labels, the background image and the picture container.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace com.garrarel.coltexpress
{
	[System.Serializable]
    public class ChatMessageScrollListElementData
	{
		// Widgets
		public ChatMessageProfileIcon     m_Profile;
		public TextMeshProUGUI            m_MessageDate;
		public TextMeshProUGUI            m_MessageTime;
		public TextMeshProUGUI            m_PlayerName;
		public TextMeshProUGUI            m_Message;
		public ImageIgloo                 m_Background;
		public GameObject                 m_ProfilePictureContainer;
    }
}
