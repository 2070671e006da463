using System;
using com.zenmerix;
using com.zenmerix.@async;
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// A friend's row in the invite list; a click toggles the friend in or out of the invitation
	/// and raises OnElementClicked with the friend's id.
	/// </summary>
	public class InviteFavoriteElement : MonoBehaviour, ICDReportListener
	{
		public event Action<int, bool> OnElementClicked;

		public InviteFavoriteElementData m_Data = new InviteFavoriteElementData();
		public TextMeshProUGUI m_PlayerName;
		public RawImage m_Avatar;

		private bool m_IsInvited;

		public void SetElement(IPlayer aPlayer, int aIndex)
		{
			m_Data.m_Id = aPlayer.w_w_w_id;
			m_PlayerName.text = aPlayer.name;
		}

		/// <summary>
		/// Shows the friend's avatar, once loaded.
		/// </summary>
		public void SetIcon(LobbyProfileData aProfile)
		{
			m_Avatar.texture = aProfile.ProfileIcon;
			m_Avatar.enabled = aProfile.ProfileIcon != null;
		}

		/// <summary>
		/// The invite screen follows the reports and hands each row its avatar through SetIcon.
		/// </summary>
		public void OnReport(CDDispatch aDispatch)
		{
		}

		public void OnClick()
		{
			m_IsInvited = !m_IsInvited;
			if (OnElementClicked != null)
			{
				OnElementClicked(m_Data.m_Id, m_IsInvited);
			}
		}
	}
}
