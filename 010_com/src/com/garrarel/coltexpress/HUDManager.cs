using System;
using System.Collections;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The in-game HUD screen: each player's cards and deck, the round card, the played pile and
	/// the portraits.
	/// </summary>
	public class HUDManager : AbstractHUDScreen
	{
		public RoundScreen RoundScreen;
		public Pile Pile;
		public ExtraElementScreen ExtraElementScreen;
		public HUDCharacterPortraits Portraits;
		public ButtonIgloo m_DrawCardsButton;

		private Dictionary<Player, HudPlayer> m_Players = new Dictionary<Player, HudPlayer>();

		public Dictionary<Player, HudPlayer> Players
		{
			get { return m_Players; }
		}

		public IEnumerator Initialize()
		{
			throw new NotImplementedException();
		}

		public void Finalize()
		{
			throw new NotImplementedException();
		}

		public void Refresh()
		{
			throw new NotImplementedException();
		}

		public void AddPlayer(Player aPlayer)
		{
			throw new NotImplementedException();
		}

		public void SwapPlayer(Player aPlayer)
		{
			throw new NotImplementedException();
		}

		public void ShowHUD()
		{
			throw new NotImplementedException();
		}

		public void ShowHumanPlayerCard()
		{
			throw new NotImplementedException();
		}

		public void ShowPlayerCards(Action aCallback)
		{
			throw new NotImplementedException();
		}

		public void HidePlayerCards(Action aCallback = null)
		{
			throw new NotImplementedException();
		}

		public void ShowDraw3Cards(int aNumberOfCards, Action aCallback)
		{
			throw new NotImplementedException();
		}

		public void EnableDrawCardsButton()
		{
			throw new NotImplementedException();
		}

		public void DisableDrawCardsButton()
		{
			throw new NotImplementedException();
		}

		public void ShowCardUnderglow()
		{
			throw new NotImplementedException();
		}

		public void HideCardUnderglow()
		{
			throw new NotImplementedException();
		}

		public void DisableAllHudInteractibleElements()
		{
			throw new NotImplementedException();
		}

		public bool HasTouchedCardObject()
		{
			throw new NotImplementedException();
		}

		public void StartTimer(Player aPlayer)
		{
			throw new NotImplementedException();
		}

		public void ShowMessageYourTurn(bool aAgain)
		{
			throw new NotImplementedException();
		}

		public void ShowMessageGoodGame(Action aCallback)
		{
			throw new NotImplementedException();
		}

		public void ShowRoundMessage(string aMessage)
		{
			throw new NotImplementedException();
		}

		public void ShowWound()
		{
			throw new NotImplementedException();
		}

		public void ShowPauseMenu(bool aShow)
		{
			throw new NotImplementedException();
		}

		protected override void HideHudScreen()
		{
			throw new NotImplementedException();
		}

		protected override void ShowHudScreen()
		{
			throw new NotImplementedException();
		}
	}
}
