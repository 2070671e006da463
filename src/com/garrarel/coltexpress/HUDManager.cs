/*
 * Drives the in-game HUD over the course of a game. Initialize must run first: it removes
 * leftovers, passes the touch layers to the InputManager and subscribes to its press and release
 * events, and Finalize removes those subscriptions again. AddPlayer then builds each player's hand
 * and deck. SwapPlayer and ShowHumanPlayerCard choose whose hand and deck are visible, and Refresh
 * lays every player's card visuals out again from their data. Messages run on timed coroutines
 * that call their callback when the time ends, and the press events keep a flag saying whether a
 * card was pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using allalor.coltexpress.input;
using BelmeZa;
using TMPro;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The in-game HUD screen: each player's cards and deck, the round card, the played pile and
	/// the portraits, the draw-cards and pause buttons, the messages and the turn timer.
	/// One hand and one deck per player are made from the inactive templates; only the shown
	/// player's are active.
	/// </summary>
	public class HUDManager : AbstractHUDScreen
	{
		/// <summary>
		/// Seconds a turn, round or end-of-game message stays up before its callback runs.
		/// </summary>
		private const float MESSAGE_DURATION = 1.5f;
		/// <summary>
		/// Shorter delay for an opponent's draw message, in seconds.
		/// </summary>
		private const float DRAW_MESSAGE_DURATION = 1.0f;

		public RoundScreen RoundScreen;
		public Pile Pile;
		public ExtraElementScreen ExtraElementScreen;
		public HUDCharacterPortraits Portraits;
		public ButtonIgloo m_DrawCardsButton;

		public ButtonIgloo m_PauseButton;
		public GameObject m_HandsRoot;
		public HudCards m_HandTemplate;
		public HudDeck m_DeckTemplate;
		public GameObject m_CardUnderglow;
		public GameObject m_WoundEffect;
		public TextMeshProUGUI m_MessageText;
		/// <summary>
		/// The value -1 sets every bit, so by default all layers count as interactive; Initialize
		/// copies this to the InputManager.
		/// </summary>
		public LayerMask m_InteractiveObjectLayer = -1;
		/// <summary>
		/// Only bit 5 is set (1 &lt;&lt; 5 is 32), which is Unity's built-in UI layer.
		/// </summary>
		public LayerMask m_UILayer = 1 << 5;

		/// <summary>
		/// One HudPlayer per player, keyed by that Player; AddPlayer ignores a player who is
		/// already present.
		/// </summary>
		private Dictionary<Player, HudPlayer> m_Players = new Dictionary<Player, HudPlayer>();
		/// <summary>
		/// The player whose hand and deck are visible. It stays null until SwapPlayer runs, and
		/// while it is null every added player is shown.
		/// </summary>
		private Player m_ShownPlayer;
		/// <summary>
		/// True from a press whose top target is a card until the next release.
		/// </summary>
		private bool m_TouchingCard;

		public Dictionary<Player, HudPlayer> Players
		{
			get { return m_Players; }
		}

		/// <summary>
		/// A coroutine that finishes one frame after setup. Clear runs first, so any earlier hands
		/// are destroyed. The input handlers are added on every call, so each call must be paired
		/// with Finalize, which removes them.
		/// </summary>
		public IEnumerator Initialize()
		{
			Debug.Log("HUDManager::Initialize");
			Clear();
			InputManager.Instance.m_InteractiveObjectLayer = m_InteractiveObjectLayer;
			InputManager.Instance.m_UILayer = m_UILayer;
			InputManager.Instance.OnDown += OnInputDown;
			InputManager.Instance.OnUp += OnInputUp;
			// The templates themselves stay inactive; AddPlayer activates each copy it makes.
			m_HandTemplate.gameObject.SetActive(false);
			m_DeckTemplate.gameObject.SetActive(false);
			m_MessageText.gameObject.SetActive(false);
			HideCardUnderglow();
			// Drawing stays locked until EnableDrawCardsButton is called.
			DisableDrawCardsButton();
			m_PauseButton.interactable = true;
			yield return null;
		}

		public void Finalize()
		{
			Debug.Log("HUDManager::Finalize");
			if (InputManager.IsInstantiated)
			{
				InputManager.Instance.OnDown -= OnInputDown;
				InputManager.Instance.OnUp -= OnInputUp;
			}
			ActionButtonCreator.ClearAllButtons();
			Clear();
			Game.Instance.HideScreen(EScreen.GameHudScreen);
		}

		/// <summary>
		/// Destroys each player's hand and deck objects, then forgets the players, the shown player
		/// and the touch flag. A Unity object that is already destroyed compares equal to null, so
		/// the checks skip it.
		/// </summary>
		private void Clear()
		{
			foreach (HudPlayer hudPlayer in m_Players.Values)
			{
				if (hudPlayer.Cards != null)
				{
					Destroy(hudPlayer.Cards.gameObject);
				}
				if (hudPlayer.Deck != null)
				{
					Destroy(hudPlayer.Deck.gameObject);
				}
			}
			m_Players.Clear();
			m_ShownPlayer = null;
			m_TouchingCard = false;
		}

		/// <summary>
		/// Puts every player's card visuals back where that player's hand and deck data say they
		/// belong. Portrait loot is updated only once the portraits exist.
		/// </summary>
		public void Refresh()
		{
			foreach (HudPlayer hudPlayer in m_Players.Values)
			{
				hudPlayer.RefreshCardsParents();
			}
			if (Portraits.Portraits != null)
			{
				Portraits.UpdateAllHUDPortraitLoots();
			}
		}

		/// <summary>
		/// Clones the hand and deck templates under the hands root and initializes both; the deck
		/// receives the hand so that a tap on the deck can ask for a draw. A player added twice
		/// keeps the first pair.
		/// </summary>
		public void AddPlayer(Player aPlayer)
		{
			HudPlayer previous;
			if (m_Players.TryGetValue(aPlayer, out previous))
			{
				return;
			}

			string name = aPlayer.Data.Character.ToString();
			HudCards cards = Instantiate(m_HandTemplate.gameObject, m_HandsRoot.transform).GetComponent<HudCards>();
			cards.name = "Cards";
			HudDeck deck = Instantiate(m_DeckTemplate.gameObject, m_HandsRoot.transform).GetComponent<HudDeck>();
			deck.name = name + "Deck";

			HudPlayer hudPlayer = new HudPlayer { Cards = cards, Deck = deck, Player = aPlayer };
			m_Players.Add(aPlayer, hudPlayer);

			// Copies of inactive templates are themselves inactive, so both are switched on before
			// their Initialize runs; the Show call that follows may hide them again.
			cards.gameObject.SetActive(true);
			deck.gameObject.SetActive(true);
			cards.Initialize(aPlayer);
			deck.Initialize(aPlayer, cards);
			Show(hudPlayer, m_ShownPlayer == null || m_ShownPlayer == aPlayer);
		}

		/// <summary>
		/// Shows the given player's hand and deck and hides every other one.
		/// </summary>
		public void SwapPlayer(Player aPlayer)
		{
			m_ShownPlayer = aPlayer;
			foreach (KeyValuePair<Player, HudPlayer> pair in m_Players)
			{
				Show(pair.Value, pair.Key == aPlayer);
			}
		}

		private static void Show(HudPlayer aHudPlayer, bool aShow)
		{
			aHudPlayer.Cards.gameObject.SetActive(aShow);
			aHudPlayer.Deck.gameObject.SetActive(aShow);
		}

		public void ShowHUD()
		{
			gameObject.SetActive(true);
			m_HandsRoot.SetActive(true);
			ExtraElementScreen.gameObject.SetActive(true);
			Portraits.gameObject.SetActive(true);
		}

		/// <summary>
		/// Shows the human's hand and lays its cards out; if there is no human, nothing changes.
		/// </summary>
		public void ShowHumanPlayerCard()
		{
			Player human = GetHumanPlayer();
			if (human != null)
			{
				SwapPlayer(human);
				m_Players[human].RefreshCardsParents();
			}
		}

		/// <summary>
		/// Prefers the human playing the character chosen in setup. Otherwise it returns the first
		/// human in the dictionary's enumeration order, or null if there is none.
		/// </summary>
		private Player GetHumanPlayer()
		{
			Player firstHuman = null;
			foreach (Player player in m_Players.Keys)
			{
				if (player.IntelligenceLevel != EPlayerIntelligenceLevel.Human)
				{
					continue;
				}
				if (player.Data.Character == Game.Instance.Setup.SelectedCharacter)
				{
					return player;
				}
				if (firstHuman == null)
				{
					firstHuman = player;
				}
			}
			return firstHuman;
		}

		/// <summary>
		/// The callback runs at once; there is no animation to wait for.
		/// </summary>
		public void ShowPlayerCards(Action aCallback)
		{
			m_HandsRoot.SetActive(true);
			if (aCallback != null)
			{
				aCallback();
			}
		}

		public void HidePlayerCards(Action aCallback = null)
		{
			m_HandsRoot.SetActive(false);
			if (aCallback != null)
			{
				aCallback();
			}
		}

		/// <summary>
		/// An opponent's draw: a short message, then the callback.
		/// </summary>
		public void ShowDraw3Cards(int aNumberOfCards, Action aCallback)
		{
			// Without a current player the name is empty; the name and the card count are passed
			// as the format's first and second arguments.
			PlayerEntity current = Game.Instance.Logic.CurrentPlayer;
			string who = current != null ? LocalizationUtil.LocalizeCharacterName(current.Data.Character) : string.Empty;
			ShowMessage(string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.InGame, "HUD_MSG_DRAWS_CARDS"), who, aNumberOfCards), DRAW_MESSAGE_DURATION, aCallback);
		}

		public void EnableDrawCardsButton()
		{
			m_DrawCardsButton.interactable = true;
		}

		public void DisableDrawCardsButton()
		{
			m_DrawCardsButton.interactable = false;
		}

		/// <summary>
		/// The draw-cards button: the shown human's hand asks for a draw, as a tap on the deck does.
		/// </summary>
		public void OnDrawCardsClicked()
		{
			HudPlayer hudPlayer;
			// All of these must hold: a player is shown and has a hand, that player is the current
			// player and is human, and the hand may play now.
			if (m_ShownPlayer != null && m_Players.TryGetValue(m_ShownPlayer, out hudPlayer)
				&& m_ShownPlayer == Game.Instance.Logic.CurrentPlayer && m_ShownPlayer.IntelligenceLevel == EPlayerIntelligenceLevel.Human
				&& hudPlayer.Cards.IsAllowedToPlay)
			{
				hudPlayer.Cards.ClickOnDeck();
			}
		}

		public void OnPauseClicked()
		{
			ShowPauseMenu(true);
		}

		public void ShowCardUnderglow()
		{
			m_CardUnderglow.SetActive(true);
		}

		public void HideCardUnderglow()
		{
			m_CardUnderglow.SetActive(false);
		}

		/// <summary>
		/// Locks the whole HUD: no drawing, no underglow, no pause, no hand may play, and every
		/// action button is removed. Only Initialize sets the pause button interactable again.
		/// </summary>
		public void DisableAllHudInteractibleElements()
		{
			DisableDrawCardsButton();
			HideCardUnderglow();
			m_PauseButton.interactable = false;
			foreach (HudPlayer hudPlayer in m_Players.Values)
			{
				hudPlayer.Cards.IsAllowedToPlay = false;
			}
			ActionButtonCreator.ClearAllButtons();
		}

		public bool HasTouchedCardObject()
		{
			return m_TouchingCard;
		}

		private void OnInputDown(TouchInfo aInfo)
		{
			// Set on every press: true only when a card is the top target under the touch.
			m_TouchingCard = aInfo.HighestSelectionOrder == EInputSelectionOrder.Card;
		}

		private void OnInputUp(TouchInfo aInfo)
		{
			m_TouchingCard = false;
		}

		/// <summary>
		/// The timer starts only for a player who has a portrait; in every other case nothing
		/// happens.
		/// </summary>
		public void StartTimer(Player aPlayer)
		{
			if (Portraits.Portraits != null && aPlayer != null && Portraits.Portraits.ContainsKey(aPlayer))
			{
				Portraits.StartTimer(aPlayer);
			}
		}

		public void ShowMessageYourTurn(bool aAgain)
		{
			// aAgain selects the play-again text instead of the your-turn text; no callback runs
			// afterwards.
			ShowMessage(LocalizationUtil.LocalizeString(ELocalizationSection.InGame, aAgain ? "HUD_MSG_PLAY_AGAIN" : "HUD_MSG_YOUR_TURN"), MESSAGE_DURATION, null);
		}

		public void ShowMessageGoodGame(Action aCallback)
		{
			ShowMessage(LocalizationUtil.LocalizeString(ELocalizationSection.InGame, "HUD_MSG_GOOD_GAME"), MESSAGE_DURATION, aCallback);
		}

		public void ShowRoundMessage(string aMessage)
		{
			ShowMessage(aMessage, MESSAGE_DURATION, null);
		}

		public void ShowWound()
		{
			// Switching the effect off before switching it on fires its enable again, so a second
			// wound replays the effect even while the first is still showing.
			m_WoundEffect.SetActive(false);
			m_WoundEffect.SetActive(true);
		}

		/// <summary>
		/// Shows the pause menu over the game (it pauses the game itself), or hides it.
		/// </summary>
		public void ShowPauseMenu(bool aShow)
		{
			if (aShow)
			{
				// If the screen manager already holds a pause menu, a second one is not opened.
				if (!ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.PauseMenuScreen].m_Screen))
				{
					Game.Instance.ShowScreen(EScreen.PauseMenuScreen, Game.Instance.Setup);
				}
			}
			else
			{
				Game.Instance.HideScreen(EScreen.PauseMenuScreen);
			}
		}

		/// <summary>
		/// A message stays for its duration, then its callback runs. A newer message replaces it; the
		/// replaced message's callback still runs.
		/// </summary>
		private void ShowMessage(string aMessage, float aDuration, Action aCallback)
		{
			Debug.Log("HUDManager::ShowMessage " + aMessage);
			m_MessageText.text = aMessage;
			m_MessageText.gameObject.SetActive(true);
			// Every message gets its own coroutine, and a newer message does not stop the older
			// ones.
			StartCoroutine(HideMessageAfter(aMessage, aDuration, aCallback));
		}

		private IEnumerator HideMessageAfter(string aMessage, float aDuration, Action aCallback)
		{
			yield return new WaitForSeconds(aDuration);
			// The text is hidden only if it still shows this message. Example: message A lasts 1.5
			// s and draw message B arrives 0.5 s later with 1.0 s. At 1.5 s A's check fails
			// because B is showing, B's check succeeds and hides the text, and both callbacks run.
			if (m_MessageText.text == aMessage)
			{
				m_MessageText.gameObject.SetActive(false);
			}
			if (aCallback != null)
			{
				aCallback();
			}
		}

		/// <summary>
		/// Hides only the hands and the portraits; the message text and the buttons are left as
		/// they are.
		/// </summary>
		protected override void HideHudScreen()
		{
			m_HandsRoot.SetActive(false);
			Portraits.gameObject.SetActive(false);
		}

		protected override void ShowHudScreen()
		{
			m_HandsRoot.SetActive(true);
			Portraits.gameObject.SetActive(true);
		}
	}
}
