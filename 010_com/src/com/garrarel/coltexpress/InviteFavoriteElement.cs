using System;
using com.zenmerix;
using com.zenmerix.@async;
using BelmeZa;
using TMPro;
using UnityEngine;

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

		private bool m_IsInvited;

		public void SetElement(IPlayer aPlayer, int aIndex)
		{
			m_Data.m_Id = aPlayer.w_w_w_id;
			m_PlayerName.text = aPlayer.name;
		}

		public void SetIcon(LobbyProfileData aProfile)
		{
			throw new NotImplementedException();
		}

		public void OnReport(CDDispatch aDispatch)
		{
			throw new NotImplementedException();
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
